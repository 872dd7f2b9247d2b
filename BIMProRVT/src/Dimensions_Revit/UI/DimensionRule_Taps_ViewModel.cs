/*
 * Wraps a DimensionRule_Taps in the shared rule view-model base and exposes which straight end to
 * dimension and the below-text flag, reading and writing both straight through the rule.
 */
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Taps rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Taps_ViewModel : IDimensionRule_ViewModel
    {
        /// <summary>
        /// A rule of another type in the base makes this null, and the properties below would then
        /// throw.
        /// </summary>
        internal DimensionRule_Taps DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Taps;
            set => base.DimensionRule = value;
        }

        public DimensionedEndOfStraight StraightEndToDimension
        {
            get => DimensionRule.StraightEndToDimension;
            set
            {
                DimensionRule.StraightEndToDimension = value;
                SetNotify(value);
            }
        }

        public bool AddBelowText
        {
            get => DimensionRule.AddBelowText;
            set
            {
                DimensionRule.AddBelowText = value;
                SetNotify(value);
            }
        }

        public DimensionRule_Taps_ViewModel(DimensionRule_Taps dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
