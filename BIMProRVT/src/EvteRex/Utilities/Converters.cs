/*
 * Provides a WPF converter between a ConditionOperators value and a bool, and an attached-property
 * holder with two properties, ColumnTag and IsCustomParameter, that any DependencyObject can
 * carry.
 */
using Rules;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace EvteRex.Utilities
{
    #region Converter
    [ValueConversion(typeof(ConditionOperators), typeof(bool))]
    public class ConditionOperatorToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws when the value is not a ConditionOperators; every operator other
            // than TO becomes false.
            return (ConditionOperators)value == ConditionOperators.TO;
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A round trip can lose the value: any operator that converted to false comes back as
            // ONLY.
            return (bool)value ? ConditionOperators.TO : ConditionOperators.ONLY;
        }
    }
    #endregion

    #region Utilities
    public class Extensions : DependencyObject
    {
        public static readonly DependencyProperty ColumnTagProperty =
            DependencyProperty.RegisterAttached("ColumnTag", typeof(string), typeof(Extensions), new PropertyMetadata(null));

        public static void SetColumnTag(DependencyObject element, string tag)
        {
            element.SetValue(ColumnTagProperty, tag);
        }

        public static string GetColumnTag(DependencyObject element)
        {
            // Returns null when the tag is unset, since the property's default is null.
            return element.GetValue(ColumnTagProperty) as string;
        }

        public static readonly DependencyProperty IsCustomParameterProperty =
            DependencyProperty.RegisterAttached("IsCustomParameter", typeof(bool), typeof(Extensions), new PropertyMetadata(false));

        public static void SetCustomParameterFlag(DependencyObject element, bool flag)
        {
            element.SetValue(IsCustomParameterProperty, flag);
        }

        public static bool GetCustomParameterFlag(DependencyObject element)
        {
            // Yields false for the default or for any non-bool value.
            return element.GetValue(IsCustomParameterProperty) is bool flag && flag;
        }
    }
    #endregion
}
