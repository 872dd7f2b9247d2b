/*
 * Supplies the shared clash detection view as Revit's dockable pane content, tabbed behind the
 * fabrication part browser and hidden until shown.
 */
using System.Windows;
using Autodesk.Revit.UI;
using ClashDetection.UI.ViewModels;
using ClashDetection.UI.Views;

namespace ClashDetection.Revit.DockablePanes.Views
{
  public class ClashDetectionDockableView : ClashDetectionView, IDockablePaneProvider
  {
    public ClashDetectionDockableView(ClashDetectionViewModel viewModel) : base(viewModel)
    {
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        // The view itself is the pane's content, so the pane and this control share one view
        // model.
        data.FrameworkElement = this;
        data.InitialState = new DockablePaneState
        {
          DockPosition = DockPosition.Tabbed,
          TabBehind = Autodesk.Revit.UI.DockablePanes.BuiltInDockablePanes.FabricationPartBrowser
        };

        data.VisibleByDefault = false;
    }
  }
}
