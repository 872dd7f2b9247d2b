/*
 * Hosts the placement conditions and routes mouse-wheel scrolling for a ScrollViewer through its
 * preview wheel handler. With Shift held the wheel scrolls sideways. When the viewer cannot move
 * further vertically, the handler marks the event handled and raises a fresh wheel event on the
 * nearest ancestor ScrollViewer. Wheel events that start inside a ComboBox or ComboBoxItem, or in
 * anything not found under the sender, are left alone.
 */
using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace ObroLix.Rules.UI.Elements
{
    /// <summary>
    /// Interaction logic for PlacementConditionsView.xaml
    /// </summary>
    public partial class PlacementConditionsView : UserControl
    {
        public PlacementConditionsView()
        {
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Returning here leaves the event untouched, so a combo box keeps its own wheel
            // behaviour.
            if (IsChildScroll(e.OriginalSource as DependencyObject, sender)) return;

            if (sender is not ScrollViewer scrollViewer) return;

            if (Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Shift makes the wheel scroll horizontally at half speed. A Delta of 120 moves
                // the offset left by 60, and a Delta of -120 moves it right by 60.
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta * 0.5);
                e.Handled = true;
            }
            else
            {
                bool scrollingUpBeyondTop = scrollViewer.VerticalOffset <= 0;
                bool scrollingDownBeyondBottom = scrollViewer.VerticalOffset >= scrollViewer.ScrollableHeight;
                bool viewerCanScroll = scrollViewer.ScrollableHeight != 0;

                // The wheel passes to the outer viewer when this one has nothing to scroll, or is
                // already at the edge in the wheel's direction, where a positive Delta means wheel
                // up. In every other case the event stays unhandled, and the viewer scrolls
                // itself.
                if (!viewerCanScroll || (e.Delta > 0 && scrollingUpBeyondTop) || (e.Delta < 0 && scrollingDownBeyondBottom))
                {
                    // bubble up
                    e.Handled = true;
                    BubbleUp(scrollViewer, e);
                }
            }
        }

        /// <summary>
        /// Checks if a preview scroll event is for one of our children and should
        /// not be intercepted
        /// </summary>
        private static bool IsChildScroll(DependencyObject source, object sender)
        {
            DependencyObject parent = source;

            while (parent != null)
            {
                if (parent is ComboBox)
                    return true;

                // Reaching the sender before any combo box means the wheel came from the viewer's
                // own content, so the handler takes it.
                if (parent is ScrollViewer sV && parent.Equals(sender)) return false;

                if (parent is ComboBoxItem) return true;

                DependencyObject nextParent = null;

                // Visual and Visual3D nodes are walked up the visual tree and other nodes, such as
                // content elements, up the logical tree. The templated parent is the fallback when
                // neither tree gives a parent.
                if (parent is Visual || parent is Visual3D)
                    nextParent = VisualTreeHelper.GetParent(parent);
                else
                    nextParent = LogicalTreeHelper.GetParent(parent);

                if (nextParent == null && parent is FrameworkElement fE)
                    nextParent = fE.TemplatedParent;

                parent = nextParent;
            }

            // A walk that reaches the root without meeting the sender is treated as a child scroll
            // and is not intercepted.
            return true;
        }

        private static void BubbleUp(DependencyObject parent, MouseWheelEventArgs e)
        {
            ScrollViewer scrollParent = parent.TryFindAncestor<ScrollViewer>();

            if (scrollParent != null)
            {
                // A new event is raised because the original is already marked handled. Its Source
                // is the inner viewer.
                MouseWheelEventArgs eventNext = new(e.MouseDevice, e.Timestamp, e.Delta)
                {
                    RoutedEvent = MouseWheelEvent,
                    Source = parent
                };

                scrollParent.RaiseEvent(eventNext);
            }
        }
    }
}
