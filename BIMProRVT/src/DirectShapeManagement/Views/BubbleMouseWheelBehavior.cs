using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// Attached behavior that allows inner scroll viewers to pass mouse wheel events to outer scroll viewers
    /// when they reach their scroll limits.
    /// </summary>
    public static class BubbleMouseWheelBehavior
    {
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(BubbleMouseWheelBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        public static bool GetIsEnabled(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject obj, bool value)
        {
            obj.SetValue(IsEnabledProperty, value);
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not UIElement element)
                return;

            if ((bool)e.NewValue)
            {
                element.PreviewMouseWheel += OnPreviewMouseWheel;
            }
            else
            {
                element.PreviewMouseWheel -= OnPreviewMouseWheel;
            }
        }

        /// <summary>
        /// Hands the wheel to the outer area only once the inner ScrollViewer is at its limit in
        /// the wheel's direction.
        /// </summary>
        private static void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (sender is not DependencyObject dependencyObject)
                return;

            // Find the nearest ScrollViewer
            var scrollViewer = dependencyObject.FindVisualChild<ScrollViewer>();
            if (scrollViewer == null)
                return;

            // Check if this ScrollViewer can still scroll in the requested direction
            if (CanScroll(scrollViewer, e.Delta))
                return; // Let it handle the scroll

            // If we can't scroll anymore, pass the event to the parent
            e.Handled = true;

            // The event is raised on the parent rather than the viewer itself so that it routes
            // upward past the inner viewer.
            var parent = scrollViewer.FindParent<UIElement>();
            if (parent == null)
                return;

            // Create a new event with the same parameters
            var newEvent = new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
            {
                RoutedEvent = UIElement.MouseWheelEvent,
                Source = sender
            };

            parent.RaiseEvent(newEvent);
        }

        /// <summary>
        /// Only vertical offset is checked; a zero delta counts as unable to scroll and is passed
        /// outward.
        /// </summary>
        private static bool CanScroll(ScrollViewer scrollViewer, int wheelDelta)
        {
            if (wheelDelta > 0) // Scrolling up
            {
                return scrollViewer.VerticalOffset > 0;
            }
            else if (wheelDelta < 0) // Scrolling down
            {
                return scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight;
            }
            return false;
        }
    }
}
