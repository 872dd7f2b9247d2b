/*
 * Describes the hanger dimension rule as a settings object. It reports the Hangers kind and linear
 * style, and keeps its options through Get and SetNotify keyed by property name. It gives the
 * settings UI a collapsed card and an expanded card built on HangerOptions, and Clone copies it
 * through CloneFields.
 */
using Dimensions.UI;
using Dimensions.UI.DimensionBuilderOptions;
using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Xml.Serialization;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;

namespace Dimensions.DimensionRules
{
    /// <summary>
    /// The XML type name leaves off the _4_4_2_2 suffix, so serialized data names the rule
    /// DimensionRule_Hangers.
    /// </summary>
    [XmlType("DimensionRule_Hangers")]
    public class DimensionRule_Hangers_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable, IEditable
    {
        #region IDimensionOptions_Linear implementations

        /// <summary>
        /// Fixed kind with no setter; it is the key this class sits under in DimensionRuleMap.
        /// </summary>
        public override BradeLiaDimensions BradeLiaDimension { get => BradeLiaDimensions.Hangers; }
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType { get => BradeliaDimensionStyleType.Linear; }
        public bool AddBelowText { get => this.Get(nameof(AddBelowText), null, true); set => SetNotify(value); }
        /// <summary>
        /// The two datum options fall back to different literals: the bearer option to true, the
        /// clevis option to false.
        /// </summary>
        public bool UseBearerHangersAsDatums { get => this.Get(nameof(UseBearerHangersAsDatums), null, true); set => SetNotify(value); }
        public bool UseClevisHangersAsDatums { get => this.Get(nameof(UseClevisHangersAsDatums), null, false); set => SetNotify(value); }
        #endregion IDimensionOptions_Linear implementations
        #region IBIMProSettingsRule_Collapsed implementations

        public UserControl GetCollapsedCard()
        {
            return new DimensionRule_Collapsed_Linear();
        }
        #endregion IBIMProSettingsRule_Collapsed implementations

        #region IBIMProSettingsRule_Expanded implementations

        public UserControl GetExpandedCard()
        {
            return new Dimensions.UI.DimensionRule_Expanded_Linear(new Dimensions.UI.DimensionBuilderOptions.HangerOptions());
        }

        /// <summary>
        /// Marked ignored for both XML and JSON, so the editing flag is never written out, though
        /// it is still stored through Get and SetNotify like the options.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsBeingEdited { get => this.Get(nameof(IsBeingEdited), null, false); set => SetNotify(value); }

        #endregion

        #region ICloneable implementations
        public override IBIMProSettingsRuleBase Clone()
        {
            return CloneFields<DimensionRule_Hangers_4_4_2_2>();
        }
        #endregion ICloneable implementations
    }
}
