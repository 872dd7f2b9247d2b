/*
 * Builds the point report window from per-model settings. The constructor loads the saved settings
 * or defaults, plugs the Revit coordinate system into FieldPoint, fills every option list and then
 * shows the model points and comparisons. Changing any option copies all the choices back into the
 * settings and rebuilds both grids. Export and Import go through file dialogs filtered by the
 * chosen file format. Every close writes the settings back to the same path.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Microsoft.Win32;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.HELPERS;
using BradeLia.Net.Utilities;
using BradeLia.XMLSettings;

namespace ObroLix.FieldPoints.UI
{
    /// <summary>
    /// The legacy point report: shows the model's points in the chosen coordinate system, units
    /// and precision, exports them to a file, imports a file of points and compares it with the
    /// model. Add / Update hands the selected comparison rows back to the command. The settings are
    /// kept per model and saved on close.
    /// </summary>
    public partial class RunPointReportingDlg : BIMProWindow
    {
        /// <summary>
        /// Holds the settings, the model point views and the comparison rows, and both grids and
        /// the file actions read from it.
        /// </summary>
        internal PointReportingSettingsView _settingsView;

        /// <summary>
        /// Set by Add / Update: the caller then adds or moves the points of the selected rows.
        /// </summary>
        internal bool _addorUpdatePoints = false;

        /// <summary>
        /// Stays empty until Add / Update copies the comparison grid's selected rows into it.
        /// </summary>
        internal List<FieldPointComparisonView> _selectedComparisonViews = new List<FieldPointComparisonView>();

        /// <summary>
        /// The model origin in report terms (coordinate system and units): subtracted from a
        /// report coordinate and divided by the conversion factor, it gives the model location.
        /// </summary>
        internal XYZ _basePoint = XYZ.Zero;

        private string _settingsPathName;
        /// <summary>
        /// True until every combo box has its list and selection, so settings_Changed ignores any
        /// selection events raised while the constructor fills them.
        /// </summary>
        private bool _isLoading = true;

        internal RunPointReportingDlg(Document doc, List<FieldPoint> fieldPoints)
        {
            _settingsPathName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.PointReportingSettings, doc.Title);
            // A missing file, or a file that deserializes to null, falls back to default settings.
            PointReportingSettings settings = (File.Exists(_settingsPathName) ? PointReportingSettings.DeSerializeFromXml(_settingsPathName) : null) ?? new PointReportingSettings();

            var coordinateSystem = new PointReportCoordinateSystem_Revit(doc);
            // The coordinate getter is set on the FieldPoint type itself, so it has to be in place
            // before any point view is built or refreshed.
            FieldPoint.SetCoordGetter(coordinateSystem.CoordGetter);
            _settingsView = new PointReportingSettingsView(settings, coordinateSystem, fieldPoints);
            _settingsView.RefreshModelPoints();

            InitializeComponent();

            cmbCoordinateSystem.ItemsSource = _settingsView.CoordinateSystems;
            cmbCoordinateSystem.SelectedItem = settings.CoordinateSystem;
            // None is left out of the units, delimiter and file format lists, so it can never be
            // chosen.
            cmbUnits.ItemsSource = Enum.GetValues(typeof(PointReportUnits)).Cast<PointReportUnits>().Where(p => p != PointReportUnits.None).ToList();
            cmbUnits.SelectedItem = settings.Units;
            // Precision choices run from 0 through 10. A stored value outside that range matches
            // no item, so the box shows no selection.
            cmbPrecision.ItemsSource = Enumerable.Range(0, 11).ToList();
            cmbPrecision.SelectedItem = settings.Precision;
            cmbColumnOrder.ItemsSource = Enum.GetValues(typeof(PointReportColumnOrder));
            cmbColumnOrder.SelectedItem = settings.ColumnOrder;
            cmbHeaderText.ItemsSource = Enum.GetValues(typeof(PointReportHeaderText));
            cmbHeaderText.SelectedItem = settings.HeaderText;
            cmbDelimiter.ItemsSource = Enum.GetValues(typeof(FileExportDelimiter)).Cast<FileExportDelimiter>().Where(p => p != FileExportDelimiter.None).ToList();
            cmbDelimiter.SelectedItem = settings.Delimiter;
            cmbFileFormat.ItemsSource = Enum.GetValues(typeof(FileExtension)).Cast<FileExtension>().Where(p => p != FileExtension.None).ToList();
            cmbFileFormat.SelectedItem = settings.FileFormat;

            // Only from here on may settings_Changed write back, and the grids are then filled
            // once.
            _isLoading = false;
            refreshGrids();
        }

        private void refreshGrids()
        {
            // Setting ItemsSource to null first makes the grid rebind even when the settings view
            // returns the same collection instance.
            dgModelPoints.ItemsSource = null;
            dgModelPoints.ItemsSource = _settingsView.ModelFieldPointViews;
            dgComparison.ItemsSource = null;
            dgComparison.ItemsSource = _settingsView.ComparisonViews;
        }

        private void settings_Changed(object sender, SelectionChangedEventArgs e)
        {
            // Skips the write-back while the constructor is still filling the lists.
            if (_isLoading) return;

            PointReportingSettings settings = _settingsView.Settings;
            // Each option falls back to its current value when its box has no selection or holds a
            // value of another type.
            settings.CoordinateSystem = cmbCoordinateSystem.SelectedItem as string ?? settings.CoordinateSystem;
            settings.Units = cmbUnits.SelectedItem is PointReportUnits units ? units : settings.Units;
            settings.Precision = cmbPrecision.SelectedItem is int precision ? precision : settings.Precision;
            settings.ColumnOrder = cmbColumnOrder.SelectedItem is PointReportColumnOrder order ? order : settings.ColumnOrder;
            settings.HeaderText = cmbHeaderText.SelectedItem is PointReportHeaderText header ? header : settings.HeaderText;
            settings.Delimiter = cmbDelimiter.SelectedItem is FileExportDelimiter delimiter ? delimiter : settings.Delimiter;
            settings.FileFormat = cmbFileFormat.SelectedItem is FileExtension format ? format : settings.FileFormat;

            // Rebuilds the model points from the new settings before the grids are rebound.
            _settingsView.RefreshModelPoints();
            refreshGrids();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog()
            {
                Title = "Save Point Report:",
                Filter = _settingsView.Settings.FileFormat.GetFileDialogFilter(),
                FileName = "Point Report" + _settingsView.Settings.FileFormat.GetDefaultExtension()
            };
            // ShowDialog returns a nullable bool, so Cancel (false) and a dialog closed without
            // choosing (null) both return here without writing anything.
            if (dialog.ShowDialog() != true) return;

            File.WriteAllText(dialog.FileName, _settingsView.GetReport());
        }

        private void btnImport_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog()
            {
                Title = "Import Points:",
                Filter = _settingsView.Settings.FileFormat.GetFileDialogFilter()
            };
            if (dialog.ShowDialog() != true) return;

            // Import receives every line of the chosen file, and the grids are rebound afterwards
            // so the comparison rows reflect it.
            _settingsView.Import(File.ReadAllLines(dialog.FileName));
            refreshGrids();
        }

        private void btnAddOrUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Only rows that are comparison views are kept. With nothing selected the list is
            // empty, but the caller is still told to add or update.
            _selectedComparisonViews = dgComparison.SelectedItems.OfType<FieldPointComparisonView>().ToList();
            _addorUpdatePoints = true;
            // Runs the model origin through the shared coordinate getter for the displayed
            // coordinate system, then scales the result by the conversion factor. Example: if the
            // origin maps to (10, 20, 0) and the factor is 12, the base point is (120, 240, 0).
            _basePoint = FieldPoint.CoordGetter(XYZ.Zero, _settingsView.CoordinateSystemDisplay, false).Multiply(FieldPoint.ConversionFactor);
            DialogResult = true;
            Close();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Win_Closing(object sender, CancelEventArgs e)
        {
            // Runs on every close, including the one from Add / Update, so the current options are
            // always written to the per-model settings path.
            _settingsView.Settings.SerializeToXml(_settingsPathName);
        }
    }
}
