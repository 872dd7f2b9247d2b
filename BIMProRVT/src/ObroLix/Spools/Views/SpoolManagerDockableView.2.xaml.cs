/*
 * Hosts the spool manager page in a Revit dockable pane; both constructors merge the shared
 * resource dictionary before InitializeComponent so XAML resource lookups resolve.
 */
using System.Windows.Controls;

namespace ObroLix.Spools.Views
{
    using Autodesk.Revit.UI;
    using System.Windows;

    /// <summary>
    /// Interaction logic for SpoolManagerDockableView.xaml
    /// </summary>
    public partial class SpoolManagerDockableView : Page, IDockablePaneProvider
    {
        public SpoolManagerDockableView() {
            BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(this);
            InitializeComponent();
        }

        /// <summary>
        /// DataContext is assigned before InitializeComponent so bindings see the view model as
        /// soon as the XAML loads; the parameterless constructor leaves it unset.
        /// </summary>
        public SpoolManagerDockableView(SpoolManagerDockableViewModel dataModel) {
            BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(this);
            this.DataContext = dataModel;
            InitializeComponent();
        }

        public void SetupDockablePane(DockablePaneProviderData data) {
            data.FrameworkElement = this as FrameworkElement;
            // Revit calls this at registration; the pane opens tabbed behind the Fabrication Part
            // Browser.
            data.InitialState =
                new DockablePaneState
                {
                    DockPosition = DockPosition.Tabbed,
                    TabBehind = DockablePanes.BuiltInDockablePanes.FabricationPartBrowser
                };
            // Not shown on startup until opened.
            data.VisibleByDefault = false;
        }
    }
}
