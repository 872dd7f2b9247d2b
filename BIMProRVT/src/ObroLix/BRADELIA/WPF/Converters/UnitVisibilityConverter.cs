using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Shows the controls of a unit system only while that system is in use: true is Visible,
    /// anything else Collapsed.
    /// </summary>
    public class UnitVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool isShown && isShown ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
