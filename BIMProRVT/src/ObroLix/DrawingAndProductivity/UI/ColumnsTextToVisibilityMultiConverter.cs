/*
 * Shows or hides an item by whether the second bound value appears, ignoring case, anywhere in the
 * first bound value. An empty second value, or one that begins with "filter columns", leaves the
 * item visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ObroLix.DrawingAndProductivity.DataModel;

namespace ObroLix.DrawingAndProductivity.UI
{
    class ColumnsTextToVisibilityMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var searchText = values[0]?.ToString();
            var regText = values[1]?.ToString();

            // For example, regText "wall" against searchText "Basic Wall Type" gives Visible,
            // while a null searchText gives Collapsed.
            if (!string.IsNullOrEmpty(regText) && !regText.StartsWith("filter columns", StringComparison.OrdinalIgnoreCase))
            {
                return searchText != null && searchText.IndexOf(regText, StringComparison.OrdinalIgnoreCase) >= 0
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way, so bindings using it cannot write values back.
            throw new NotSupportedException();
        }
    }
}
