/*
 * Settings object saved and loaded as XML under the name DimensionSettings, holding a version
 * stamp and the list of dimension rules. The rules are typed by their abstract base, so the
 * serializer depends on the attribute list below to know which concrete rule classes may appear.
 */
using Dimensions.Common.Constants;
using Dimensions.DimensionRules;
using Dimensions.Common.Enumerations;
using BradeLia.Common;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using BradeLia.XMLSettings;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using Dimensions.Common.Interfaces;
using Dimensions.UI.DataModels;
using ObroLix.BRADELIA.WPF;
using System;
using Elements;

namespace Dimensions
{
    [XmlType("DimensionSettings")]
    public class DimensionSettings_4_4_2_2 : ISettingsXML, IDimesnionSettings_4_4_2_2
    {
        /// <summary>
        /// Version stamp stored alongside the rules; nothing in this class reads it.
        /// </summary>
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// XmlSerializer can only write and read items of the abstract rule type when each concrete
        /// class is listed; a rule class missing from this list cannot be serialized in the array.
        /// The collection starts empty, but it is settable, so a caller can replace it with null;
        /// the data model checks for that.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(Type = typeof(DimensionRule_Angles_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Rotations_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Hangers_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Straights_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Offsets_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_OLets_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_OverallRun_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_OverallEdgeToEdge_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_RollingOffsets_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Taps_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_GridToGrid_4_4_2_2))]
        [XmlArrayItem(Type = typeof(DimensionRule_Layout_4_4_2_2))]

        public ObservableCollection<IDimensionRule_4_4_2_2> DimensionRules { get; set; } = new ObservableCollection<IDimensionRule_4_4_2_2>();

    }
}
