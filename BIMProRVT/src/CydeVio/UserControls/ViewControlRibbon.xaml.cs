using BradeLia.UI.Extensions;
using System.Windows;
using System.Windows.Controls;

namespace CydeVio.UserControls
{
    /// <summary>
    /// View controls for the items picked in a tool: select, isolate, ghost, section box and zoom,
    /// each toggle applying to the picked items when pressed in and undoing it when released. It
    /// drives whichever view controller interfaces its DataContext implements; the others do
    /// nothing.
    /// </summary>
    public partial class ViewControlRibbon : UserControl
    {
        public ViewControlRibbon()
        {
            InitializeComponent();
        }

        private void btnSelect_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IViewController)?.SelectInView();
        }

        private void btnClearSelection_Click(object sender, RoutedEventArgs e)
        {
            (DataContext as IViewController)?.ClearSelection();
        }

        private void tglIsolate_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not ITemporaryIsolateController controller) return;

            if (tglIsolate.IsChecked == true) controller.IsolateSelection();
            else controller.IsolateReset();
        }

        private void tglGhost_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not IGhostVisibilityController controller) return;

            if (tglGhost.IsChecked == true) controller.GhostSelection();
            else controller.GhostReset();
        }

        private void tglScopeBox_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not IScopeBoxController controller) return;

            if (tglScopeBox.IsChecked == true) controller.ScopeBoxSelection();
            else controller.ScopeBoxReset();
        }

        private void tglZoom_Click(object sender, RoutedEventArgs e)
        {
            if (DataContext is not IZoomController controller) return;

            if (tglZoom.IsChecked == true) controller.ZoomSelection();
            else controller.ZoomExtents();
        }

        /// <summary>
        /// Releases every toggle and puts the view back as it was.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            tglIsolate.IsChecked = false;
            tglGhost.IsChecked = false;
            tglScopeBox.IsChecked = false;
            tglZoom.IsChecked = false;
            (DataContext as IViewController)?.Reset();
        }
    }
}
