using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DirectShapeManagement.ViewModels;
using BradeLia.Logging;
using BradeLia.ViewModels;

namespace DirectShapeManagement.Views
{
    /// <summary>
    /// The hanger manager pane: the hanger rows of the view model and the commands on the ticked
    /// rows.
    /// </summary>
    public partial class HangerManagerDlgDockable : UserControl
    {
        public HangerManager_ViewModel DataModel { get; }

        /// <summary>
        /// The stopwatch was started before the view model was built, so the logged time covers
        /// both.
        /// </summary>
        public HangerManagerDlgDockable(HangerManager_ViewModel dataModel, Stopwatch stopwatch)
        {
            DataModel = dataModel;
            DataContext = dataModel;
            InitializeComponent();

            stopwatch?.Stop();
            Log.Instance.Info($"Hanger manager pane created in {stopwatch?.ElapsedMilliseconds ?? 0} ms");
        }

        private System.Collections.IList SelectedRows => DataModel.GetSelectedHangers().ToList();

        private void Refresh_Click(object sender, RoutedEventArgs e) => DataModel.RefreshManager();

        private void SelectInView_Click(object sender, RoutedEventArgs e) => DataModel.SelectInView();

        private void Report_Click(object sender, RoutedEventArgs e)
        {
            if (hangersGrid.SelectedItem is IViewModel row)
            {
                DataModel.ShowHangerReport(row);
            }
        }

        private void AutoRename_Click(object sender, RoutedEventArgs e) => DataModel.AutoRename();

        private void NamingSettings_Click(object sender, RoutedEventArgs e) => DataModel.ShowHangerSettings();

        private void ExportExcel_Click(object sender, RoutedEventArgs e) => DataModel.ExportExcel(SelectedRows);

        private void ExportCsv_Click(object sender, RoutedEventArgs e) => DataModel.ExportCSV(SelectedRows);

        private void ExportPdf_Click(object sender, RoutedEventArgs e) => DataModel.ExportPDF(SelectedRows);
    }
}
