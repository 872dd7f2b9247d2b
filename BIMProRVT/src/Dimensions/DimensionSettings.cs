/*
 * Holds the version and the list of dimension rules that are saved to XML. Because the list is
 * typed as the abstract rule, XmlSerializer can only write and read the concrete rule types named
 * in the XmlArrayItem attributes.
 */
using System;
using System.Collections.Generic;
using BradeLia.XMLSettings;
using Dimensions.UI;
using System.Xml.Serialization;
using Dimensions.Common.Interfaces;
using Dimensions.DimensionRules;

namespace Dimensions
{
    public class DimensionSettings : ISettingsXML, IDimesnionSettings
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// A new rule subclass must be listed here as well as in the XmlInclude attributes on
        /// IDimensionRule, or XmlSerializer cannot handle it in this list. The list starts empty,
        /// not null.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(Type = typeof(DimensionRule_Angles))]
        [XmlArrayItem(Type = typeof(DimensionRule_Rotations))]
        [XmlArrayItem(Type = typeof(DimensionRule_Hangers))]
        [XmlArrayItem(Type = typeof(DimensionRule_Straights))]
        [XmlArrayItem(Type = typeof(DimensionRule_Offsets))]
        [XmlArrayItem(Type = typeof(DimensionRule_OLets))]
        [XmlArrayItem(Type = typeof(DimensionRule_OverallRun))]
        [XmlArrayItem(Type = typeof(DimensionRule_OverallEdgeToEdge))]
        [XmlArrayItem(Type = typeof(DimensionRule_RollingOffsets))]
        [XmlArrayItem(Type = typeof(DimensionRule_Taps))]
        [XmlArrayItem(Type = typeof(DimensionRule_GridToGrid))]
        [XmlArrayItem(Type = typeof(DimensionRule_Layout))]
        public List<IDimensionRule> DimensionRules { get; set; } = new List<IDimensionRule>();
    }
}
