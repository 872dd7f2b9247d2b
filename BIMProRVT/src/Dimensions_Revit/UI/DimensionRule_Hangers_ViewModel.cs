/*
 * Wraps a DimensionRule_Hangers in the shared rule view-model base and exposes its three flags for
 * binding. Every getter reads the rule itself, so the rule is the only store of these values, and
 * every setter writes the rule before calling SetNotify with the new value.
 */
using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Hangers rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Hangers_ViewModel : IDimensionRule_ViewModel
    {
        /// <summary>
        /// The as cast yields null if the base holds a rule of another type, and every property
        /// below would then throw NullReferenceException; the constructor passes a
        /// DimensionRule_Hangers.
        /// </summary>
        internal DimensionRule_Hangers DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Hangers;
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

        public bool UseBearerHangersAsDatums
        {
            get => DimensionRule.UseBearerHangersAsDatums;
            set
            {
                DimensionRule.UseBearerHangersAsDatums = value;
                SetNotify(value);
            }
        }

        public bool UseClevisHangersAsDatums
        {
            get => DimensionRule.UseClevisHangersAsDatums;
            set
            {
                DimensionRule.UseClevisHangersAsDatums = value;
                SetNotify(value);
            }
        }

        public DimensionRule_Hangers_ViewModel(DimensionRule_Hangers dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
