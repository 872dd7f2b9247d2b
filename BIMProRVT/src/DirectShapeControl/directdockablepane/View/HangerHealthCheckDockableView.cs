/*
 * Wraps the health-check view so Revit can host it as a dockable pane, tabbed behind the
 * Fabrication Part Browser.
 */
namespace DirectShapeControl.DirectDockablePane.View
{
    using System.Windows;
    using Autodesk.Revit.UI;
    using static Autodesk.Revit.UI.DockablePanes;
    using DirectShapeControl.UI.ViewModel.HealthCheck;
    using DirectShapeControl.UI.Views.HealthCheck;

    public class HangerHealthCheckDockableView : HangerHealthCheckView, IDockablePaneProvider
    {
        public HangerHealthCheckDockableView(HangerHealthCheckViewModel dataModel) : base(dataModel)
        {
        }

        /// <summary>
        /// Revit calls this when the pane is registered. The pane is tabbed and stays hidden until
        /// it is explicitly shown.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = BuiltInDockablePanes.FabricationPartBrowser;
            data.VisibleByDefault = false;
        }
    }
}
