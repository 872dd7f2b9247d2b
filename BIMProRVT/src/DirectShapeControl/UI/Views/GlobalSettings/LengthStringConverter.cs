using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;
using BradeLia.Maths.Units;

namespace DirectShapeControl.UI.Views.GlobalSettings
{
    /// <summary>
    /// Shows a Length as its display text and reads typed text back as a new Length. A bare number
    /// is taken in the units given as the parameter (fractional inches when none); text that cannot
    /// be read gives a Length with no value (NaN).
    /// </summary>
    public class LengthStringConverter : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as Length)?.DisplayValue ?? string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new Length(value as string, parameter is LengthUnits units ? units : LengthUnits.FractionalInches);
        }

        public override object ProvideValue(IServiceProvider serviceProvider) => this;
    }
}
