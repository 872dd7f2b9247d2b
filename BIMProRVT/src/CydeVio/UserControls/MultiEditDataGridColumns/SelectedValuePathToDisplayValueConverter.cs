using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CydeVio.UserControls.MultiEditDataGridColumns
{
    /// <summary>
    /// Shows a stored value as the display text of the matching item of a combo box column: the
    /// item whose SelectedValuePath value (or, without a value path, the item itself) equals the
    /// stored value gives its DisplayMemberPath value. A value with no matching item is shown as
    /// it is.
    /// </summary>
    internal class SelectedValuePathToDisplayValueConverter : IValueConverter
    {
        private readonly MultiEditComboBoxColumn _column;

        internal SelectedValuePathToDisplayValueConverter(MultiEditComboBoxColumn column)
        {
            _column = column;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || _column?.ItemsSource == null)
            {
                return value;
            }

            var item = _column.ItemsSource.Cast<object>().FirstOrDefault(x => Equals(getPathValue(x, _column.SelectedValuePath), value));

            return item == null ? value : getPathValue(item, _column.DisplayMemberPath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        private static object getPathValue(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return item;
            }

            return item.GetType().GetProperty(path)?.GetValue(item);
        }
    }
}
