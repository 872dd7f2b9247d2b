/*
 * Registers a string attached property on any WPF DependencyObject and reads and writes it through
 * extension methods.
 */
using System.Windows;

namespace FieldPoints.UI
{
    /// <summary>
    /// The ColumnId attached property, which names a report column independently of its header
    /// text; column order and custom columns are matched by it.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Defaults to null, so GetColumnId returns null for elements that were never given an id.
        /// </summary>
        public static readonly DependencyProperty ColumnIdProperty =
            DependencyProperty.RegisterAttached("ColumnId", typeof(string), typeof(Extensions), new PropertyMetadata(null));

        public static string GetColumnId(this DependencyObject element)
        {
            return element.GetValue(ColumnIdProperty) as string;
        }

        public static void SetColumnId(this DependencyObject element, string value)
        {
            element.SetValue(ColumnIdProperty, value);
        }
    }
}
