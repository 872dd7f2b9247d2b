/*
 * Describes the taps dimension rule. It reports the Taps kind and linear style, stores
 * AddBelowText and the straight end to measure to, supplies collapsed and expanded linear cards,
 * and clones itself through CloneFields.
 */
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.UI;
using Dimensions.UI.DimensionBuilderOptions;
using BradeLia.Common.Interfaces;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace Dimensions.DimensionRules
{
    [XmlType("DimensionRule_Taps")]
    public class DimensionRule_Taps_4_4_2_2 : IDimensionRule_4_4_2_2, IDimensionOptions_Linear, IBIMProSettingsRuleExpandable, IEditable
    {
        #region IDimensionOptions_Linear implementations

        public override BradeLiaDimensions BradeLiaDimension { get => BradeLiaDimensions.Taps; }
        internal override BradeliaDimensionStyleType BradeliaDimensionStyleType { get => BradeliaDimensionStyleType.Linear; }
        public bool AddBelowText { get => this.Get(nameof(AddBelowText), null, true); set => SetNotify(value); }
        /// <summary>
        /// Falls back to NearestEnd; the enumeration also has SameEnd and BothEnds.
        /// </summary>
        public DimensionedEndOfStraight StraightEndToDimension { get => this.Get(nameof(StraightEndToDimension), null, DimensionedEndOfStraight.NearestEnd); set => SetNotify(value); }
        /// <summary>
        /// Constant true with no setter, so it is not stored through Get and cannot be changed per
        /// instance.
        /// </summary>
        public bool HideSameSideOfStraightOptoin { get => true; }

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
            // The expanded linear card receives an OLetOptions instance as its options panel.
            return  new Dimensions.UI.DimensionRule_Expanded_Linear(new Dimensions.UI.DimensionBuilderOptions.OLetOptions());
        }
        /// <summary>
        /// Excluded from XML and JSON output, so only the dimension options persist while the edit
        /// state stays in memory.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public bool IsBeingEdited { get => this.Get(nameof(IsBeingEdited), null, false); set => SetNotify(value); }
        #endregion

        #region ICloneable implementations

        public override IBIMProSettingsRuleBase Clone()
        {
            return CloneFields<DimensionRule_Taps_4_4_2_2>();
        }

        #endregion ICloneable implementations
    }
}
