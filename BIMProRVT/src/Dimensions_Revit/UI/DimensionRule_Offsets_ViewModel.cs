using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Offsets rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Offsets_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_Offsets DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Offsets;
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

        public DimensionRule_Offsets_ViewModel(DimensionRule_Offsets dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
