using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Rotations rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Rotations_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_Rotations DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Rotations;
            set => base.DimensionRule = value;
        }

        public bool Include45s
        {
            get => DimensionRule.Include45s;
            set
            {
                DimensionRule.Include45s = value;
                SetNotify(value);
            }
        }

        public DimensionRule_Rotations_ViewModel(DimensionRule_Rotations dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
