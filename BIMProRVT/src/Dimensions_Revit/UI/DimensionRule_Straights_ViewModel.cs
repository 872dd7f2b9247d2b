using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Straights rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Straights_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_Straights DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Straights;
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

        public DimensionRule_Straights_ViewModel(DimensionRule_Straights dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
