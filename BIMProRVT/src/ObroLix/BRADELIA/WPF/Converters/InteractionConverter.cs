using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Shows a control while there is something to interact with: a value is Visible, null Collapsed
    /// (as SelectAllLikeDlg.InteractionVisibility does with its interaction model). One-way.
    /// </summary>
    public class InteractionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }
}
