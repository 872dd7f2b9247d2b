/*
 * Negates a bool for bindings in both directions, and anything that is not true, including null or
 * a value that is not a bool, comes out as true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Gives the opposite of a bool, both ways (BradeLia_ResourceDictionary.xaml's "InverseBool").
    /// </summary>
    public class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Example: true gives false, false gives true, and null gives true.
            return !(value is bool boolValue && boolValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool boolValue && boolValue);
        }
    }
}
