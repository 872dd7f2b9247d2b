/*
 * Wraps the hanger manager dialog as a dockable pane, passing the view model and the creation
 * stopwatch through to the base view.
 */
namespace DirectShapeControl.DirectDockablePane.View
{
    using Autodesk.Revit.UI;
    using static Autodesk.Revit.UI.DockablePanes;
    using DirectShapeManagement.ViewModels;
    using DirectShapeManagement.Views;
    using System.Diagnostics;
    using System.Windows;

    internal class HangerManagerDockableView : HangerManagerDlgDockable, IDockablePaneProvider
    {
        public HangerManagerDockableView(HangerManager_ViewModel dataModel, Stopwatch stopwatch)
            : base(dataModel, stopwatch)
        {
        }

        /// <summary>
        /// Revit calls this at registration. The pane is tabbed behind the Project Browser and
        /// stays hidden until ShowDockablePane opens it.
        /// </summary>
        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            data.InitialState.TabBehind = BuiltInDockablePanes.ProjectBrowser;
            data.VisibleByDefault = false;
        }
    }
}
