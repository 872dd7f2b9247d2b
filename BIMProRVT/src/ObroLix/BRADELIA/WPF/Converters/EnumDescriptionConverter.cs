using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// The descriptions of all values of an enum, given one of its values or the enum type, as
    /// the choices of a list.
    /// </summary>
    public class EnumDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumType = value as Type ?? value?.GetType();
            if (enumType == null || !enumType.IsEnum)
            {
                return null;
            }

            return EnumExtensions.GetEnumValues(enumType).Select(p => p.GetDescription()).ToList();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
