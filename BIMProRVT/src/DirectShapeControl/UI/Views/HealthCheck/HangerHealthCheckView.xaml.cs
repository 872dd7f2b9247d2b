using DirectShapeControl.UI.ViewModel.HealthCheck;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using CydeVio;
using CydeVio.UserControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DirectShapeControl.UI.Views.HealthCheck
{
    /// <summary>
    /// Interaction logic for HangerHealthCheckView.xaml
    /// </summary>
    public partial class HangerHealthCheckView : Page
    {
        public HangerHealthCheckViewModel DataModel { get; set; }

        /// <summary>
        /// Dictionary which contains applied column filter controls using their filter properties as key.
        /// </summary>
        private readonly IDictionary<string, FilterButton> _appliedColumnFilterControls;

        public HangerHealthCheckView()
        {
            this.MergeBradeLiaResourceDictionary();
            _appliedColumnFilterControls = new Dictionary<string, FilterButton>();

            InitializeComponent();
        }

        /// <summary>
        /// DataContext is set before InitializeComponent, so bindings see the view model from the
        /// start. The parameterless constructor leaves DataModel null, and any handler that calls
        /// into it will then throw.
        /// </summary>
        public HangerHealthCheckView(HangerHealthCheckViewModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();
            DataModel = dataModel;
            DataContext = DataModel;
            
            _appliedColumnFilterControls = new Dictionary<string, FilterButton>();

            InitializeComponent();
        }
        /// <summary>
        /// Removes applied column filter from column with given filter property.
        /// </summary>
        /// <param name="tag">Filter property of column</param>
        private void RemoveTargetFilter(string tag)
        {
            // Clears the control's filter before forgetting it, so that the column and the
            // dictionary stay in step. Unknown or empty tags do nothing.
            if (string.IsNullOrEmpty(tag) == false &&
                _appliedColumnFilterControls.Any() &&
                _appliedColumnFilterControls.ContainsKey(tag))
            {
                _appliedColumnFilterControls[tag].ClearFilter();
                _appliedColumnFilterControls.Remove(tag);
            }
        }
        /// <summary>
        /// Event Handler when the user wants to remove a targeted filter.
        /// Removes the filter which button got clicked.
        /// </summary>
        /// <param name="sender">Sender which triggered this event</param>
        /// <param name="e">MouseButton event data</param>
        private void BtnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button removeFilterButton)
            {
                var propertyName = removeFilterButton.Tag as string;
                if (!string.IsNullOrEmpty(propertyName))
                {
                    RemoveTargetFilter(propertyName);
                }
            }
        }

        /// <summary>
        /// Event Handler when the user wants to remove all applied column filters.
        /// Removes all Active filters from the columns
        /// </summary>
        /// <param name="sender">Sender which triggered this event</param>
        /// <param name="e">MouseButton event data</param>
        private void BtnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
        {
            if (_appliedColumnFilterControls.Any())
            {
                // All controls are cleared first and the dictionary is emptied only afterwards,
                // because it cannot be changed while it is being enumerated.
                foreach (var x in _appliedColumnFilterControls)
                {
                    x.Value.ClearFilter();
                }
                _appliedColumnFilterControls.Clear();
            }
        }
        /// <summary>
        /// Event Handler when the user wants to apply a filter.
        /// Remembers the last set filter and applies the filter on the hangers.
        /// </summary>
        /// <param name="sender">Sender which triggered this event</param>
        /// <param name="e">The filter event data</param>
        private void ColumnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
        {
            if (!(sender is FilterButton triggeringControl))
                return;

            var targetFilterProperty = triggeringControl.FilterProperty;
            if (string.IsNullOrEmpty(targetFilterProperty))
                return;

            var columnName = triggeringControl.ColumnName;
            if (string.IsNullOrEmpty(columnName))
                return;

            // Registration happens before the filter is applied and is never repeated, so a
            // property keeps its first registered control.
            if (_appliedColumnFilterControls.ContainsKey(targetFilterProperty) == false)
            {
                _appliedColumnFilterControls.Add(targetFilterProperty, triggeringControl);
            }

            DataModel.ApplyFilter(targetFilterProperty, columnName, e.SelectedItems.OfType<FilterListItem>());
        }

        /// <summary>
        /// Handler for single selected hanger row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CheckboxSelected_Clicked(object sender, RoutedEventArgs e)
        {
            if (sender is CheckBox checkbox)
            {
                // Only unchecking is handled here. Checking relies on the IsSelected binding,
                // while the row's own selection has to be cleared by hand.
                if (checkbox.IsChecked == false)
                {
                    var row = checkbox.Tag as DataGridRow;


                    if (row?.IsSelected == true)
                    {
                        row.IsSelected = false;
                    }
                }
            }
        }

        /// <summary>
        /// Handler to select and unselect all rows in datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Acts as a toggle: when every row is already selected the selection is cleared,
                // otherwise all rows are selected.
                if (tblHangers.SelectedItems.Count == tblHangers.Items.Count)
                {
                    tblHangers.SelectedItems.Clear();
                    return;
                }

                tblHangers.SelectAll();
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }

        /// <summary>
        /// Selection handler for hanger row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_Selected(object sender, RoutedEventArgs e)
        {
            if (sender is DataGridRow row)
            {
                var checkbox = row.FindChild<CheckBox>("checkboxSelected");
                if (checkbox != null)
                {
                    // Syncs the checkbox only when the change did not come from a click on it, so
                    // the click handler and this one do not fight.
                    if (!checkbox.IsMouseDirectlyOver || !checkbox.IsMouseOver)
                    {
                        if (checkbox.IsChecked != true)
                        {
                            checkbox.IsChecked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Unselection handler for hanger row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridRow_Unselected(object sender, RoutedEventArgs e)
        {
            {
                if (sender is DataGridRow row)
                {
                    var checkbox = row.FindChild<CheckBox>("checkboxSelected");
                    if (checkbox != null)
                    {
                        // Mirrors the Selected handler, unchecking the row's checkbox only when
                        // the change did not come from a click on it.
                        if (!checkbox.IsMouseDirectlyOver || !checkbox.IsMouseOver)
                        {
                            if (checkbox.IsChecked != false)
                            {
                                checkbox.IsChecked = false;
                            }

                        }
                    }

                }
            }
        }
        /// <summary>
        /// Enables multiselect of hanger rows
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var clickedCell = (e.OriginalSource as DependencyObject)?.FindParent<DataGridCell>();

                // Clicks outside any cell, such as on headers or empty space, keep the default
                // behaviour.
                if (clickedCell == null)
                    return;

                var targetColumn = clickedCell?.Column;
                // The Name column handles its own mouse input, so the custom multi-select logic is
                // skipped for it.
                if (targetColumn != null && IsSelfManageable(targetColumn))
                    return;

                if (sender is DataGrid dataGrid)
                {
                    // The grid is a CydeVio MultiEditDataGrid, so its own helper is used;
                    // BradeLia.UI.Extensions has one of the same name.
                    MultiEdit_DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dataGrid, e);

                }
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }

        #region Managing

        private bool IsSelfManageable(DataGridColumn column)
        {
            return column == hNameColumn;
        }

        #endregion
        /// <summary>
        /// Handler for check multi-select enabled hangers on datagrid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Copies grid selection into the view models before notifying the model, so
                // SelectionChanged sees the updated flags.
                foreach (var hanger in e.RemovedItems.OfType<CorruptedHangerViewModel>())
                {
                    if (hanger.IsSelected)
                    {
                        hanger.IsSelected = false;
                    }
                }

                foreach (var hanger in e.AddedItems.OfType<CorruptedHangerViewModel>())
                {
                    if (!hanger.IsSelected)
                    {
                        hanger.IsSelected = true;
                    }
                }

                DataModel.SelectionChanged();
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }
        
        private void DataGrid_Sorting(object sender, DataGridSortingEventArgs e)
        {
            try
            {
                var dataGridColumn = e.Column;
                
                if (dataGridColumn == null) 
                    return;

                var sortDirection = dataGridColumn.SortDirection;

                var hangerRow = typeof(CorruptedHangerViewModel);
                // Columns whose SortMemberPath is not a property of CorruptedHangerViewModel are
                // left to the default sort.
                var hangerRowSortMemberProperty = hangerRow.GetProperty(dataGridColumn.SortMemberPath);

                if (hangerRowSortMemberProperty == null)
                    return;

                // The model sorts its own view and returns the direction it applied, and that
                // direction is shown on the column.
                var direction = DataModel.SortHangersView(sortDirection, new[] { hangerRowSortMemberProperty.Name });
                
                dataGridColumn.SortDirection = direction;

                // handle default sorting
                e.Handled = true;
            }
            catch(Exception exception)
            {
                Log.Instance.Error(exception);
            }
        }
    }
}
