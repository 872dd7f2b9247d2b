/*
 * A combo box item for a dimension type that uses its name as both display and selected value and
 * carries its dimension style type.
 */
using Dimensions.Common.Enumerations;
using ObroLix.BRADELIA.WPF;

namespace Dimensions.UI.DataModels
{
    public class ModelDimensionType : ComboBoxViewItem
    {
        public ModelDimensionType(string name, BradeliaDimensionStyleType dimensionStyleType)
        {
            DisplayValue = name;
            SelectedValue = name;
            DimensionStyleType = dimensionStyleType;
        }

        public string Name => DisplayValue;
        public BradeliaDimensionStyleType DimensionStyleType { get; }
    }
}
