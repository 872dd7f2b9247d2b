using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using DirectShapeManagement.ViewModels;
using BradeLia.Logging;
using BradeLia.ViewModels;
using CydeVio;
using CydeVio.UserControls;
using ObroLix.Spools.Views;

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
            // Auto Rename raises this (with no null check) once it has renamed.
            dataModel.OnSelectAllTriggered += DataModel_OnSelectAllTriggered;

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

        /// <summary>
        /// The hangers were all (re)selected: the pane's count and select-all state follow.
        /// </summary>
        private void DataModel_OnSelectAllTriggered(object sender, EventArgs e) => DataModel.NotifyBindings();

        private void SelectInModel_Click(object sender, RoutedEventArgs e) => DataModel.SelectInModel();

        /// <summary>
        /// Each toggle's binding has set its flag before the click: pressed in applies it to the
        /// ticked hangers, released undoes it.
        /// </summary>
        private void Isolate_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as ToggleButton)?.IsChecked == true) DataModel.IsolateSelection();
            else DataModel.IsolateReset();
        }

        private void Ghost_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as ToggleButton)?.IsChecked == true) DataModel.GhostSelection();
            else DataModel.GhostReset();
        }

        private void ScopeBox_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as ToggleButton)?.IsChecked == true) DataModel.ScopeBoxSelection();
            else DataModel.ScopeBoxReset();
        }

        /// <summary>
        /// Gives the ticked hangers the chosen package. Without a loaded job the model loads it and
        /// answers false, and the click is to be repeated.
        /// </summary>
        private void SetPackage_Click(object sender, RoutedEventArgs e)
        {
            if (packagesComboBox.SelectedItem is CheckBoxPackageViewModel package && DataModel.ValidateJobForPackageSelection())
            {
                DataModel.SetPackageData(package.PackageId);
            }
        }

        private void NewPackage_Click(object sender, RoutedEventArgs e)
        {
            if (DataModel.ValidateJobForPackageSelection())
            {
                DataModel.CreatePackage();
            }
        }

        private void SetArea_Click(object sender, RoutedEventArgs e) => DataModel.SetArea(areaTextBox.Text);

        private void ColumnFilter_SelectionChanged(object sender, FilterSelectionEventArgs2 e)
        {
            if (sender is FilterButton filterButton)
            {
                DataModel.ApplyFilter(filterButton.FilterProperty, filterButton.ColumnName, e.SelectedItems.OfType<FilterListItem>());
            }
        }
    }
}
