/*
 * Wraps a DimensionRule_OLets in the shared rule view-model base and exposes its below-text flag
 * and which straight end to dimension. Both are read from and written to the rule directly, so the
 * view model keeps no copy of its own.
 */
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the OLets rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_OLets_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_OLets DimensionRule
        {
            get => base.DimensionRule as DimensionRule_OLets;
            set => base.DimensionRule = value;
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

        /// <summary>
        /// The rule is written first, so it already holds the new value when SetNotify is called.
        /// </summary>
        public DimensionedEndOfStraight StraightEndToDimension
        {
            get => DimensionRule.StraightEndToDimension;
            set
            {
                DimensionRule.StraightEndToDimension = value;
                SetNotify(value);
            }
        }

        public DimensionRule_OLets_ViewModel(DimensionRule_OLets dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
