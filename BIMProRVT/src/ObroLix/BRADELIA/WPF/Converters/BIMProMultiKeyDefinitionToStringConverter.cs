using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Shows a definition made of several keys as its keys joined by commas; a single value
    /// shows as its text.
    /// </summary>
    public class BIMProMultiKeyDefinitionToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is IEnumerable keys && !(value is string))
            {
                return string.Join(", ", keys.Cast<object>());
            }

            return value?.ToString() ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
