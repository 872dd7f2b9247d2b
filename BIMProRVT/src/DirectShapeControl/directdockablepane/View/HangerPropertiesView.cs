/*
 * Hosts the direct properties view as a dockable pane, tabbed behind the Project Browser.
 */
namespace DirectShapeControl.DirectDockablePane.View
{
    using Autodesk.Revit.UI;
    using static Autodesk.Revit.UI.DockablePanes;
    using DirectShapeControl.UI;
    using System.Windows;

    public class HangerPropertiesView : DirectPropertiesView, IDockablePaneProvider
    {

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            // The view itself is the pane's content. It stays hidden by default until something
            // shows it.
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = BuiltInDockablePanes.ProjectBrowser;
            data.VisibleByDefault = false;
        }
        public HangerPropertiesView()
        {
        }
    }
}
