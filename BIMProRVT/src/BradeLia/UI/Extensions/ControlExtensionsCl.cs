using System;
using System.Windows;
using System.Windows.Media;

// ReSharper disable once CheckNamespace
namespace BradeLia.UI.Extensions
{
    using BradeLia.Net.Extensions.Primitives;
    using BradeLia.Revit.Application;

    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Threading;

    /// <summary>
    /// Runs each converter in list order, feeding each result into the next. An empty group returns
    /// the bound value unchanged.
    /// </summary>
    public class ValueConverterGroup : List<IValueConverter>, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {

            // Every converter gets the final targetType, parameter and culture, not the type the
            // next converter expects, so intermediate converters should not rely on targetType.
            return this.Aggregate(value, (current, converter) => converter.Convert(current, targetType, parameter, culture));
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                    System.Globalization.CultureInfo culture)
        {
            // Only one-way bindings can use a group; ConvertBack always throws.
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// The bound value must be a boxed int or an enum whose underlying type is int; null throws on
    /// unboxing.
    /// </summary>
    public class TabConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            return (int) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            Type enumType = Nullable.GetUnderlyingType(targetType) ?? targetType;
            return enumType.IsEnum ? Enum.ToObject(enumType, value) : value;
        }
    }

    /// <summary>
    /// Converts <value>Enum</value>s to <see cref="string"/> using the enum's <see cref="System.ComponentModel.DescriptionAttribute"/> if one exists.
    /// Otherwise, default enum's <see cref="object.ToString() ToString()"/> method.
    /// </summary>
    [ValueConversion(typeof(Enum), typeof(string))]
    public class EnumToDescriptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // If GetDescription returns null, the member name is used. Non-enum values use
            // ToString, and null yields an empty string.
            if (value is Enum enumValue)
                return enumValue.GetDescription() ?? enumValue.ToString();
            return value?.ToString() ??string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public static class XamlExtensions
    {
        /// <summary>
        /// Finds an ancestor of a specified type, traversing logical and visual trees.
        /// </summary>
        /// <typeparam name="T">The type of the ancestor to locate.</typeparam>
        /// <param name="child">The starting dependency object.</param>
        /// <returns>The first ancestor of type <typeparamref name="T"/>, or <c>null</c> if none is found.</returns>
        public static T TryFindAncestor<T>(this DependencyObject child)
            where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = child.GetParentObject();

            // A null parent means the root was reached, so the walk ends without a match.
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            if (parentObject is T parent)
                return parent;
            // One call per tree level, so a failed search walks all the way to the root.
            return TryFindAncestor<T>(parentObject); //use recursion to proceed with next level
        }

        /// <summary>
        /// This method is an alternative to WPF's
        /// <see cref="VisualTreeHelper.GetParent"/> method, which also
        /// supports content elements. Do note, that for content elements,
        /// this method falls back to the logical tree of the element!
        /// </summary>
        /// <param name="child">The item to be processed.</param>
        /// <returns>The submitted item's parent, if available. Otherwise null.</returns>
        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null)
                return null;
            //handle content elements separately
            if (child is ContentElement contentElement)
            {
                // Content elements are not Visuals, so they must never reach
                // VisualTreeHelper.GetParent, which throws for them.
                DependencyObject parent = ContentOperations.GetParent(contentElement);
                if (parent != null)
                    return parent;

                // Without a content parent, only a FrameworkContentElement has a logical parent to
                // try; other content elements return null.
                return contentElement is FrameworkContentElement fce ? fce.Parent : null;
            }

            //also try searching for parent in framework elements (such as DockPanel, etc)
            var frameworkElement = child as FrameworkElement;
            if (frameworkElement != null)
            {
                // The logical parent wins when it is set. Elements without one, such as template
                // parts, fall through to the visual parent.
                DependencyObject parent = frameworkElement.Parent;
                if (parent != null)
                    return parent;
            }

            //if it's not a ContentElement/FrameworkElement, rely on VisualTreeHelper
            return VisualTreeHelper.GetParent(child);
        }

        /// <summary>
        /// Finds a Child of a given item in the visual tree. 
        /// </summary>
        /// <typeparam name="T">The type of the queried item.</typeparam>
        /// <param name="obj">The parent to find a child</param>
        /// <returns>
        /// The first child item that matches the submitted type parameter. 
        /// If not matching item can be found, 
        /// null is being returned.
        /// </returns>
        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject
        {
            if (obj == null)
                return null;
            
            // Depth-first: the whole subtree of child 0 is searched before child 1, so the result
            // is the first match in that order, not the shallowest one.
            for (var i = 0;
                 i < VisualTreeHelper.GetChildrenCount(obj);
                 i++)
            {
                DependencyObject child = (VisualTreeHelper.GetChild(obj,
                                                                    i));
                if (child != null && child is T variable)
                {
                    return variable;
                }

                T childOfChild = FindVisualChild<T>(child);

                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }
    }
}
