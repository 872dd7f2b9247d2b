/*
 * Code-behind for a WPF dialog that reports hanger clashes in a Revit model and hands almost every
 * action to a HangerClashesDataModel, which is also the XAML data context. Toolbar buttons run
 * clash detection, export to CSV, isolate clashes in the model view or reset the camera. Column
 * filter buttons are remembered by filter property so they can be cleared one at a time or all
 * together. Grid selection is copied onto each HangerClash's IsSelected flag before the model is
 * told about it. Pending cell edits are committed or cancelled before filter, header or Esc
 * interactions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.Hangers.DataModel;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia;
using BradeLia.Logging;
using CydeVio;
using CydeVio.UserControls;
using BradeLia.UI.Extensions;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Interop;
using Document = Autodesk.Revit.DB.Document;

namespace ObroLix.Hangers.UI
{
    public partial class RunHangerClashesDlg : BIMProWindow
    {
        /// <summary>
        /// Keyed by FilterButton.FilterProperty and holding the first button seen for that
        /// property; both the single-filter and clear-all paths rely on it.
        /// </summary>
        readonly IDictionary<string, FilterButton> _appliedColumnFilterControls;
        public HangerClashesDataModel DataModel { get; set; }        

        /// <summary>
        /// DataModel and DataContext are set and the resource dictionary merged before
        /// InitializeComponent, so bindings and resources exist when the XAML content is created.
        /// </summary>
        internal RunHangerClashesDlg(HangerClashesDataModel dataModel)
        {
            this.MergeBradeLiaResourceDictionary();
            DataModel = dataModel;
            DataContext = DataModel;
            _appliedColumnFilterControls = new Dictionary<string, FilterButton>();
            InitializeComponent();
        }

        private void btnRunClashDectection_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty HangerClashes list counts as 0 and runs detection with no prompt;
            // for example, with 5 clashes the user is asked first, and detection runs only on Yes.
            if ((DataModel?.HangerClashes?.Count ?? 0) <= 0)
            {
                DataModel.RunClashDetection();
            }
            else
            {
                // re-run clash detection ?
                if (MessageBox.Show("Running clash dection will reset any reviewed items. Would you like to continue?", 
                    "Re-Run Clash Detection?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    DataModel.RunClashDetection();
                }
            }
        }

        private void btnExportToCsv_Click(object sender, RoutedEventArgs e)
        {
            DataModel.ExportClashesToCsv();
        }

        /// <summary>
        /// Hides this dialog, shows a borderless topmost hint window, and runs the section box
        /// calls while the hint is up; afterwards the hint closes and the dialog returns as a modal
        /// window.
        /// </summary>
        private void btnIsolateClashes_Click(object sender, RoutedEventArgs e)
        {
            // show the selected clashes in the model view
            DataModel.ShowClashesInModel();

            // hide the hanger clash ui
            Hide();

            // show a message to the user that the view is in model mode
            Window infoMessageBox = new Window()
            {
                WindowStyle = WindowStyle.None,
                Width = 500,
                Height = 80,
                Content = new TextBlock()
                {
                    Text = "Press escape (Esc) or click \"Finish\" or \"Cancel\"\nto return to Hanger Clash report.",
                    FontWeight = FontWeights.Bold,
                    FontSize = 18,
                    TextAlignment = TextAlignment.Center,
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Center,
                },
                Owner = (Window)this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                HorizontalContentAlignment = HorizontalAlignment.Center,
                VerticalContentAlignment = VerticalAlignment.Center,
                Topmost = true
            };
            // WindowStyle.None leaves no title bar, so this handler is the only way to drag the
            // hint window.
            infoMessageBox.MouseDown += infoBox_MouseDown;
            // Show rather than ShowDialog, so execution goes on to the section box calls while the
            // hint stays visible.
            infoMessageBox.Show();
            DataModel.SetSectionBox(DataModel.SelectedElementIds);
            DataModel.ResetSectionBox();

            // The hint lasts only as long as SetSectionBox and ResetSectionBox take to return.
            infoMessageBox.Close();
            ShowDialog();
        }

        private void btnResetView_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A camera reset failure is logged rather than thrown, so the dialog stays usable.
                DataModel.ResetCameraView();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to reset active camera view.");
            }
        }

        // Event sent from each column filter dropdown element
        private void columnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
        {
            // A sender that is not a FilterButton, or one without a filter property or column
            // name, is ignored and no filter is applied.
            FilterButton fElem = sender as FilterButton;
            if (fElem == null)
            {
                return; // skip
            }

            string filterProp = fElem.FilterProperty;
            if (string.IsNullOrEmpty(filterProp))
            {
                return; // skip
            }

            string columnName = fElem.ColumnName;
            if (string.IsNullOrEmpty(columnName))
            {
                return; // skip
            }

            // A property is registered only the first time; later events for the same property
            // still reapply the filter but keep the first stored button.
            if (!_appliedColumnFilterControls.ContainsKey(filterProp))
            {
                _appliedColumnFilterControls.Add(filterProp, fElem);
            }

            // Only FilterListItem entries from the selection are passed on; items of other types
            // are dropped.
            DataModel.ApplyFilter(filterProp, columnName, e.SelectedItems.OfType<FilterListItem>());
        }


        private void btnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            if (btn != null)
            {
                // The button's Tag must hold the same filter property string used as the
                // dictionary key.
                string propToRemove = btn.Tag as string;
                if (!string.IsNullOrEmpty(propToRemove))
                {
                    removeTargetFilter(propToRemove);
                }
            }
        }

        /// <summary>
        /// Clears the stored button's filter and then forgets it; an empty or unknown tag does
        /// nothing.
        /// </summary>
        private void removeTargetFilter(string tag)
        {
            if (!string.IsNullOrEmpty(tag) &&
                _appliedColumnFilterControls.Any() &&
                _appliedColumnFilterControls.ContainsKey(tag))
            {
                _appliedColumnFilterControls[tag].ClearFilter();
                _appliedColumnFilterControls.Remove(tag);
            }
        }

        private void btnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
        {
            if (_appliedColumnFilterControls.Any())
            {
                // Commits any in-progress cell edit first, so it is saved before the filters
                // change.
                exitEditMode();
                foreach (KeyValuePair<string, FilterButton> kvp in _appliedColumnFilterControls)
                {
                    kvp.Value.ClearFilter();
                }
                // The dictionary is cleared after the loop, because removing entries while
                // enumerating it would throw.
                _appliedColumnFilterControls.Clear();
            }
        }

        // Leaving edit mode when clicking into the search box for
        // the filters.  This fixes the issue when the user clicks into
        // a filter search box and edits are lost when they finish
        // typing.
        private void searchTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            exitEditMode();
        }

        /// <summary>
        /// Acts only when the view is a ListCollectionView that is editing an item; the default
        /// commits the edit, and passing false cancels it.
        /// </summary>
        private void exitEditMode(bool saveChanges = true)
        {
            ListCollectionView collView = DataModel.HangerClashesView as ListCollectionView;
            if (collView == null)
            {
                return; // skip
            }

            if (collView.IsEditingItem)
            {
                if (saveChanges)
                {
                    tblHangerClashes.CommitEdit();
                }
                else
                {
                    tblHangerClashes.CancelEdit();
                }
            }
        }

        private void tblHangerClashes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Copies the grid's selection delta onto each clash's IsSelected flag, writing
                // only when the value differs; items that are not HangerClash are skipped.
                foreach (var removedSheet in e.RemovedItems.OfType<HangerClash>())
                {
                    if (removedSheet.IsSelected)
                    {
                        removedSheet.IsSelected = false;
                    }
                }

                foreach (var addedSheet in e.AddedItems.OfType<HangerClash>())
                {
                    if (!addedSheet.IsSelected)
                    {
                        addedSheet.IsSelected = true;
                    }
                }

                // Called after the flags are updated, so the model sees the current selection.
                DataModel.SelectionChanged();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to select clashes in table.");
            }
        }

        private void tblHangerClashes_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Selection is pushed to the Revit model on mouse up; failures are logged, not
                // thrown.
                DataModel.SelectClashesInModel();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to select clashes in Revit model.");
            }
        }

        private void tblHangerClashes_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            // Non-DataGrid senders return early before the helper is called.
            if (!(sender is DataGrid))
            {
                return;
            }
            DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dataGrid, e);
        }

        private void tblHangerClashes_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            DataGrid dataGrid = sender as DataGrid;
            if (!(sender is DataGrid))
            {
                return;
            }

            DataGridExtensions.UpdateSelectedRows_CellEditEnding(dataGrid, e);
        }

        private void tblHangerClashesDataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            // if esc key is clicked
            if (e.Key == Key.Escape)
            {
                // Esc cancels the edit instead of committing it; every key, Esc included, is then
                // passed to the row-selection helper.
                exitEditMode(false);
            }

            DependencyObject dataGrid = sender as DependencyObject;
            if (!(sender is DependencyObject))
            {
                return;
            }
            DataGridExtensions.UpdateSelectedRows_KeyDown(dataGrid, e);
        }

        private void tblHangerClashesColumnHeader_Click(object sender, RoutedEventArgs e)
        {
            // Commits any pending edit before the header click takes effect.
            exitEditMode();
        }

        // a reviewed check box was clicked
        private void chkBoxReviewed_Clicked(object sender, RoutedEventArgs e)
        {
            // The checkbox binding updates on PropertyChanged and ToggleButton flips IsChecked
            // before raising Click. Reviewed is therefore already set when the filters are
            // re-evaluated.
            DataModel.UpdateFilters();
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void runHangerClashesDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // On close, any previously selected ids are passed to Color with two empty lists;
                // a failure is logged so closing still goes ahead.
                if (DataModel.PreviousSelectedIds.Any())
                {
                    DataModel.Color(DataModel.PreviousSelectedIds, new List<int>(), new List<int>());
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to color clash elements.");
            }
        }

        private void infoBox_MouseDown(object sender, MouseButtonEventArgs e)
        {
            Window infoMessageBox = sender as Window;
            if (infoMessageBox != null)
            {
                // DragMove needs the left button pressed, so other buttons are ignored.
                if (e.ChangedButton == MouseButton.Left)
                {
                    infoMessageBox.DragMove();
                }
            }
        }
    }
}
