using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the GridToGrid rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_GridToGrid_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_GridToGrid DimensionRule
        {
            get => base.DimensionRule as DimensionRule_GridToGrid;
            set => base.DimensionRule = value;
        }

        public DimensionStyleOptions DimensionStyle
        {
            get => DimensionRule.DimensionStyle;
            set
            {
                DimensionRule.DimensionStyle = value;
                SetNotify(value);
            }
        }

        public DimensionRule_GridToGrid_ViewModel(DimensionRule_GridToGrid dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
