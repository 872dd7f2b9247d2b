/*
 * Shows an export dialog for a view model supplied by the caller: Export applies the model's
 * settings and sets DialogResult to true, while Cancel sets it to false, so the caller can tell
 * the two apart after the window closes.
 */
#region Namespaces
using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.UI.Extensions;
using System.Windows;
#endregion

namespace ObroLix.FieldPoints.PointManager.UI
{
    public partial class PointManagerExportView : BIMProWindow
    {
        #region Properties

        public PointManagerExportViewModel DataModel { get; }

        #endregion

        #region Constructors

        public PointManagerExportView(PointManagerExportViewModel viewModel)
        {
            // Merged before InitializeComponent so the shared resources are present when the XAML
            // loads.
            this.MergeBradeLiaResourceDictionary();

            this.DataModel = viewModel;
            // Set before InitializeComponent so bindings resolve against the view model as the
            // controls are created.
            this.DataContext = viewModel;
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        /// <summary>
        /// Settings are applied before closing, so cancelling leaves the view model's applied
        /// settings unchanged.
        /// </summary>
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            DataModel.ApplySettings();

            this.DialogResult = true;

            this.Close();
        }
        #endregion
    }
}
