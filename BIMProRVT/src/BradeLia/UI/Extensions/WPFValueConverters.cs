using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Represents the BoolToVisibility value converter interface.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FalseToVisibilityCollapsedValueConverter2 : IValueConverter
    {
        /// <summary>
        /// The convert method.
        /// </summary>
        /// <param name="value">The visibility value.</param>
        /// <param name="targetType">The target type in which to convert the value to.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>True if the value is Visible, else false.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value whose text is not a Visibility name throws; a null value throws
            // NullReferenceException.
            if (Enum.TryParse(value.ToString(), out Visibility valueVisibility))
            {
                return valueVisibility == Visibility.Visible;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// The convert back method.
        /// </summary>
        /// <param name="value">The input between the binding.</param>
        /// <param name="targetType">The target type in which to convert the value to.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>Visible if the value is true, else Collapsed.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((value as bool?) ?? false) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Represents the BoolToGlyph value converter interface.
    /// The input is expected to be parameter='Glyph 1|Glyph 2'
    /// If value is true then Glyph1 is returned else Glyph2 is returned.
    /// </summary>
    [ValueConversion(typeof(bool), typeof(string))]
    public class BoolToGlyphValueConverter : IValueConverter
    {
        /// <summary>
        /// The convert method.
        /// </summary>
        /// <param name="value">The value object.</param>
        /// <param name="targetType">The target type in which to convert to.</param>
        /// <param name="parameter">passed in string with glyphs.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>One of the 2 glyphs.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // With no glyph parameter, two built-in glyph characters are used. A non-bool value
            // throws an InvalidCastException.
            if (!(parameter is string param) || string.IsNullOrWhiteSpace(param))
            {
                return (bool)value ? "\uF16C" : "\uE739";
            }
            string[] ary = param.Split('|');
            string sTrue = ary[0];
            // When the parameter has no '|' the false glyph is empty; text after a second '|' is
            // ignored.
            string sFalse = (ary.Length == 2) ? ary[1] : "";

            return ((bool)value) ? sTrue : sFalse;
        }

        /// <summary>
        /// Return the back value.
        /// </summary>
        /// <param name="value">The value object.</param>
        /// <param name="targetType">The target type in which to convert to.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>true if the value is the expected glyph, else false.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True only for this single glyph character; every other string, null included, gives
            // false.
            return value as string == "\uE73A";
        }
    }

    /// <summary>
    /// Represents the EnumBooleanConverter value converter interface.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        /// <summary>
        /// The convert method.
        /// </summary>
        /// <param name="value">The value object.</param>
        /// <param name="targetType">The target type in which to convert the value to.</param>
        /// <param name="parameter">The enum value, or its name, to compare with.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>The target value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // An enum parameter is compared directly. A string parameter is parsed as a name of
            // the value's enum type.
            if (parameter is Enum)
            {
                return value != null && value.Equals(parameter);
            }

            if (!(parameter is string enumString))
            {
                return DependencyProperty.UnsetValue;
            }

            // An undefined value, such as an unnamed combination of flags, leaves the binding
            // unset. A null value throws here.
            if (!Enum.IsDefined(value.GetType(), value))
            {
                return DependencyProperty.UnsetValue;
            }

            // A name that is not defined in the enum makes Enum.Parse throw.
            object enumValue = Enum.Parse(value.GetType(), enumString);
            return enumValue != null && enumValue.Equals(value);
        }

        /// <summary>
        /// Conver back method.
        /// </summary>
        /// <param name="value">The value object.</param>
        /// <param name="targetType">The target type in which to convert the value to.</param>
        /// <param name="parameter">The enum value, or its name, to return.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>The target value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter is Enum)
            {
                return parameter;
            }

            // This is used for radio buttons: checking one writes back the parameter's enum value.
            return !(parameter is string enumString) ? DependencyProperty.UnsetValue : Enum.Parse(targetType, enumString);
        }
    }

    /// <summary>
    /// Represents the MultiTrueToBoolConverter value converter interface.
    /// This converter takes a bool set as the value and will iterate over the values and ensure that all of the values are true.
    /// </summary>
    public class MultiTrueToBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// The convert method.
        /// </summary>
        /// <param name="values">The set of object values.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>True if all values are true else False.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool and UnsetValue entries count as false. An empty array gives true.
            return values.All(a => a is bool b && b);
        }

        /// <summary>
        /// The convert back method.
        /// </summary>
        /// <param name="value">The object value.</param>
        /// <param name="targetTypes">The set of target types.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns>Not Implemented.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Converts an enum to a collection of enums.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(IEnumerable<Dictionary<Enum, string>>))]
    public class EnumToCollectionConverter : MarkupExtension, IValueConverter
    {
        /// <summary>
        /// The convert method. This converter takes in an enum value as the object.
        /// </summary>
        /// <param name="value">The enum value that will be used to get all the options from.</param>
        /// <param name="targetType">The target type of the request.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns> An IEnumerable object that consists of all the enums in a given enum type.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns description pairs for every value of the bound value's enum type, so any
            // member of the enum is enough as input.
            var map = value.GetType().GetEnumDescriptionMap();
            // Watch ignoring nulls or empty descriptions, as real enum values may be "unavailable" to be used
            // Also ignore None, since it conflicts with bindings to settings drop downs 
            return map.Where(kv => !string.IsNullOrEmpty(kv.Value) && !"None".Equals(kv.Value));
        }

        /// <summary>
        /// Not supported at this time.
        /// </summary>
        /// <param name="value">IEnumerable object that consists of all the enums in a given enum type.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">Not used.</param>
        /// <param name="culture">Culture info not used.</param>
        /// <returns> not used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }

        /// <summary>
        /// Provide the EnumToCollectionConverter
        /// </summary>
        /// <param name="serviceProvider">Not used</param>
        /// <returns>The EnumToCollectionConverter</returns>
        public override object ProvideValue(IServiceProvider serviceProvider) => this;

    }
}
