/*
 * Wraps a DimensionRule_OverallRun in the shared rule view-model base and exposes its four flags
 * for binding. Getters read the rule directly and setters write it before calling SetNotify, so
 * the rule is the only store of these options.
 */
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the OverallRun rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_OverallRun_ViewModel : IDimensionRule_ViewModel
    {
        /// <summary>
        /// The as cast returns null if the base holds a rule of another type, and every property
        /// below would then throw NullReferenceException; the constructor supplies a
        /// DimensionRule_OverallRun, which keeps the two in step.
        /// </summary>
        internal DimensionRule_OverallRun DimensionRule
        {
            get => base.DimensionRule as DimensionRule_OverallRun;
            set => base.DimensionRule = value;
        }

        public bool IncludeSuperSet
        {
            get => DimensionRule.IncludeSuperSet;
            set
            {
                DimensionRule.IncludeSuperSet = value;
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

        public bool BreakAtTeesAndWyes
        {
            get => DimensionRule.BreakAtTeesAndWyes;
            set
            {
                DimensionRule.BreakAtTeesAndWyes = value;
                SetNotify(value);
            }
        }

        public bool IncludeFittingToFitting
        {
            get => DimensionRule.IncludeFittingToFitting;
            set
            {
                DimensionRule.IncludeFittingToFitting = value;
                SetNotify(value);
            }
        }

        public DimensionRule_OverallRun_ViewModel(DimensionRule_OverallRun dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
