using Dimensions.Common.Enumerations;
using Dimensions.DimensionRules;

namespace Dimensions_Revit.UI
{
    /// <summary>
    /// Exposes the Layout rule's options to the settings screen; each setter writes straight
    /// through to the wrapped rule.
    /// </summary>
    public class DimensionRule_Layout_ViewModel : IDimensionRule_ViewModel
    {
        internal DimensionRule_Layout DimensionRule
        {
            get => base.DimensionRule as DimensionRule_Layout;
            set => base.DimensionRule = value;
        }

        public MeasurementReferenceOptions MeasureFrom
        {
            get => DimensionRule.MeasureFrom;
            set
            {
                DimensionRule.MeasureFrom = value;
                SetNotify(value);
            }
        }

        public DimensionRule_Layout_ViewModel(DimensionRule_Layout dimensionRule)
            : base(dimensionRule)
        {
        }
    }
}
