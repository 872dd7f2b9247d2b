/*
 * Code-behind for a WPF page. The constructor merges a shared resource dictionary and then loads
 * the XAML, and a preview wheel handler scrolls the sender vertically by the raw wheel delta.
 */
using System.Windows.Controls;
using System.Windows.Input;
using BradeLia.UI.Extensions;

namespace DirectShapeControl.UI
{
    /// <summary>
    /// Interaction logic for DirectPropertiesView.xaml
    /// </summary>
    public partial class DirectPropertiesView : Page
    {
        public DirectPropertiesView()
        {
            WPFExtensions.MergeBradeLiaResourceDictionary(this);
            
            InitializeComponent();
        }

        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            // Get values for smooth scrolling
            double scrollAmount = e.Delta;
            double offset = scrollViewer.VerticalOffset;

            // One wheel notch forward gives a Delta of 120, which moves the view 120 units toward
            // the top.
            scrollViewer.ScrollToVerticalOffset(offset - scrollAmount);
        }
    }
}
