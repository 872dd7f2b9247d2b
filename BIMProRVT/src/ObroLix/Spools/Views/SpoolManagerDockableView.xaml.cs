/*
 * WPF page that Revit hosts as a dockable pane, optionally bound to a view model passed to its
 * constructor; Revit calls SetupDockablePane to learn how to place it.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.Revit.UI;

using BradeLia.UI.Extensions;

namespace ObroLix.Spools.Views
{
    public partial class SpoolManagerDockableView : Page, IDockablePaneProvider
    {
        public SpoolManagerDockableView()
        {
            // Resources are merged before InitializeComponent so resource references in the XAML
            // can resolve as the markup loads.
            WPFExtensions.MergeBradeLiaResourceDictionary(this);
            InitializeComponent();
        }

        public SpoolManagerDockableView(SpoolManagerDockableViewModel dataModel)
        {
            WPFExtensions.MergeBradeLiaResourceDictionary(this);
            this.DataContext = dataModel;
            InitializeComponent();
        }

        public void SetupDockablePane(DockablePaneProviderData data)
        {
            data.FrameworkElement = (FrameworkElement)this;
            data.InitialState = new DockablePaneState();
            data.InitialState.DockPosition = DockPosition.Tabbed;
            
            // Opens as a tab behind the fabrication part browser.
            data.InitialState.TabBehind = DockablePanes.BuiltInDockablePanes.FabricationPartBrowser;
            data.VisibleByDefault = false;
        }
    }
}
