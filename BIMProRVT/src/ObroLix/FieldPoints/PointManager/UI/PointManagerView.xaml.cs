#region Namespaces
using FieldPoints.PointManager;
using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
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

        /// <summary>
        /// Hands a finished cell edit to the view model's change for its column: a name to its
        /// own point, any other value to every selected point (coordinates only to points that are
        /// not nested). It runs before the cell's binding writes back, so the value is read from
        /// the editing element.
        /// </summary>
        private void tblFieldPoints_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Cancel || !(e.Row.Item is FieldPointViewModel point))
            {
                return;
            }

            var points = tblFieldPoints.SelectedItems.OfType<FieldPointViewModel>().ToList();
            string text = (e.EditingElement as TextBox)?.Text;
            object picked = e.EditingElement.GetChildOfType<ComboBox>()?.SelectedItem;

            if (e.Column == nameColumn) DataModel.ChangeFieldPointName(point, text);
            else if (e.Column == descriptionColumn) DataModel.ChangedFieldPointDescriptions(points, text);
            else if (e.Column == typeColumn && picked is string type) DataModel.ChangedFieldPointTypes(points, point.Category, point.IsNewVersion, type);
            else if (e.Column == statusColumn && picked is FieldPointStatus status) DataModel.ChangedFieldPointStatuses(points, status);
            else if (e.Column == layerColumn) DataModel.ChangeFieldPointLayers(points, text);
            else if (e.Column == customParameter1Column) DataModel.ChangeFieldPointCustomParams1(points, text);
            else if (e.Column == customParameter2Column) DataModel.ChangeFieldPointCustomParams2(points, text);
            else if (e.Column == customParameter3Column) DataModel.ChangeFieldPointCustomParams3(points, text);
            else if (e.Column == xColumn || e.Column == yColumn || e.Column == zColumn)
            {
                int coordinateType = e.Column == xColumn ? 0 : e.Column == yColumn ? 1 : 2;
                foreach (FieldPointViewModel movedPoint in points.Where(p => !p.Nested))
                {
                    new[] { movedPoint.X, movedPoint.Y, movedPoint.Z }[coordinateType].DisplayValue = text;
                }

                // The move refreshes the points view, which the grid's open row edit does not
                // allow, so it runs once the row edit is committed.
                Dispatcher.BeginInvoke(new System.Action(() =>
                {
                    tblFieldPoints.CommitEdit(DataGridEditingUnit.Row, true);
                    DataModel.ChangedFieldPointCoordinates(points, coordinateType, text);
                }));
            }
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e) => DataModel.UpdateFieldPoints();

        private void btnDelete_Click(object sender, RoutedEventArgs e) => DataModel.DeleteFieldPoints();

        private void btnSelectInModel_Click(object sender, RoutedEventArgs e) => DataModel.SelectPointsInModel();

        /// <summary>
        /// The renumber dialog holds the choices the renumbering reads, so the points are
        /// renumbered only after it is applied.
        /// </summary>
        private void btnRenumber_Click(object sender, RoutedEventArgs e)
        {
            if (DataModel.ShowRenumberFieldPointsDialog(out _))
            {
                DataModel.RenumberFieldPoints();
            }
        }

        private void btnImport_Click(object sender, RoutedEventArgs e) => DataModel.ImportFieldPoints();

        private void btnExport_Click(object sender, RoutedEventArgs e) => DataModel.ExportFieldPoints();

        private void btnExportTFLX_Click(object sender, RoutedEventArgs e) => DataModel.ExportTFLXFile();

        private void btnClose_Click(object sender, RoutedEventArgs e) => Close();

        #endregion
    }
}
