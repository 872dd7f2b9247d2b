using System;
using System.Globalization;
using System.Windows.Data;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Shows a number as text and reads it back; text that is not a number leaves the source as
    /// it is.
    /// </summary>
    public class DoubleStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double number ? number.ToString(culture) : value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            if ((Nullable.GetUnderlyingType(targetType) ?? targetType) != typeof(double))
            {
                return text;
            }

            return double.TryParse(text, NumberStyles.Float, culture, out double number) ? number : Binding.DoNothing;
        }
    }
}
