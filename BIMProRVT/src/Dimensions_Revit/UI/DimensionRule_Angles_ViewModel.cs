using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Angles rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Angles_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_Angles DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Angles;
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

        public DimensionRule_Angles_ViewModel(DimensionRule_Angles dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
