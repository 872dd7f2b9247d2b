#region Namespaces
using ObroLix.FieldPoints.PointManager.ViewModels;
using EvteRex.Utilities;
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
#endregion

namespace ObroLix.FieldPoints.PointManager.UI
{
    /// <summary>
    /// True for a cell of a custom property column whose value on that row is read-only (the cell
    /// is then shown greyed); false for any other cell or value.
    /// </summary>
    [ValueConversion(typeof(DataGridCell), typeof(bool))]
    public class ReadOnlyCustomPropertyValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DataGridCell cell && cell.Column != null && cell.DataContext is FieldPointViewModel rowData
                && Extensions.GetCustomParameterFlag(cell.Column))
            {
                string identifier = Extensions.GetColumnTag(cell.Column);
                if (!string.IsNullOrEmpty(identifier) && rowData.CustomProperties.TryGetValue(identifier, out FieldPointCustomPropertyViewModel vm))
                {
                    return vm.IsReadOnly;
                }
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
