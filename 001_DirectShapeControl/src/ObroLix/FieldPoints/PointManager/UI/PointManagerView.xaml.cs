#region Namespaces
using FieldPoints.PointManager;
using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
#endregion

namespace ObroLix.FieldPoints.PointManager.UI
{
    /// <summary>
    /// The Point Manager window: the points of the chosen source in a grid, the view controls for
    /// the picked points, and the point operations of the view model.
    /// </summary>
    public partial class PointManagerView : BIMProWindow
    {
        #region Properties

        public PointManagerViewModel DataModel { get; }

        /// <summary>
        /// Started by the command before the view model was built; stopped and logged once the
        /// window has loaded.
        /// </summary>
        private readonly Stopwatch _stopwatch;

        #endregion

        #region Constructors

        public PointManagerView(PointManagerViewModel viewModel, Stopwatch stopwatch)
        {
            this.DataModel = viewModel;
            _stopwatch = stopwatch;
            this.DataContext = viewModel;
            InitializeComponent();

            cmbPrecision.ItemsSource = Enumerable.Range(0, 9).ToList();
            viewControlRibbon.DataContext = viewModel;
        }

        #endregion

        #region Event Handlers

        private void pointManagerView_Loaded(object sender, RoutedEventArgs e)
        {
            sourceSelection.IsChecked = DataModel.PointSource == FieldPointSource.Selection;
            sourceActiveView.IsChecked = DataModel.PointSource == FieldPointSource.ActiveView;
            sourceModel.IsChecked = DataModel.PointSource == FieldPointSource.Model;

            if (_stopwatch != null)
            {
                _stopwatch.Stop();
                Log.Instance.Info($"Point Manager opened in {_stopwatch.ElapsedMilliseconds} ms");
            }
        }

        private void source_Click(object sender, RoutedEventArgs e)
        {
            if (sender == sourceSelection) DataModel.PointSource = FieldPointSource.Selection;
            else if (sender == sourceActiveView) DataModel.PointSource = FieldPointSource.ActiveView;
            else if (sender == sourceModel) DataModel.PointSource = FieldPointSource.Model;
        }

        /// <summary>
        /// The grid's selection is the points' IsSelected, which the operations work on.
        /// </summary>
        private void tblFieldPoints_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (FieldPointViewModel point in e.RemovedItems.OfType<FieldPointViewModel>())
            {
                point.IsSelected = false;
            }
            foreach (FieldPointViewModel point in e.AddedItems.OfType<FieldPointViewModel>())
            {
                point.IsSelected = true;
            }

            DataModel.SelectionChanged();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e) => DataModel.UpdateFieldPoints();

        private void btnDelete_Click(object sender, RoutedEventArgs e) => DataModel.DeleteFieldPoints();

        private void btnSelectInModel_Click(object sender, RoutedEventArgs e) => DataModel.SelectPointsInModel();

        private void btnRenumber_Click(object sender, RoutedEventArgs e) => DataModel.RenumberFieldPoints();

        private void btnImport_Click(object sender, RoutedEventArgs e) => DataModel.ImportFieldPoints();

        private void btnExport_Click(object sender, RoutedEventArgs e) => DataModel.ExportFieldPoints();

        private void btnExportTFLX_Click(object sender, RoutedEventArgs e) => DataModel.ExportTFLXFile();

        private void btnClose_Click(object sender, RoutedEventArgs e) => Close();

        #endregion
    }
}
