using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace BradeLia.UI.Extensions;

/// <summary>
/// Extension methods for DependObjects.
/// </summary>
internal static class DependencyObjectExtensions
{
    /// <summary>
    /// A version of finding a child of type fo DepObj (depth-first).
    /// </summary>
    /// <typeparam name="T">The type of child.</typeparam>
    /// <param name="depObj">Parent.</param>
    /// <returns>Child instance of type T or null.</returns>
    public static T? GetChildOfType<T>(this DependencyObject depObj)
        where T : DependencyObject
    {
        if (depObj == null) return null;

        // The child count is read again on every pass; the tree must not change while the search
        // runs.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
        {
            var child = VisualTreeHelper.GetChild(depObj, i);

            if (child is T component1)
                return component1;

            // Searches depth-first: the whole subtree of one child is searched before the next
            // sibling is checked, so a deep match under an earlier child wins over a shallow later
            // one.
            if (GetChildOfType<T>(child) is { } component2)
                return component2;
        }

        return null;
    }
    
    /// <summary>
    /// Finds visual children of the given type.
    /// </summary>
    /// <typeparam name="T">Child type.</typeparam>
    /// <param name="parent"></param>
    /// <returns>An enumerator of <typeparamref name="T"/></returns>
    /// <exception cref="ArgumentNullException"></exception>
    public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject? parent)
        where T : DependencyObject
    {
        // Throws here, unlike the other finders that return null; as an iterator this only runs on
        // the first enumeration.
        if (parent == null) throw new ArgumentNullException(nameof(parent));
        // Breadth-first, so matches come back nearest level first. Matching children are still
        // queued, so nested matches are also yielded.
        var queue = new Queue<DependencyObject>(new[] { parent });
        while (queue.Any())
        {
            var reference = queue.Dequeue();
            var count = VisualTreeHelper.GetChildrenCount(reference);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(reference, i);
                if (child is T instance)
                    yield return instance;

                queue.Enqueue(child);
            }
        }
    }


    /// <summary>
    /// Find teh parent of type T in the UIElement hierarchy. Extension of MouseEventArgs.
    /// </summary>
    /// <typeparam name="T">type</typeparam>
    /// <param name="e"></param>
    /// <returns>item of type or null.</returns>
    public static T? FindClickedParent<T>(this MouseEventArgs e) where T : DependencyObject
    {
        // Null when the event source is not a dependency object, such as a text run inside a text
        // block.
        if ( e.OriginalSource is not DependencyObject dep )
            return null;
        
        return dep.FindParent<T>();
    }

    /// <summary>
    /// Gets the parent dependency object of the given DependencyObject as type T
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dependencyObject"></param>
    /// <returns>DependencyObject of type T or null.</returns>
    public static T? FindParent<T>(this DependencyObject dependencyObject)
        where T : DependencyObject
    {
        if (dependencyObject == null)
            return null;

        return findParent<T>(dependencyObject);
    }

    
    /// <summary>
    /// Find the nearest ancestor of type IBIMProSettings listbox operator.
    /// </summary>
    /// <param name="dependencyObject"></param>
    /// <returns></returns>
    public static IBIMProSettingsListBoxOperator? FindSettingsOperatorParent(this DependencyObject dependencyObject)
    {
        if (dependencyObject == null)
            return null;

        // Uses the private helper because its class constraint allows an interface type, which
        // FindParent's DependencyObject constraint does not.
        return findParent<IBIMProSettingsListBoxOperator>(dependencyObject);
    }

    /// <summary>
    /// Finds the parent.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="dependencyObject"></param>
    /// <returns>The nearest parent of type T or null.</returns>
    private static T? findParent<T>(this DependencyObject dependencyObject) where T : class
    {
        // Only a Visual can be passed to VisualTreeHelper.GetParent, so a non-visual start or
        // ancestor ends the walk with null.
        if (dependencyObject is not Visual visual)
            return null;
        
        // The start object itself is never tested; the search begins at its parent.
        var parentObject = VisualTreeHelper.GetParent(visual);

        if (parentObject == null) return null;

        //check if the parent matches the type we're looking for
        if ( parentObject is T parent )
            return parent;

        return findParent<T>(parentObject);
    }

    /// <summary>
    /// Find first parent that matches name.
    /// </summary>
    /// <param name="child"></param>
    /// <param name="parentName"></param>
    /// <returns></returns>
    public static UIElement? FindParent(this DependencyObject child, string parentName)
    {
        if (child is not (Visual or Visual3D))
            return null;

        UIElement? element = null;
        // The child itself is never compared; the walk begins at its parent.
        var parent = VisualTreeHelper.GetParent(child);

        int count = 0;
        while (parent != null && count < 100)
        {
            var frameworkElement = parent as FrameworkElement;
            if (frameworkElement?.Name == parentName)
            {
                if (frameworkElement! is UIElement frameworkCheck)
                {
                    element = frameworkCheck;
                    break;
                }
            }
            //Continue the process until we dont get any parent or we find the element  
            parent = VisualTreeHelper.GetParent(parent);
            count++;
        }
        
        return element;
    }


    /// <summary>
    /// Helper method to remove a child UIElement from a wpf parent container panel, border, decorator or custom.
    /// </summary>
    /// <param name="parent"></param>
    /// <param name="child"></param>
    public static void RemoveChild(this DependencyObject parent, UIElement child)
    {
        // Only panels, decorators, content presenters and content controls are handled; any other
        // parent is left unchanged.
        if (parent is Panel panel)
        {
            panel.Children.Remove(child);
            return;
        }

        if (parent is Decorator decorator)
        {
            // The child is cleared only when it is the current content, so a stale call does not
            // remove a newer child.
            if (decorator.Child == child)
            {
                decorator.Child = null;
            }

            return;
        }

        if (parent is ContentPresenter contentPresenter)
        {
            if (contentPresenter.Content == child)
            {
                contentPresenter.Content = null;
            }

            return;
        }

        if (parent is ContentControl contentControl)
        {
            if (contentControl.Content == child)
            {
                contentControl.Content = null;
            }

            return;
        }
    }

    /// <summary>
    /// Finds a Child of a given item in the visual tree. 
    /// </summary>
    /// <typeparam name="T">What are in the children.</typeparam>
    /// <param name="element">A direct parent of the queried item.</param>
    /// <param name="name">The name of the child that you're looking for.</param>
    /// <returns>A named child of the passed in element.</returns>
    public static T? FindChild<T>(this DependencyObject element, string name) where T : Visual
    {
        // The name is not required to be unique; the first depth-first match is returned.
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
        {
            var child = VisualTreeHelper.GetChild(element, i);
            
            // A match needs both the requested type and the name; a named element of another type
            // is still searched below.
            if (child is FrameworkElement framework
                     && child is T frameworkItem
                     && framework.Name == name)
                return frameworkItem; // framework item type with matching name


            // didnt match...go deeper
            var deeper = child.FindChild<T>(name);
            
            if (deeper != null)
                return deeper;
        }
        return null;
    }

    /// <summary>
    /// Finds child objects of the given type.
    /// </summary>
    /// <remarks>
    /// Nice recursive method that uses Linq and generics to find all children of a given type.
    /// </remarks>
    /// <typeparam name="T">The type of children to find.</typeparam>
    /// <param name="element">DependencyObject trying to locate children.</param>
    /// <returns>A list of child objects of the specified type.</returns>
    public static List<T> FindChildren<T>(this DependencyObject element) where T : FrameworkElement
    {
        var children = new List<T>();

        // Walks the logical tree, not the visual tree, so elements built by templates are not
        // found.
        foreach (var oChild in LogicalTreeHelper.GetChildren(element))
        {
            // Non-framework children are skipped along with everything under them.
            if (oChild is not FrameworkElement frameworkChild) continue;

            if (frameworkChild is T child)
                children.Add(child);
                
            // Results come in document order, each parent listed before its own matching
            // descendants.
            var others = frameworkChild.FindChildren<T>();
            if (others != null && others.Any())
                children.AddRange(others);
        }
        
        return children;
    }
}
