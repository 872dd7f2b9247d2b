/*
 * Handles mouse input for a user control that scrolls its content horizontally, plus a button that
 * forwards to the view model. A ribbon scroller steps one line left or right per wheel notch. A
 * tab scroller glides to a clamped offset on wheel input and pans when the user click-drags it.
 * The drag handlers run in the order down, move, up and share the start point, start offset and
 * dragging flag. The storyboard field lets a new press stop a running wheel animation, so a drag
 * starts from where the content really is.
 */
using System;
using System.Linq;
using ClashDetection.UI.ViewModels;
using BradeLia.UI.Extensions;
using CydeVio.Utils;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows;
using System.Windows.Controls;

namespace ClashDetection.UI.Views
{
    /// <summary>
    /// Interaction logic for ClashDetectionDocumentView.xaml
    /// </summary>
    public partial class ClashDetectionDocumentView : UserControl
    {
        /// <summary>
        /// Null when the DataContext is not a ClashDetectionDocumentViewModel; the button handler
        /// uses ?. so a click then does nothing.
        /// </summary>
        public ClashDetectionDocumentViewModel DataModel => this.DataContext as ClashDetectionDocumentViewModel;
        private Storyboard storyboard;

        public ClashDetectionDocumentView()
        {
            // Merged before InitializeComponent so the merged resources are already present when
            // the markup loads and looks them up.
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }

        #region EventHandlers
        private void RibbonScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            // A positive Delta means the wheel turned away from the user, which is mapped to
            // scrolling left.
            if (e.Delta > 0)
            {
                scrollViewer.LineLeft();
            }
            else
            {
                scrollViewer.LineRight();
            }

            // Marking the preview event handled stops the viewer's default wheel handling, so the
            // wheel only moves the content sideways.
            e.Handled = true;
        }

        private void TabScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            // The wheel delta is used directly as pixels and clamped to the scrollable range, e.g.
            // offset 100 with Delta 120 gives -20, clamped to 0; offset 500 with Delta -120 and
            // ScrollableWidth 550 gives 620, clamped to 550.
            double newValue = Math.Max(0, Math.Min(scrollViewer.HorizontalOffset - e.Delta, scrollViewer.ScrollableWidth));

            this.AnimateScroll(scrollViewer, newValue);
        }

        #region Mouse Drag
        /// <summary>
        /// Drag state shared by the down, move and up handlers, recorded at press time.
        /// </summary>
        private Point scrollStartPoint;
        private double scrollStartOffset;
        private bool isDragging = false;

        private void TabScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            // Stops a running wheel animation, which would otherwise keep changing the offset
            // under the drag; Stop works because the storyboard is begun as controllable.
            storyboard?.Stop(scrollViewer);

            scrollStartPoint = e.GetPosition(scrollViewer);
            scrollStartOffset = scrollViewer.HorizontalOffset;
            // A press alone never starts a drag; the move handler decides once the pointer has
            // travelled far enough.
            isDragging = false;
        }

        private void TabScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point currentPoint = e.GetPosition(scrollViewer);

                if (!isDragging)
                {
                    // The system drag threshold keeps small jitter during an ordinary click from
                    // turning into a pan, so clicks on the content still get through.
                    if (Math.Abs(currentPoint.X - scrollStartPoint.X) >
                        SystemParameters.MinimumHorizontalDragDistance)
                    {
                        isDragging = true;
                        // Capture keeps move and up events arriving even when the pointer leaves
                        // the viewer mid-drag.
                        scrollViewer.CaptureMouse();
                        Mouse.OverrideCursor = Cursors.ScrollWE;
                    }
                }
                else
                {
                    // Measured from the press point rather than from the previous move, so the
                    // content follows the pointer: moving 40 px left gives a delta of +40 and an
                    // offset of start + 40.
                    double offsetDelta = scrollStartPoint.X - currentPoint.X;
                    scrollViewer.ScrollToHorizontalOffset(scrollStartOffset + offsetDelta);
                }
            }
        }

        private void TabScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer == null) return;

            // Reset on every release, and the cursor override is cleared even when no drag began.
            isDragging = false;
            if (scrollViewer.IsMouseCaptured)
            {
                scrollViewer.ReleaseMouseCapture();
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Each call replaces the storyboard field, so the press handler can only stop the most
        /// recent animation.
        /// </summary>
        private void AnimateScroll(ScrollViewer tabScrollViewer, double toValue)
        {
            DoubleAnimation animation = new DoubleAnimation
            {
                From = tabScrollViewer.HorizontalOffset,
                To = toValue,
                Duration = TimeSpan.FromMilliseconds(300),
                EasingFunction = new QuadraticEase()
            };

            storyboard = new Storyboard();
            storyboard.Children.Add(animation);

            Storyboard.SetTarget(animation, tabScrollViewer);
            Storyboard.SetTargetProperty(animation, new System.Windows.PropertyPath(ScrollViewerBehavior.HorizontalOffsetProperty));
            // The second argument makes the storyboard controllable, which the Stop call in the
            // press handler needs.
            storyboard.Begin(tabScrollViewer, true);
        }
        #endregion

        // Event handler for the Run All Tests button
        private void BtnRunAllTestsClick(object sender, RoutedEventArgs e)
        {
            // Execute the command through the DataModel
            DataModel?.RunAllClashTestsCommand.Execute(null);
        }
        #endregion
    }
}
