/*
 * Code-behind for the clash table view. It keeps the DataGrid's row selection, each clash's
 * IsSelected flag and the group header checkboxes in step, and it passes column filter changes to
 * the ClashTestViewModel held in DataContext. Filter buttons that apply a filter are remembered by
 * property name, so they can be cleared one at a time or all together. Group checkboxes are
 * recorded by group name as they are created, then set to checked, unchecked or indeterminate by
 * how many of the group's clashes are selected. On resize the calculation status text is moved
 * below the count text when both no longer fit on one row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using ClashDetection.UI.ViewModels;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using CydeVio;
using CydeVio.UserControls;

namespace ClashDetection.UI.Views
{
    /// <summary>
    /// Interaction logic for ClashTestView.xaml
    /// </summary>
    public partial class ClashTestView : UserControl
    {
        #region Variables
        /// <summary>
        /// Filter buttons keyed by FilterProperty; an entry is added the first time a filter on
        /// that property is applied, and these entries are what the clear-one and clear-all actions
        /// act on.
        /// </summary>
        private readonly IDictionary<string, IFilterButton> appliedColumnFilterControls;
        /// <summary>
        /// Group header checkboxes keyed by group name, filled by groupCheckbox_Initialized and
        /// read by UpdateGroupCheckbox.
        /// </summary>
        private readonly IDictionary<string, CheckBox> groupCheckboxes;
        /// <summary>
        /// While true, both column filter handlers ignore incoming changes.
        /// </summary>
        private bool columnValueEditing;
        #endregion

        #region Properties
        /// <summary>
        /// Null until a ClashTestViewModel is set as DataContext, so handlers check it first or
        /// call through ?.
        /// </summary>
        private ClashTestViewModel DataModel => DataContext as ClashTestViewModel;
        #endregion

        #region Constructor
        public ClashTestView()
        {
            // Runs before InitializeComponent so the resources it adds are available while the
            // XAML is parsed.
            this.MergeBradeLiaResourceDictionary();

            appliedColumnFilterControls = new Dictionary<string, IFilterButton>();
            groupCheckboxes = new Dictionary<string, CheckBox>();
            columnValueEditing = false;

            InitializeComponent();
        }
        #endregion

        #region Events

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is ClashTestView view)
            {
                double tblWidth = view.ActualWidth;
                // A missing text block counts as zero width.
                double txtWidths = (SelectedClashesCountTextBlock?.ActualWidth ?? 0) + (CalculationStatusTextBlock?.ActualWidth ?? 0);

                // Example: with texts 180 and 110 wide, 290 + 12 = 302, so a 300-wide view moves
                // the status to row 1, column 0, left aligned, while a 310-wide view keeps it on
                // row 0, column 2, right aligned.
                if (tblWidth <= txtWidths + 12)
                {
                    Grid.SetRow(CalculationStatusTextBlock, 1);
                    Grid.SetColumn(CalculationStatusTextBlock, 0);
                    CalculationStatusTextBlock.HorizontalAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    Grid.SetRow(CalculationStatusTextBlock, 0);
                    Grid.SetColumn(CalculationStatusTextBlock, 2);
                    CalculationStatusTextBlock.HorizontalAlignment = HorizontalAlignment.Right;
                }
            }
        }

        private void columnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
        {
            // Ignores events raised before load, without a view model, while columnValueEditing is
            // set, or from anything but a FilterButton.
            if (DataModel == null || !IsLoaded || columnValueEditing || !(sender is FilterButton btnFilter)) return;

            string property = btnFilter.FilterProperty;
            string columnHeader = btnFilter.ColumnName;

            if (string.IsNullOrEmpty(property) || string.IsNullOrEmpty(columnHeader)) return;

            // Only the first button seen for a property is stored; a later button with the same
            // FilterProperty is not recorded.
            if (!appliedColumnFilterControls.ContainsKey(property))
            {
                appliedColumnFilterControls.Add(property, btnFilter);
            }

            // Passes only the FilterListItem entries of the selection to the view model.
            DataModel?.ApplyFilter(property, columnHeader, e.SelectedItems.OfType<FilterListItem>());
        }

        private void columnFilterRangeChanged(object sender, FilterRangeEventArgs e)
        {
            // Unlike the list handler, this one does not wait for load or a view model; the calls
            // below use ?. instead.
            if (columnValueEditing || !(sender is RangeFilterButton btnFilter)) return;

            string property = btnFilter.FilterProperty;
            string columnHeader = btnFilter.ColumnName;

            if (string.IsNullOrEmpty(property) || string.IsNullOrEmpty(columnHeader)) return;
            
            // An applied range is sent with its start and end given twice and null last, while a
            // cleared range sends null to the view model.
            if (btnFilter.IsFilterApplied)
            {
                if (!appliedColumnFilterControls.ContainsKey(property))
                {
                    appliedColumnFilterControls.Add(property, btnFilter);
                }

                DataModel?.ApplyRangeFilter(property, columnHeader, new FilterRangeItem(e.Start, e.End, e.Start, e.End, null));
            }
            else
            {
                DataModel?.ApplyRangeFilter(property, columnHeader, null);
            }
        }

        private void btnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
        {
            // With no recorded filters nothing happens, not even the pending edit commit.
            if (appliedColumnFilterControls.Any())
            {
                // Commits any open row edit first, because a ListCollectionView cannot refresh
                // while an item is being edited and clearing filters refreshes it.
                exitEditMode(true);

                foreach (var control in appliedColumnFilterControls)
                {
                    control.Value.ClearFilter();
                }
                // Emptied after the loop, since the dictionary cannot be changed while it is being
                // enumerated.
                appliedColumnFilterControls.Clear();
            }
        }

        private void btnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn)
            {
                // The button's Tag carries the FilterProperty of the filter to remove.
                string tag = btn.Tag as string;
                if (!string.IsNullOrEmpty(tag)) removeTargetFilter(tag);
            }
        }

        private void removeTargetFilter(string tag)
        {
            // Empty or unknown tags are ignored; a match is cleared and then forgotten.
            if (!string.IsNullOrEmpty(tag) && appliedColumnFilterControls.Any() && appliedColumnFilterControls.ContainsKey(tag))
            {
                appliedColumnFilterControls[tag].ClearFilter();
                appliedColumnFilterControls.Remove(tag);
            }
        }

        /// <summary>
        /// Ends an open edit on the clash view, committing by default or cancelling when
        /// saveChanges is false; it does nothing if the view is not a ListCollectionView or no item
        /// is being edited.
        /// </summary>
        private void exitEditMode(bool saveChanges = true)
        {
            if (DataModel == null || !IsLoaded) return;

            if (DataModel.ClashesView is ListCollectionView listCollectionView && listCollectionView.IsEditingItem)
            {
                if (saveChanges)
                    listCollectionView.CommitEdit();
                else listCollectionView.CancelEdit();
            }
        }

        /// <summary>
        /// Mirrors the grid's selection into each clash's IsSelected flag and refreshes the
        /// affected group checkboxes when grouping is on. It then notifies the view model once for
        /// the whole change.
        /// </summary>
        private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataModel == null || !IsLoaded) return;

            try
            {
                foreach (var clash in e.RemovedItems.OfType<ClashViewModel>())
                {
                    if (clash.IsSelected)
                        clash.IsSelected = false;

                    if (!clash.IsSelected && DataModel.IsGroupingToggled)
                        UpdateGroupCheckbox(clash);
                }

                foreach (var clash in e.AddedItems.OfType<ClashViewModel>())
                {
                    if (!clash.IsSelected)
                        clash.IsSelected = true;

                    if (clash.IsSelected && DataModel.IsGroupingToggled)
                        UpdateGroupCheckbox(clash);
                }

                DataModel.SelectionChanged();
            }
            catch (System.Exception ex)
            {
                // Exceptions are logged and not rethrown; the view model's SelectionChanged is
                // then skipped.
                Log.Instance.Error(ex);
            }
        }

        private void btnSelectAll_Click(object sender, RoutedEventArgs e)
        {
            // Select-all toggle: if every visible clash is selected they are all deselected,
            // otherwise they are all selected.
            if (DataModel == null || !IsLoaded) return;

            try
            {
                // Enumerates ClashesView, so only the items the view currently exposes are
                // changed.
                List<ClashViewModel> clashes = DataModel.ClashesView.OfType<ClashViewModel>().ToList();
                // Example: 3 of 5 selected gives false, so all five become selected; for an empty
                // view All is true and nothing gets selected.
                bool isAllSelected = clashes.All(p => p.IsSelected);

                foreach (var clash in clashes)
                {
                    clash.IsSelected = !isAllSelected;
                }

                // The grid selection is cleared and, when selecting, refilled with SelectAll,
                // which goes through dataGrid_SelectionChanged.
                tblClashes.SelectedItems.Clear();

                if (!isAllSelected)
                    tblClashes.SelectAll();
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void btnSelect_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (DataModel == null || !IsLoaded) return;
            try
            {
                // Marking the click handled stops the checkbox and grid from handling it
                // themselves, so the flag and the grid selection are changed by hand below.
                e.Handled = true;

                if (sender is CheckBox chkBox)
                {
                    if (chkBox.DataContext is ClashViewModel model)
                    {
                        model.IsSelected = !model.IsSelected;

                        // The row is found by walking up from the clicked element; if none is
                        // found, only the flag changes.
                        var row = (e.OriginalSource as DependencyObject)?.FindParent<DataGridRow>();
                        if (row != null)
                        {
                            var dataGrid = row.FindParent<DataGrid>();
                            if (dataGrid != null)
                            {
                                if (model.IsSelected)
                                {
                                    dataGrid.SelectedItems.Add(row.Item);
                                }
                                else
                                {
                                    dataGrid.SelectedItems.Remove(row.Item);
                                }
                            }
                        }

                        if (DataModel.IsGroupingToggled)
                            UpdateGroupCheckbox(model);

                        DataModel.SelectionChanged();
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void groupCheckbox_Initialized(object sender, System.EventArgs e)
        {
            // Runs only while grouping is on; checkboxes created at other times are not
            // registered.
            if (DataModel == null || !IsLoaded || !DataModel.IsGroupingToggled) return;

            if (sender is CheckBox chkBox)
            {
                string groupName = (chkBox.DataContext as CollectionViewGroup)?.Name as string;
                if (string.IsNullOrEmpty(groupName)) return;

                // The indexer replaces any checkbox stored earlier under the same group name.
                this.groupCheckboxes[groupName] = chkBox;

                var group = DataModel.ClashesView.Groups?.OfType<CollectionViewGroup>().FirstOrDefault(g => string.Equals(groupName, g.Name as string));
                if (group == null) return;

                int count = group.Items.Count(s => (s as ClashViewModel)?.IsSelected == true);

                // Three states: none selected gives unchecked, all selected gives checked, and
                // some gives null (indeterminate); for example, 2 of 5 selected gives null.
                if (count == 0)
                    chkBox.IsChecked = false;
                else if (count == group.ItemCount)
                    chkBox.IsChecked = true;
                else
                    chkBox.IsChecked = null;
            }
        }

        /// <summary>
        /// Adds or removes all of the group's rows in the grid selection; the row flags and
        /// checkbox states then follow through dataGrid_SelectionChanged.
        /// </summary>
        private void groupCheckbox_Clicked(object sender, System.Windows.RoutedEventArgs e)
        {
            if (DataModel == null || !IsLoaded || !DataModel.IsGroupingToggled) return;

            if (sender is CheckBox chkBox)
            {
                string groupName = (chkBox.DataContext as CollectionViewGroup)?.Name as string;
                if (string.IsNullOrEmpty(groupName)) return;

                var group = DataModel.ClashesView.Groups?.OfType<CollectionViewGroup>().FirstOrDefault(g => string.Equals(groupName, g.Name as string));
                if (group == null) return;

                // A null (indeterminate) state counts as unchecked, so every row in the group is
                // deselected.
                bool isChecked = chkBox.IsChecked.GetValueOrDefault();
                foreach (object clash in group.Items)
                {
                    if (isChecked)
                        tblClashes.SelectedItems.Add(clash);
                    else
                        tblClashes.SelectedItems.Remove(clash);
                }
            }
        }

        /// <summary>
        /// Finds the first group holding a clash with the same ItemDetails.Name and recomputes its
        /// checkbox with the same three-state rule as groupCheckbox_Initialized. It does nothing if
        /// that group's checkbox was never registered.
        /// </summary>
        private void UpdateGroupCheckbox(ClashViewModel clash)
        {
            var group = DataModel.ClashesView.Groups.OfType<CollectionViewGroup>().FirstOrDefault(g => g.Items.OfType<ClashViewModel>().Any(s => s.ItemDetails.Name == clash.ItemDetails.Name));
            if (group != null)
            {
                string groupName = group.Name as string;
                if (groupName != null && groupCheckboxes.TryGetValue(groupName, out CheckBox chkBox))
                {
                    int count = group.Items.Count(s => (s as ClashViewModel)?.IsSelected == true);

                    if (count == 0)
                        chkBox.IsChecked = false;
                    else if (count == group.ItemCount)
                        chkBox.IsChecked = true;
                    else
                        chkBox.IsChecked = null;
                }
            }
        }

        /// <summary>
        /// Passes the checkbox value, with null as false, to UpdateSelectedRows for the selected
        /// grid rows' "Reviewed" property, then has the view model update its filters.
        /// </summary>
        private void CheckBox_StateChanged(object sender, RoutedEventArgs e)
        {
            var chkBox = sender as CheckBox;
            if (chkBox is null) return;

            MultiEdit_DataGridExtensions.UpdateSelectedRows(this.tblClashes, "Reviewed", chkBox.IsChecked.GetValueOrDefault());

            DataModel.UpdateFilters(true);
        }
        #endregion
    }
}
