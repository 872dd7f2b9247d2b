using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using BradeLia.Net.Extensions.Primitives;

namespace ObroLix.BRADELIA.WPF.Converters
{
    /// <summary>
    /// Shows an enum value as its description, and turns a description back into the value of
    /// the bound enum type.
    /// </summary>
    public class DescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum enumValue ? enumValue.GetDescription() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (!enumType.IsEnum || !(value is string description))
            {
                return Binding.DoNothing;
            }

            return (object)EnumExtensions.GetEnumValues(enumType).FirstOrDefault(p => p.GetDescription() == description) ?? Binding.DoNothing;
        }
    }
}
