/*
 * Searches the WPF visual tree up and down for elements by type or name, and detaches a child from
 * the container that holds it. FindParent and FindClickedParent are what DataGridExtensions uses
 * to go from a clicked or editing element to its cell, row and grid. The upward searches start at
 * the element's parent, so they never return the element itself. The downward searches return the
 * first match depth-first, all matches breadth-first, or all matches in the logical tree.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{
    internal static class DependencyObjectExtensions
    {
        /// <summary>
        /// Depth-first pre-order search: each child is tested before its descendants, and the first
        /// match ends the search. A null start gives null.
        /// </summary>
        public static T GetChildOfType<T>(this DependencyObject depObj)
            where T : DependencyObject
        {
            if (depObj == null) return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
            {
                var child = VisualTreeHelper.GetChild(depObj, i);

                var result = (child as T) ?? GetChildOfType<T>(child);
                if (result != null) return result;
            }
            return null;
        }

        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject parent) where T : DependencyObject
        {
            // Because this is an iterator, the null check only throws when enumeration starts, not
            // when the method is called.
            if (parent == null)
                throw new ArgumentNullException("parent");

            // Breadth-first walk, so nearer matches come first. The start element itself is never
            // yielded. Children of a match are still searched, so nested matches are also
            // returned.
            var queue = new Queue<DependencyObject>(new[] { parent });

            while (queue.Any())
            {
                DependencyObject reference = queue.Dequeue();
                int count = VisualTreeHelper.GetChildrenCount(reference);

                for (int i = 0; i < count; ++i)
                {
                    var child = VisualTreeHelper.GetChild(reference, i);

                    if (child is T typedChild)
                        yield return typedChild;

                    queue.Enqueue(child);
                }
            }
        }

        public static T FindClickedParent<T>(this MouseEventArgs e) where T : DependencyObject
        {
            var element = e.OriginalSource as DependencyObject;
            if (element == null) return null;
            return element.FindParent<T>();
        }

        public static T FindParent<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            if (dependencyObject == null) return null;
            return findParent<T>(dependencyObject);
        }

        public static IBIMProSettingsListBoxOperator FindSettingsOperatorParent(this DependencyObject dependencyObject)
        {
            if (dependencyObject == null) return null;
            return findParent<IBIMProSettingsListBoxOperator>(dependencyObject);
        }

        /// <summary>
        /// The constraint is class, not DependencyObject, so interface types such as
        /// IBIMProSettingsListBoxOperator can be searched. The walk stops at the first ancestor
        /// that is not a Visual, for example a Visual3D, and returns null there.
        /// </summary>
        private static T findParent<T>(this DependencyObject dependencyObject) where T : class 
        {
            if (!(dependencyObject is Visual element)) return null;
            var parent = VisualTreeHelper.GetParent(element);
            return parent == null ? null : ((parent as T) ?? findParent<T>(parent));
        }
        
        /// <summary>
        /// Returns the nearest ancestor FrameworkElement whose Name matches exactly. It gives null
        /// if the top of the tree is reached first, or after 100 parent steps.
        /// </summary>
        public static UIElement FindParent(this DependencyObject child, string parentName)
        {
            if (!(child is Visual || child is System.Windows.Media.Media3D.Visual3D)) return null;
            UIElement parent = null;
            var parentObject = VisualTreeHelper.GetParent(child);
            if (parentObject == null) return null;
            int _MaxIterations = 0;
            do
            {


                //keep getting the parent of child until it meets the criteria for a parent we are looking for

                var frameworkElem = parentObject as FrameworkElement;
                if (frameworkElem != null && frameworkElem.Name == parentName)
                {
                    var constantParent = frameworkElem as UIElement;
                    if (constantParent != null)
                    {
                        parent = constantParent;
                        break;
                    }
                }
                parentObject = VisualTreeHelper.GetParent(parentObject);
                _MaxIterations++;
            } while (parentObject != null && _MaxIterations < 100);

            return parent;
        }

        /// <summary>
        /// Detaching depends on the container kind: a Panel removes the child from Children, while
        /// a Decorator, ContentPresenter or ContentControl clears Child or Content only when it
        /// currently holds this child. Any other parent is left unchanged.
        /// </summary>
        public static void RemoveChild(this DependencyObject parent, UIElement child)
        {
            var panel = parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(child);
                return;
            }

            if (parent is Decorator decorator)
            {
                if (decorator.Child == child)
                {
                    decorator.Child = null;
                }
                return;
            }

            if (parent is ContentPresenter presenter)
            {
                if (presenter.Content == child)
                {
                    presenter.Content = null;
                }
                return;
            }

            if (parent is ContentControl control)
            {
                if (control.Content == child)
                {
                    control.Content = null;
                }
            }
        }
        
        /// <summary>
        /// Depth-first search that needs both the type T and a matching Name. The first match in
        /// pre-order is returned.
        /// </summary>
        public static T FindChild<T>(this DependencyObject element,string name) where T : Visual
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);

                if (child is FrameworkElement frameworkElement)
                {
                    if (child is T t && frameworkElement.Name==name)
                    {
                        return t;
                    }
                }

                var childOfChild = FindChild<T>(child,name);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        /// <summary>
        /// Walks the logical tree, not the visual tree, so template parts are not found. Only
        /// FrameworkElement children are descended into, and matches are gathered in pre-order.
        /// </summary>
        public static List<T> FindChildren<T>(this DependencyObject element) where T : FrameworkElement
        {
            var children = new List<T>();
            var elements = LogicalTreeHelper.GetChildren(element);
            foreach (var child in elements)
            {
                if (child is FrameworkElement frameworkElement)
                {
                    if (child is T type) children.Add(type);
                    var childOfChild = FindChildren<T>(frameworkElement);
                    if (childOfChild != null && childOfChild.Any()) children.AddRange(childOfChild);
                }
            }

            return children;
        }
    }
}
