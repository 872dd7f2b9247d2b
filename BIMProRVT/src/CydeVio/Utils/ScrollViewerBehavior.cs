/*
 * Attached property that lets a binding or animation set a ScrollViewer's horizontal scroll
 * position, which ScrollViewer's own read-only HorizontalOffset does not allow. The link is
 * one-way: scrolling by the user does not update the attached value.
 */
using System.Windows;
using System.Windows.Controls;

namespace CydeVio.Utils
{
    public static class ScrollViewerBehavior
    {
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.RegisterAttached("HorizontalOffset", typeof(double), typeof(ScrollViewerBehavior), new PropertyMetadata(0.0, OnHorizontalOffsetChanged));

        public static double GetHorizontalOffset(DependencyObject obj)
        {
            // The accessors accept null: a null object reads as 0.0, and a write to it is ignored.
            if (obj == null) return 0.0;
            return (double)obj.GetValue(HorizontalOffsetProperty);
        }

        public static void SetHorizontalOffset(DependencyObject obj, double value)
        {
            obj?.SetValue(HorizontalOffsetProperty, value);
        }

        /// <summary>
        /// This callback fires only when the value actually changes, and on elements other than
        /// ScrollViewer the value is stored but has no effect.
        /// </summary>
        private static void OnHorizontalOffsetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            if (obj is ScrollViewer scrollViewer)
            {
                scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
            }
        }
    }
}
