/*
 * Lists spools in the tblManageSheets grid and forwards button, menu, combo box and grid events to
 * the SpoolManagerDataModel taken from DataContext; most handlers catch exceptions and log them
 * through Log.Instance. Grid selection is kept in step with each AssemblyDataModel.Selected flag
 * and with the tri-state group header checkboxes held in _groupCheckboxes. The flags _formLoading,
 * _selectionChanged, _packageChange and _ignoreSelectionChanged stop handlers from running while
 * the control loads, while selection is being mirrored, or while an async combo box action is
 * pending. After a committed edit or a package or settings change, the grid selection is captured,
 * the data model's filters are refreshed, and the captured items are added back to the selection.
 * Horizontal drag-to-scroll and wheel scrolling are driven by a small set of drag fields shared by
 * the ScrollViewer mouse handlers.
 */
using Autodesk.Revit.UI;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using CydeVio;
using CydeVio.UserControls;
using CydeVio.UserControls.ViewModels;
using Spooling;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using ObroLix.Spools.Views;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using RibbonButton = CydeVio.UserControls.RibbonButton;

namespace ObroLix.Spools.UI
{
	public partial class RunManageSpoolsDlg : UserControl
	{
		/// <summary>
		/// Null when DataContext is unset or holds another type; only a few handlers guard this
		/// with ?. and the rest end in their catch blocks if it is null.
		/// </summary>
		public SpoolManagerDataModel DataModel => DataContext as SpoolManagerDataModel;

		/// <summary>
		/// Keyed by FilterButton.FilterProperty; only the first button seen for a property is
		/// stored, and the clear-all and remove-one handlers call ClearFilter through these
		/// entries.
		/// </summary>
		private readonly IDictionary<string, FilterButton> _appliedColumnFilterControls;
		/// <summary>
		/// Keyed by CollectionViewGroup.Name; filled when a group header checkbox loads and emptied
		/// when it unloads, so only realised headers get their tri-state refreshed.
		/// </summary>
		private readonly Dictionary<string, CheckBox> _groupCheckboxes;
		/// <summary>
		/// True only while tblManageSheets_SelectionChanged copies grid selection into Selected
		/// flags; the package handlers return early while it is set.
		/// </summary>
		private bool _selectionChanged;
		/// <summary>
		/// Set while package_SelectionChanged writes a package to the selected spools, so the
		/// package handlers do not start a second assignment in the middle of it.
		/// </summary>
		private bool _packageChange;
		/// <summary>
		/// Raised by UpdateComboBox around a special action and while it sets SelectedItem itself,
		/// so ComboBox_SelectionChanged ignores those changes.
		/// </summary>
		private bool _ignoreSelectionChanged;
		/// <summary>
		/// Once the host window starts closing this stays true, and the grid's SelectionChanged
		/// handler then returns at once.
		/// </summary>
		private bool _isDialogClosing;
		/// <summary>
		/// True after a left press on the scroll viewer that may turn into drag-to-scroll.
		/// </summary>
		private bool _isDragging = false;
		/// <summary>
		/// True when the press landed on a Thumb; mouse moves then do not scroll.
		/// </summary>
		private bool _isDraggingThumb = false;
		/// <summary>
		/// Becomes true only after the pointer moves more than 3 px while dragging; the release is
		/// then marked handled.
		/// </summary>
		private bool _hasDragged = false;
		/// <summary>
		/// Pointer position and horizontal offset taken at the press; each move scrolls to
		/// _startOffset minus the X distance from _startPoint.
		/// </summary>
		private Point _startPoint;
		private double _startOffset;

		public RunManageSpoolsDlg()
		{
			// Merged before InitializeComponent so resources from that dictionary can be resolved
			// when the XAML is parsed.
			this.MergeBradeLiaResourceDictionary();
			_appliedColumnFilterControls = new Dictionary<string, FilterButton>();
			_groupCheckboxes = new Dictionary<string, CheckBox>();
			this.InitializeComponent();
			// Subscription to OnDataLoaded is left to these handlers so it follows the control's
			// load state and any replacement of DataContext.
			this.Loaded += RunManageSpoolsDlg_Loaded;
			this.Unloaded += RunManageSpoolsDlg_Unloaded;
			this.DataContextChanged += RunManageSpoolsDlg_DataContextChanged;
		}
		/// <summary>
		/// True until the first Loaded event; the package handlers return while it is set, so
		/// selection events raised as bindings fill the grid do not assign packages.
		/// </summary>
		private bool _formLoading = true;

		private void RunManageSpoolsDlg_Loaded(object sender, RoutedEventArgs e)
		{
			try
			{
				_formLoading = false;
				Subscribe(DataModel);
				// In the pane, the window that closes is the one that hosts it.
				var window = Window.GetWindow(this);
				if (window != null)
				{
					// Removing before adding keeps one Closing subscription even when Loaded fires
					// more than once for the same window.
					window.Closing -= window_Closing;
					window.Closing += window_Closing;
				}
			}
            catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Detaches from the current model so OnDataLoaded no longer reaches an unloaded control;
		/// Loaded subscribes again if the control returns.
		/// </summary>
		private void RunManageSpoolsDlg_Unloaded(object sender, RoutedEventArgs e)
		{
			Unsubscribe(DataModel);
		}

		private void RunManageSpoolsDlg_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// The old model is always detached; the new one is attached here only when already
			// loaded, otherwise Loaded attaches it.
			Unsubscribe(e.OldValue as SpoolManagerDataModel);
			if (IsLoaded) Subscribe(e.NewValue as SpoolManagerDataModel);
		}

		private void Subscribe(SpoolManagerDataModel viewModel)
		{
			if (viewModel == null)
				return;
			// Removing first means Subscribe can be called by both Loaded and DataContextChanged
			// for the same model without adding the handler twice.
			viewModel.OnDataLoaded -= (EventHandler<EventArgs>)dataModel_OnDataLoaded;
			viewModel.OnDataLoaded += (EventHandler<EventArgs>)dataModel_OnDataLoaded;
		}

		private void Unsubscribe(SpoolManagerDataModel viewModel)
		{
			if (viewModel == null)
				return;
			viewModel.OnDataLoaded -= (EventHandler<EventArgs>)dataModel_OnDataLoaded;
		}

		/// <summary>
		/// Registers the header checkbox under its group name when grouping is on, replacing any
		/// earlier entry for that name, and sets its tri-state straight away.
		/// </summary>
		private void groupCheckbox_Loaded(object sender, RoutedEventArgs e)
		{
            if (DataModel.IsGroupingToggled
                && sender is CheckBox checkbox
                && checkbox.DataContext is CollectionViewGroup
                       {
                           Name: string groupName
                       } group)
			{
				_groupCheckboxes[groupName] = checkbox;
				updateGroupCheckbox(group);
			}
		}

		/// <summary>
		/// Drops the group's entry when its header leaves the tree, so updateGroupCheckbox stops
		/// writing to it.
		/// </summary>
		private void groupCheckbox_Unloaded(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox checkbox
				 && checkbox.DataContext is CollectionViewGroup {Name: string groupName})
				_groupCheckboxes.Remove(groupName);
		}

		/// <summary>
		/// Moves keyboard focus to the grid whatever the sender is.
		/// </summary>
		private void FocusOnButton(object sender, RoutedEventArgs e)
		{
			tblManageSheets.Focus();
		}

		private void btnManageSheetsCancel_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Acts as a toggle after committing any open edit: with 10 rows and 10 selected the
		/// selection is cleared and the method returns before logging; with 7 of 10 selected
		/// SelectAll runs and "Select All" is logged.
		/// </summary>
		private void btnSelectAll_Click(object sender, RoutedEventArgs e)
		{
			exitEditMode(true);
			try
			{
				if (tblManageSheets.SelectedItems.Count == tblManageSheets.Items.Count)
				{
					tblManageSheets.SelectedItems.Clear();
					return;
				}
				else
				{
					tblManageSheets.SelectAll();
				}
				Log.Instance.Info("Select All");
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void myComboBox_MouseLeftButtonUp(object sender, RoutedEventArgs e)
		{
            try
            {
				((ComboBox)sender).IsDropDownOpen = false;
				// Removing the filter set by SearchBox_TextChanged makes the full package list
				// show again.
				DataModel.CurrentPackagesView.Filter = null;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnSpoolSetup_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// The ?. makes this a no-op when no data model is set.
				DataModel?.RunSpoolSetup();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Chooses the selected spool whose number from GetPrefixSuffix is lowest and passes its
		/// full name to BulkRename. For names numbered 12, 5 and 9 the name with 5 is passed; on a
		/// tie the earlier spool wins because the comparison is strict. With no selection nothing
		/// is renamed.
		/// </summary>
		private void btnBulkRename_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				var assemblies = DataModel.SelectedSpools.ToList();
				var newName = string.Empty;
                if (assemblies.Count > 0)
                {
	                // Only the numeric out value is used; the other out value is discarded.
	                SpoolHelpers.GetPrefixSuffix(assemblies[0].SpoolName, out _, out int currentNumber);

	                newName = assemblies[0].SpoolName;

                    for (int i = 1; i < assemblies.Count; i++)
                    {
                    	SpoolHelpers.GetPrefixSuffix(assemblies[i].SpoolName, out _, out int number);
                        if (number < currentNumber)
                        {
                            currentNumber = number;
                            newName = assemblies[i].SpoolName;
                        }
                    }

					DataModel.BulkRename(newName);
                }
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}
		
		private void btnBulkRenameSelectionOrder_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// An empty selection returns here, before assemblies[0] is read.
				if (DataModel.SelectedSpools.Count() == 0)
				{
					return;
				}

				var assemblies = DataModel.SelectedSpools.ToList();
				string newName = string.Empty;

				// Find the spool with the lowest number to set as the starting point for renaming
				SpoolHelpers.GetPrefixSuffix(assemblies[0].SpoolName, out _, out int currentNumber);
				newName = assemblies[0].SpoolName;

				// Ties keep the spool that comes earlier in SelectedSpools, since only a strictly
				// lower number replaces the choice.
				for (int i = 1; i < assemblies.Count; i++)
				{
					SpoolHelpers.GetPrefixSuffix(assemblies[i].SpoolName, out _, out int number);
					if (number < currentNumber)
					{
						currentNumber = number;
						newName = assemblies[i].SpoolName;
					}
				}

				// Pass the chosen name to the method responsible for re-numbering the selected spools
				DataModel.RenameSelectedAssembliesBySelectionOrder(newName);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}


		private void btnManageSheetsOpen_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DataModel.OpenSelectedSheets();
				// Setting SelectedIndex to -1 clears the grid selection, which raises
				// SelectionChanged and clears the Selected flag of each removed spool.
				tblManageSheets.SelectedIndex = -1;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Opens the sheet of the clicked row's spool. If that spool was already selected, the
		/// whole selection is opened; otherwise every spool is deselected first so only the clicked
		/// one is opened.
		/// </summary>
		private void btnHasSheet_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				// With any Shift, Ctrl or Alt key held the click is left unhandled, so the grid's
				// normal multi-row selection handles it.
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl)
					   || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightShift)
					   || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt))
					return;
				if (!(sender is TextBlock textBlock))
					return;
				if (!(textBlock.DataContext is AssemblyDataModel spool))
					return;

				selectParentRow(textBlock);

				// Clearing every Selected flag before setting this one makes the following call
				// act on the clicked spool alone.
				if (!spool.Selected)
				{
					foreach (AssemblyDataModel assembly in DataModel.Spools)
						assembly.Selected = false;
					spool.Selected = true;
				}

				DataModel.OpenSelectedSheets();
				// Marked handled so the grid does not also process the click as a cell press.
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Same modifier, row and selection rules as btnHasSheet_Click, then opens the PDFs of the
		/// selected spools.
		/// </summary>
		private void btnHasPdf_Click(object sender, MouseEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl)
					   || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightShift)
					   || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt))
					return;
				if (!(sender is TextBlock textBlock))
					return;
				if (!(textBlock.DataContext is AssemblyDataModel spool))
					return;

				selectParentRow(textBlock);

				if (!spool.Selected)
				{
					foreach (AssemblyDataModel assembly in DataModel.Spools)
						assembly.Selected = false;
					spool.Selected = true;
				}

				DataModel.OpenSelectedPdfs();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}


		/// <summary>
		/// Same modifier, row and selection rules as btnHasSheet_Click, then adds a PDF for the
		/// selected spools.
		/// </summary>
		private void btnAddPdf_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl)
					   || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightShift)
					   || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt))
					return;
				if (!(sender is TextBlock textBlock))
					return;
				if (!(textBlock.DataContext is AssemblyDataModel spool))
					return;

				selectParentRow(textBlock);

				if (!spool.Selected)
				{
					foreach (AssemblyDataModel assembly in DataModel.Spools)
						assembly.Selected = false;
					spool.Selected = true;
				}

				DataModel.AddPdfForSelectedSpools();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Same modifier, row and selection rules as btnHasSheet_Click, then calls
		/// AddMAJForSelectedSpools for the selected spools.
		/// </summary>
		private void btnAddMAJ_Click(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl)
				   || Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightShift)
				   || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt))
					return;
				if (!(sender is TextBlock textBlock))
					return;
				if (!(textBlock.DataContext is AssemblyDataModel spool))
					return;

				selectParentRow(textBlock);

				if (!spool.Selected)
				{
					foreach (AssemblyDataModel assembly in DataModel.Spools)
						assembly.Selected = false;
					spool.Selected = true;
				}

				DataModel.AddMAJForSelectedSpools();
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Answering No or closing the dialog leaves the data as it is.
		/// </summary>
		private void btnRefreshData_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isConfirmationMessageBoxConfirmed(sender))
				{
					return;
				}
				DataModel.RefreshData();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Passes true and every selected spool, whether or not it already has a sheet.
		/// </summary>
		private void btnManageSheets_Rebuild_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isConfirmationMessageBoxConfirmed(sender))
				{
					return;
				}

				DataModel.UpdateSheets(true, DataModel.SelectedSpools);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Passes false and only selected spools that already have a sheet: with 5 selected and 3
		/// having sheets, three are passed, though the prompt counts all 5.
		/// </summary>
		private void btnManageSheets_Update_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				if (!isConfirmationMessageBoxConfirmed(sender))
				{
					return;
				}

				List<AssemblyDataModel> selectedExisting = DataModel.SelectedSpools.Where(x => x.HasSheet).ToList();	
				DataModel.UpdateSheets(false, selectedExisting);
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnSelectInModel_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DataModel.SelectInModel();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// The edit button sits inside a combo box item, so the item is selected first to make
		/// comboBox.SelectedItem the clicked entry; ModifySettings then receives its FullPath, or
		/// null when the entry is not a SettingsPath_View. Being async void, the method must catch
		/// here, since an exception would not reach any caller.
		/// </summary>
		private async void editSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Windows.Controls.ComboBoxItem comboBoxItem = (sender as System.Windows.Controls.Button).FindParent<System.Windows.Controls.ComboBoxItem>();
				System.Windows.Controls.ComboBox comboBox = comboBoxItem.TryFindAncestor<System.Windows.Controls.ComboBox>();
				comboBoxItem.IsSelected = true;

				var setting = comboBox.SelectedItem as SettingsPath_View;
				await DataModel.ModifySettings(setting?.FullPath);
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Runs only when the sender is a RibbonButton; other senders return before e.Handled is
		/// set.
		/// </summary>
		private void btnManageSheetsExport_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is RibbonButton))
				return;
			try
			{
				// IsExportActive stays false while the export runs and is set back to true in
				// finally, even when the export throws.
				DataModel.IsExportActive = false;
				DataModel.ExportSelectedSheets();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
			finally
			{
				e.Handled = true;
				DataModel.IsExportActive = true;
			}
		}

		private void btnManageMAJExport_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				// As with the sheet export, the re-enable is in finally, so an export that throws
				// (a cancelled package choice, for one) does not leave the button greyed out.
				DataModel.IsExportMAJActive = false;
				DataModel.ExportMAJs();
				// Here Handled is set only when the export returns normally, while the sheet
				// export sets it in finally.
				e.Handled = true;
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
			finally
			{
				DataModel.IsExportMAJActive = true;
			}
		}

		private void btnFetchData_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DataModel.FetchData();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		private void btnManageSheetsUpload_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				DataModel.UploadSelectedSheets();
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Each click flips the popup between open and closed.
		/// </summary>
		private void btnManageSheetsUploadSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				uploadSettingsPopup.IsOpen = !uploadSettingsPopup.IsOpen;
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		private void btnManageMAJSettings_Click(object sender, RoutedEventArgs e)
		{
			try
			{
				exportMAJSettingsPopup.IsOpen = !exportMAJSettingsPopup.IsOpen;
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Ignores buttons without a FilterProperty or a ColumnName, then forwards only the
		/// FilterListItem entries of the new selection to ApplyFilter.
		/// </summary>
		private void columnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
		{
            if (!(sender is FilterButton filterButton))
				return;

			string filterProperty = filterButton.FilterProperty;
			if (string.IsNullOrEmpty(filterProperty))
				return;

            string columnHeader = filterButton.ColumnName;
			if (string.IsNullOrEmpty(columnHeader))
				return;


			// Registering the button lets the clear handlers reach it later; a second button with
			// the same property is not stored, and the first stays registered.
			if (!_appliedColumnFilterControls.ContainsKey(filterButton.FilterProperty))
				_appliedColumnFilterControls.Add(filterButton.FilterProperty, filterButton);

            DataModel.ApplyFilter(filterProperty, columnHeader, e.SelectedItems.OfType<FilterListItem>());
		}

		/// <summary>
		/// Does nothing when no filter was ever registered; otherwise commits any open edit, clears
		/// each registered button's filter, forgets all of them and logs the reset.
		/// </summary>
		private void btnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
		{
			if (_appliedColumnFilterControls.Any())
			{
				exitEditMode(true);
				foreach (var filterButton in _appliedColumnFilterControls)
				{
					filterButton.Value.ClearFilter();
				}
				_appliedColumnFilterControls.Clear();
				Log.Instance.Info("The filters have been reset");
			}
		}

		/// <summary>
		/// The button's Tag carries the filter property name; an empty tag or a name with no
		/// registered button leaves every filter as it is.
		/// </summary>
		private void btnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
		{
			if (sender is Button btn)
			{
				var filterPropertyName = btn.Tag as string;
				if (!string.IsNullOrEmpty(filterPropertyName)
				&& _appliedColumnFilterControls.Any() && _appliedColumnFilterControls.ContainsKey(filterPropertyName))
				{
					_appliedColumnFilterControls[filterPropertyName].ClearFilter();
					_appliedColumnFilterControls.Remove(filterPropertyName);
				}
			}
		}

		private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
		{
			var _textBox = sender as TextBox;
			if (_textBox == null)
				return;

			// The delegate reads _textBox.Text each time an item is tested, and reassigning Filter
			// on each keystroke makes the view filter again. Matching is a case-insensitive
			// substring test on PackageName, so empty text matches every package.
			DataModel.CurrentPackagesView.Filter = delegate (object x)
			{
				return (x as CheckBoxPackageViewModel).PackageName.Contains(
					_textBox.Text, StringComparison.InvariantCultureIgnoreCase);
			};
		}

		/// <summary>
		/// Runs the assignment only for a Button sender, and not during load, selection mirroring
		/// or a package change already in progress; the open edit is committed afterwards.
		/// </summary>
		private void changedPackageAssignment(object sender, MouseButtonEventArgs e)
		{
			try
			{
				if(_formLoading) return;
				
				// These flags stop the assignment when the event was raised by selection mirroring
				// or by package_SelectionChanged.
				if (_selectionChanged || _packageChange) return;
				if (sender is Button)
				{
					assignPackage();
				}
				_packageChange = false;
				tblManageSheets.CommitEdit();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// The open cell edit is cancelled before CreatePackage, and the filters are refreshed
		/// afterwards.
		/// </summary>
		private void assignPackage()
		{
			tblManageSheets.CancelEdit();
			DataModel.CreatePackage();
			DataModel.UpdateFilters();

		}

		/// <summary>
		/// Escape cancels the open edit without saving; the key is then passed to
		/// UpdateSelectedRows_KeyDown for any cell, Escape included.
		/// </summary>
		private void dataGridCell_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				exitEditMode(false);
			}

			if (!(sender is DataGridCell cell)) return;
			DataGridExtensions.UpdateSelectedRows_KeyDown(cell, e);
		}

		/// <summary>
		/// Presses outside a cell are ignored, and so are presses on the columns in
		/// isSelfManageable, which handle their own clicks; other cell presses go to the shared
		/// multi-row selection helper.
		/// </summary>
		private void spools_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			try
			{

				DataGridCell dataGridCell = (e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
				if (dataGridCell == null)
					return;

                var column = dataGridCell?.Column;
				if (isSelfManageable(column))
					return;

				if (!(sender is DataGrid dataGrid)) return;
				DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dataGrid, e);
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// The four columns whose cells run their own click or edit handlers and must not go
		/// through the row selection helper.
		/// </summary>
		private bool isSelfManageable(DataGridColumn column)
			=> column == clHasPdf ||
			   column == clHasSheet ||
			   column == clPdfPath ||
			   column == clEditSpoolName;

		/// <summary>
		/// Shows a Revit task dialog with Yes and No; only Yes returns true.
		/// </summary>
		private bool isConfirmationMessageBoxConfirmed(object sender)
		{
			// A ribbon button whose TextTop is "Rebuild", with 4 spools selected, gives "Do you
			// want to Rebuild 4 Sheet(s)?"; any other sender shows the "<command>" placeholder.
			var commandName = sender is RibbonButton ribbon ? ribbon.TextTop : "<command>";

			var messageToShow =
				$"Do you want to {commandName} {DataModel.SelectedSpools.Count()} Sheet(s)?";

			var result = TaskDialog.Show("Spool Sheets Message",
				messageToShow, TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);

			return result == TaskDialogResult.Yes;
		}

		/// <summary>
		/// Selects the clicked item, closes the drop-down and commits the cell edit so the chosen
		/// value is written to the row.
		/// </summary>
		private void comboBoxColumn_ComboBoxItem_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			try
			{
				System.Windows.Controls.ComboBoxItem comboBoxItem = (sender as System.Windows.Controls.Button).FindParent<System.Windows.Controls.ComboBoxItem>();
				System.Windows.Controls.ComboBox comboBox = comboBoxItem.TryFindAncestor<System.Windows.Controls.ComboBox>();
				comboBoxItem.IsSelected = true;
				comboBox.IsDropDownOpen = false;
				tblManageSheets.CommitEdit();
			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Cancelled edits return at once; text edits in the spool name column apply to the current
		/// item only, and text edits in other columns apply to every selected row. A return inside
		/// try still runs finally, so on a commit the filters are refreshed even when the editor is
		/// not a TextBox or the column is the settings column.
		/// </summary>
		private void tblManageSheets_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{			
			try
			{				
				if (e.EditAction == DataGridEditAction.Cancel) return;
				AssemblyDataModel assemblyDataModel = tblManageSheets.SelectedItem as AssemblyDataModel;
				// Edits whose editor is not a TextBox, and all edits in the settings column, write
				// no parameters here.
				if (!(e.EditingElement is TextBox controlText) || e.Column == clCmbSettings) return;

				// The spool name is written only for SelectedItem, never for the rest of a
				// multi-row selection.
				if (e.Column == clEditSpoolName)
				{
					SetSpoolNameParameter(assemblyDataModel, e, controlText);
				}
				else
				{
					var selectedItems = tblManageSheets.SelectedItems.OfType<AssemblyDataModel>();

					if (sender is DataGrid dataGrid) { DataGridExtensions.UpdateSelectedRows_CellEditEnding(dataGrid, e); }
					
					SetParameters(selectedItems, e, controlText.Text);
				}

			}
			catch (Exception ex)
			{
				Log.Instance.Error(ex);
			}
			finally
			{
				// The selection is captured after the try block ran, so when SetSpoolNameParameter
				// has already cleared it, an empty list is restored and no row stays selected
				// after a name edit.
				if (e.EditAction == DataGridEditAction.Commit)
				{
					// Remember currently selected spools
					var selectedSpools = tblManageSheets.SelectedItems.OfType<AssemblyDataModel>().ToList();

					// Update the view sources, so that the new data is reflected
					DataModel.UpdateFilters();

					// Restore the selected spools. Despite the change in sorting/grouping, the 
					// selection remains the same
					tblManageSheets.SelectedItems.Clear();
					foreach (var item in selectedSpools)
						tblManageSheets.SelectedItems.Add(item);
				}
			}
		}

		/// <summary>
		/// SetSpoolName returns the name actually stored; when it differs from the typed text the
		/// editor text is replaced so the cell shows the stored value. With a null item newName is
		/// null and the editor text is cleared.
		/// </summary>
		private void SetSpoolNameParameter(
			AssemblyDataModel assemblyDataModel,
			DataGridCellEditEndingEventArgs e,
			TextBox controlText)
		{
			if (e.Column == clEditSpoolName)
			{
				var newName = assemblyDataModel?.SetSpoolName(controlText.Text);
				if (controlText.Text != newName)
					controlText.Text = newName;
			}
			// Runs for every call and clears the grid selection.
			tblManageSheets.SelectedIndex = -1;
		}

		/// <summary>
		/// Only the Area column has an effect: every selected row receives the same text, so
		/// editing Area to "B" with three rows selected sets "B" on all three.
		/// </summary>
		private void SetParameters(
			IEnumerable<AssemblyDataModel> assemblyDataModels,
			DataGridCellEditEndingEventArgs e,
			string controlText)
		{
			foreach (var assemblyDataModel in assemblyDataModels)
			{
				if (e.Column == clArea && assemblyDataModel != null)
				{
					assemblyDataModel.SetSpoolArea(controlText);
				}
			}
		}

		/// <summary>
		/// Assigns the first added package to every selected spool, then refreshes the filters and
		/// commits the edit.
		/// </summary>
		private void package_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (_formLoading) return;
				
				if (_selectionChanged || _packageChange) return;
				// Removals alone, such as clearing the combo box, add no item and assign nothing.
				var newItem = e.AddedItems.OfType<CheckBoxPackageViewModel>().FirstOrDefault();
				if (newItem != null)
				{
					// Raised before the assignment so nested selection or button events raised
					// during it return early.
					this._packageChange = true;
					var selectedSpools = this.DataModel.SelectedSpools.ToList();
					DataModel.SetPackageData(selectedSpools, newItem.PackageName, newItem.PackageId);
					DataModel.UpdateFilters();
					tblManageSheets.CommitEdit();
				}

				// This is reset on every path, including when no package item was added, and in
				// the catch when the assignment throws.
				_packageChange = false;
				
			}
			catch (Exception ex)
			{				
				_packageChange = false;
				Log.Instance.Error(ex);
			}
		}
		private void Scope_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				foreach (AssemblyDataModel gridItem in DataModel.SelectedSpools)
				{
					tblManageSheets.SelectedItems.Add(gridItem);
				}
				tblManageSheets.Focus();
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Reacts only to a user switching between two entries: the guard must be down, one item
		/// must be added and one removed, so a first assignment from nothing is ignored, and the
		/// drop-down must be open, so changes made in code while it is closed are ignored.
		/// </summary>
		private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
            {
                if(_ignoreSelectionChanged || e.AddedItems.Count < 1 || e.RemovedItems.Count < 1) return;

				var comboBox = sender as ComboBox;
				var newUserSelection = e.AddedItems.OfType<SettingsPath_View>().FirstOrDefault();
				if (!comboBox.IsDropDownOpen) return;

                await UpdateComboBox(comboBox, newUserSelection);
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Unlike ComboBox_SelectionChanged this path checks none of those conditions and always
		/// passes the current SelectedItem on.
		/// </summary>
		private async void changedTemplateSettingsAssignment(object sender, EventArgs e)
		{
			try
			{
				var comboBox = sender as ComboBox;
				// The explicit cast throws when SelectedItem is some other type, and that
				// exception is logged below.
				var newUserSelection = (SettingsPath_View) comboBox.SelectedItem;
				await UpdateComboBox(comboBox, newUserSelection);
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// A null selection or an ordinary one is written to the selected rows' SettingsPath
		/// directly. An action entry is looked up by Name in SpecialSelectionActionMap and awaited;
		/// only when it reports Proceed is the settings value it returns written and shown in the
		/// combo box. A Name missing from the map ends the method with nothing changed.
		/// </summary>
		private async Task UpdateComboBox(ComboBox comboBox, SettingsPath_View userSelection)
		{
            // Simple assign
            if (!(userSelection?.IsActionColumn ?? false))
            {
                // Remember currently selected spools
                var previouslySelectedSpools = tblManageSheets.SelectedItems.OfType<AssemblyDataModel>().ToList();

                // Add/update the filter property with the new (user-selected) value
                DataGridExtensions.UpdateSelectedRows(tblManageSheets, "SettingsPath", userSelection);

				// Update the view sources, so that the new data is reflected
				tblManageSheets.SelectedItems.Clear();
				// Clearing the selection before UpdateFilters and adding the remembered spools
				// back afterwards keeps the same rows selected after regrouping or re-sorting.
				DataModel.UpdateFilters();

                // Restore the selected spools. Despite the change in sorting/grouping, the selection remains the same
                previouslySelectedSpools.ForEach(s => { tblManageSheets.SelectedItems.Add(s); });
                
                // Focus the grid since users might want to press delete, or arrow keys, etc. for more rapid actions
                tblManageSheets.Focus();

				return;
			}

			// Action column - special approach
			if (!DataModel.SpecialSelectionActionMap.TryGetValue(userSelection?.Name,
                out Func<Task<(bool Proceed, SettingsPath_View packageSettings)>> action))
                return;
			
			// This guard stays raised across the await. It stops ComboBox_SelectionChanged from
			// starting this method again while the action runs or while SelectedItem is set below.
			// Every exit after this point has to lower it again, a throwing action's too.
			_ignoreSelectionChanged = true;
			(bool Proceed, SettingsPath_View packageSettings) actionResult;
			try
			{
				actionResult = await action();
			}
			catch
			{
				_ignoreSelectionChanged = false;
				throw;
			}
			var (proceed, packageSettings) = actionResult;
			
			if (!proceed)
			{
				// Make sure the combobox is not greyed out, etc.
				tblManageSheets.CancelEdit();

				_ignoreSelectionChanged = false;
				return;
			}

            // Remember currently selected spools
            var selectedSpools = tblManageSheets.SelectedItems.OfType<AssemblyDataModel>().ToList();
			
			// Add/update the filter property with the new (default) value
            DataGridExtensions.UpdateSelectedRows(tblManageSheets, "SettingsPath", packageSettings);

            // Update the view sources, so that the new data is reflected
            tblManageSheets.SelectedItems.Clear();
            // Set while the guard is still raised, so the SelectionChanged this causes is ignored.
            comboBox.SelectedItem = packageSettings;
            DataModel.UpdateFilters();

			// Restore the selected spools. Despite the change in sorting/grouping, the selection remains the same
			selectedSpools.ForEach(s => { tblManageSheets.SelectedItems.Add(s); });
            
            // Force the visibility of the Modify button
            DataModel.NotifyPropertyChanged("SettingsPaths");

			_ignoreSelectionChanged = false;
			
            // Focus the grid since users might want to press delete, or arrow keys, etc. for more rapid actions
            tblManageSheets.Focus();
		}


		/// <summary>
		/// Copies the header checkbox state to every spool of the group, with an indeterminate
		/// value counted as unchecked, and adds or removes each spool from the grid selection.
		/// tblManageSheets_SelectionChanged then finds Selected already matching and leaves the
		/// flags alone.
		/// </summary>
		private void groupCheckbox_Clicked(object sender, RoutedEventArgs e)
		{
			if (DataModel.IsGroupingToggled
				&& sender is CheckBox checkbox
				&& checkbox.DataContext is CollectionViewGroup group)
			{
				bool isChecked = checkbox.IsChecked ?? false;
				foreach (AssemblyDataModel spool in group.Items.OfType<AssemblyDataModel>())
				{
					spool.Selected = isChecked;
					if (isChecked)
						tblManageSheets.SelectedItems.Add(spool);
					else
						tblManageSheets.SelectedItems.Remove(spool);
				}

				updateGroupCheckbox(group);
			}
		}

		/// <summary>
		/// Writes the combo box's SelectedItem.ToString() as the print setting of each selected
		/// spool, then commits the edit; a null SelectedItem throws and is logged.
		/// </summary>
		private void changedPrintSettingsAssignment(object sender, EventArgs e)
		{
			try
			{
				var comboBox = sender as ComboBox;
				SpoolManagerDataModel dataModel = DataContext as SpoolManagerDataModel;
				if (dataModel != null)
				{
					var selectedSpools = dataModel.SelectedSpools.ToList();
					foreach (var selectedSpool in selectedSpools)
					{
						dataModel.UpdatePrintSetting(selectedSpool, comboBox.SelectedItem.ToString());
					}
					tblManageSheets.CommitEdit();
				}
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Mirrors the grid's removed and added items into their Selected flags and then notifies
		/// the data model once per event.
		/// </summary>
		private void tblManageSheets_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
            // Clearing ItemsSource during closing raises this event; returning here leaves the
            // Selected flags as they were.
            if (_isDialogClosing)
                return;

			try
			{
				// Kept true across both loops so package handlers triggered by these flag changes
				// return early.
				_selectionChanged = true;
				foreach (AssemblyDataModel spool in e.RemovedItems.OfType<AssemblyDataModel>())
				{
					// Flags that already match are skipped, so selection driven from a group
					// checkbox or a row checkbox does not reach updateGroupCheckbox a second time.
					if (spool.Selected)
					{
						spool.Selected = false;
                        if (DataModel.IsGroupingToggled)
                            updateGroupCheckbox(spool);
					}
				}
				foreach (AssemblyDataModel spool in e.AddedItems.OfType<AssemblyDataModel>())
				{
					if (!spool.Selected)
					{
						spool.Selected = true;
                        if (DataModel.IsGroupingToggled)
                            updateGroupCheckbox(spool);
					}
				}
				_selectionChanged = false;
				DataModel.SelectionChanged();
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		/// <summary>
		/// Ticks the row's checkboxSelected when the row becomes selected, unless the pointer is
		/// directly on that checkbox, whose own click is already changing it.
		/// </summary>
		private void tblManageSheetsRow_Selected(object sender, RoutedEventArgs e)
		{
			if (sender is DataGridRow row)
			{
				CheckBox cbSelected = row.FindChild<CheckBox>("checkboxSelected");
				// The condition is false only when the pointer is both directly over and over the
				// checkbox, which is the case where the checkbox itself was clicked.
				if (cbSelected != null && (!cbSelected.IsMouseDirectlyOver || !cbSelected.IsMouseOver))
				{
					if (!(cbSelected.IsChecked ?? false))
						cbSelected.IsChecked = true;
				}
			}
		}

		/// <summary>
		/// Unticks the row's checkbox when the row is deselected, with the same pointer exception
		/// as the Selected handler.
		/// </summary>
		private void tblManageSheetsRow_Unselected(object sender, RoutedEventArgs e)
		{
			if (sender is DataGridRow row)
			{
				CheckBox cbSelected = row.FindChild<CheckBox>("checkboxSelected");
				if (cbSelected != null && (!cbSelected.IsMouseDirectlyOver || !cbSelected.IsMouseOver))
				{
					// An indeterminate value counts as checked, so it is also set to false.
					if (cbSelected.IsChecked ?? true)
						cbSelected.IsChecked = false;
				}
			}
		}

		/// <summary>
		/// The checkbox's Tag holds its row. Unticking a selected row deselects it; ticking a row
		/// that is already selected only logs the spool name; ticking a row that is not selected
		/// takes neither branch.
		/// </summary>
		private void checkboxSelected_Clicked(object sender, RoutedEventArgs e)
		{
			if (sender is CheckBox cbSelected)
			{
				if (cbSelected.IsChecked == false && 
				    cbSelected.Tag is DataGridRow row && row.IsSelected)
				{
					row.IsSelected = false;
				}
				else if (cbSelected.IsChecked == true && 
				         cbSelected.Tag is DataGridRow row2 && row2.IsSelected)
                {
					if (row2.DataContext is AssemblyDataModel spoolDataModel)
					{
						Log.Instance.Info($"Spool Selected: {spoolDataModel.SpoolName}");
					}
                }
			}
		}

		/// <summary>
		/// Works only for groups whose header checkbox is registered: none selected gives
		/// unchecked, all selected gives checked, anything between gives indeterminate. A group of
		/// 4 with 2 selected shows indeterminate.
		/// </summary>
		private void updateGroupCheckbox(CollectionViewGroup group)
		{
			if (group.Name is string name && _groupCheckboxes.TryGetValue(name, out CheckBox checkbox))
			{
				var selectedCount = group.Items.OfType<AssemblyDataModel>()
					.Count(i => i.Selected == true);
				// ItemCount counts every item in the group, while selectedCount counts only
				// AssemblyDataModel items.
				if (selectedCount == 0)
					checkbox.IsChecked = false;
				else if (selectedCount == group.ItemCount)
					checkbox.IsChecked = true;
				else
					checkbox.IsChecked = null;
			}
		}

		/// <summary>
		/// Searches only the view's top-level Groups for the first one containing the spool; when
		/// none contains it nothing is updated.
		/// </summary>
		private void updateGroupCheckbox(AssemblyDataModel spool)
		{
			var group = DataModel.SpoolsView.Groups.OfType<CollectionViewGroup>()
				.FirstOrDefault(g => g.Items.Contains(spool));
			if (group != null)
				updateGroupCheckbox(group);
		}

		/// <summary>
		/// Sorts columns whose SortMemberPath names a public property of AssemblyDataModel through
		/// the data model, which returns the direction shown on the header; marking the event
		/// handled stops the grid's own sort. Other columns fall through to the default DataGrid
		/// sort.
		/// </summary>
		private void dataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			try
			{
				DataGridColumn column = e.Column;
				var sortPropertyName = e.Column?.SortMemberPath;
				// A path that does not match a property name, such as a dotted path, makes
				// GetProperty return null and leaves sorting to the grid.
				if (sortPropertyName != null && typeof(AssemblyDataModel).GetProperty(sortPropertyName) is PropertyInfo sortProperty)
				{
					var direction = DataModel.SortSpoolsView(column.SortDirection, sortProperty.Name);
					column.SortDirection = direction;
					e.Handled = true;
				}
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}

		private void window_Closing(object sender, CancelEventArgs e)
		{
            // Set before ItemsSource is cleared so the selection removals that clearing raises are
            // ignored.
            _isDialogClosing = true;
			try
			{
                // Detaching the grid from its items comes before the data model's closing handler,
                // which receives the same CancelEventArgs.
                this.tblManageSheets.ItemsSource = null;

				DataModel.OnDataLoaded -= dataModel_OnDataLoaded;
				DataModel.Window_Closing(this, e);
			}
			catch (Exception ex)
			{				
				Log.Instance.Error(ex);
			}
		}
		#region Headers Context menu
		/// <summary>
		/// Commits any open edit, then clears all sort descriptions so the view drops its current
		/// sorting.
		/// </summary>
		private void tblManageSheetsColumnHeader_Click(object sender, RoutedEventArgs e)
		{
			exitEditMode(true);
			DataModel.SpoolsView.SortDescriptions.Clear();
		}



		private void searchTextBox_GotFocus(object sender, RoutedEventArgs e)
		{
			exitEditMode();
		}

		/// <summary>
		/// Acts only when SpoolsView is a ListCollectionView with an item being edited; saving
		/// commits the grid edit and reapplies the filters, otherwise the edit is cancelled.
		/// </summary>
		private void exitEditMode(bool saveChanges = true)
		{
			// With no item in edit nothing happens, so callers may call this at any time.
			if (DataModel.SpoolsView is ListCollectionView viewSource && viewSource.IsEditingItem)
			{
				if (saveChanges)
				{
					tblManageSheets.CommitEdit();
					DataModel.ApplyFilters();
				}
				else
				{
					tblManageSheets.CancelEdit();
				}
			}
		}

		private void searchButton_Click(object sender, RoutedEventArgs e)
		{
			DataModel.SearchText = string.Empty;
		}

		/// <summary>
		/// Clears both the model's PdfPath and the stored parameter through SetPDFPathParameter for
		/// every selected spool.
		/// </summary>
		private void clearPDFContextMenu_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is MenuItem))
				return;
			IEnumerable<AssemblyDataModel> models = DataModel.SelectedSpools;
			// An empty selection returns here and nothing is cleared.
			if (models != null && !models.Any()) return;
			foreach (AssemblyDataModel dataModel in models)
			{
				dataModel.PdfPath = "";
				dataModel.SetPDFPathParameter("");
			}
		}

		/// <summary>
		/// Same as the PDF clear, applied to MAJPath and SetMAJPathParameter.
		/// </summary>
		private void clearMAJContextMenu_Click(object sender, RoutedEventArgs e)
		{
			if (!(sender is MenuItem))
				return;
			IEnumerable<AssemblyDataModel> models = DataModel.SelectedSpools;
			if (models != null && !models.Any()) return;
			foreach (AssemblyDataModel dataModel in models)
			{
				dataModel.MAJPath = "";
				dataModel.SetMAJPathParameter("");
			}
		}
		#endregion

		#region Data model events
		/// <summary>
		/// After the data model reloads, its selected spools are added back to the grid selection
		/// and the grid takes focus.
		/// </summary>
		private void dataModel_OnDataLoaded(object sender, EventArgs e)
		{
			if (DataModel.SelectedSpools.ToList().Count > 0) 
			{
				foreach (AssemblyDataModel gridItem in DataModel.SelectedSpools)
				{
					tblManageSheets.SelectedItems.Add(gridItem);
				}
			}
			tblManageSheets.Focus();
		}
		#endregion

        #region Custom Event Handlers
        /// <summary>
        /// Clicking an icon in a row that is not selected makes that row the only selected one;
        /// clicking in a row already selected keeps the existing multi-selection.
        /// </summary>
        private void selectParentRow(TextBlock textBlock)
        {
            DataGridRow parentRow = DataGridRow.GetRowContainingElement(textBlock);

			if (!parentRow.IsSelected)
            {
				tblManageSheets.SelectedItems.Clear();
				parentRow.IsSelected = true;
            }
		}

		/// <summary>
		/// Each radio button sets SpoolSource only when it becomes checked.
		/// </summary>
		private void radioButtonSelection_Checked(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			if (rb == null) return;
			if (rb.IsChecked == true)
				DataModel.SpoolSource = SpoolSource.Selection;
		}

		private void radioButtonActiveView_Checked(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			if (rb == null) return;
			if (rb.IsChecked == true)
				DataModel.SpoolSource = SpoolSource.ActiveView;
		}

		private void radioButtonModel_Checked(object sender, RoutedEventArgs e)
		{
			var rb = sender as RadioButton;
			if (rb == null) return;
			if (rb.IsChecked == true)
				DataModel.SpoolSource = SpoolSource.Model;
		}

		private void btnSelectSpools_Click(object sender, RoutedEventArgs e)
		{
			DataModel.SelectSpoolsInModel();
		}

		/// <summary>
		/// Shift with the wheel scrolls the grid sideways when it has horizontal overflow; without
		/// Shift, or without overflow, the event is left for normal vertical scrolling. The
		/// template parts DG_ScrollViewer and PART_HorizontalScrollBar must both be found or
		/// nothing happens.
		/// </summary>
		private void dataGrid_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			var dataGrid = sender as DataGrid;
			if (dataGrid == null) return;

			var scrollViewer = dataGrid.Template.FindName("DG_ScrollViewer", dataGrid) as ScrollViewer;
			if (scrollViewer == null) return;

			var horizontalScrollBar = scrollViewer.Template.FindName("PART_HorizontalScrollBar", scrollViewer) as ScrollBar;
			if (horizontalScrollBar == null) return;


			if (scrollViewer.ScrollableWidth > 0 && Keyboard.Modifiers == ModifierKeys.Shift)
			{
				// Each wheel event moves 10% of the viewport width: with an 800 px viewport,
				// offset 50 and the wheel rolled up, the target is max(0, 50 - 80) = 0.
				double scrollAmount = scrollViewer.ViewportWidth * 0.1;

				if (e.Delta > 0)
				{
					scrollViewer.ScrollToHorizontalOffset(Math.Max(0, scrollViewer.HorizontalOffset - scrollAmount));
				}
				else
				{
					scrollViewer.ScrollToHorizontalOffset(Math.Min(scrollViewer.ScrollableWidth, scrollViewer.HorizontalOffset + scrollAmount));
				}

				e.Handled = true;
			}
		}

		/// <summary>
		/// Decides whether a left press on the scroll viewer may start drag-to-scroll, records the
		/// start state and captures the mouse.
		/// </summary>
		private void ScrollViewer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			if (sender is ScrollViewer scrollViewer)
			{
				// A press on a Border whose templated parent is a Thumb marks a thumb drag and
				// never starts drag-to-scroll.
				var editThumb = (e.OriginalSource as Border)?.TemplatedParent as System.Windows.Controls.Primitives.Thumb;
        		if (editThumb != null)
        		{
					this._isDraggingThumb = true;
					return;
				}
        		// Text inside a Button also skips drag-to-scroll, so the button's click works
        		// normally.
        		var editText = e.OriginalSource as TextBlock;
        		if (editText != null)
				{
        			var button = editText.FindParent<System.Windows.Controls.Button>();
		        	if (button != null)
		        	{
						this._hasDragged = false;
						return;        		
	        		}
				}
				
				_isDragging = true;
				_hasDragged = false;
				_startPoint = e.GetPosition(scrollViewer);
				_startOffset = scrollViewer.HorizontalOffset;
				scrollViewer.CaptureMouse();
				// Left unhandled so the press still reaches the content under the pointer.
				e.Handled = false;
			}
		}

		/// <summary>
		/// While the left button is held and a drag started, the content follows the pointer once
		/// it has moved more than 3 px.
		/// </summary>
		private void ScrollViewer_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			if (sender is ScrollViewer scrollViewer 
				&& e.LeftButton == MouseButtonState.Pressed)
			{
				if (_isDraggingThumb)
				{
					return;
				}
				if (_isDragging)
				{
					var currentPoint = e.GetPosition(scrollViewer);
					var deltaX = currentPoint.X - _startPoint.X;
					
					// Start X 100 with start offset 200 and pointer at 140 gives deltaX 40 and
					// offset 160; a pointer at 102 does not scroll at all.
					if (Math.Abs(deltaX) > 3)
					{
						_hasDragged = true;
						scrollViewer.Cursor = Cursors.Hand;
						scrollViewer.ScrollToHorizontalOffset(_startOffset - deltaX);
					}
				}
			}
		}

		/// <summary>
		/// Resets all drag state, releases mouse capture and restores the arrow cursor on every
		/// left release.
		/// </summary>
		private void ScrollViewer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			if (sender is ScrollViewer scrollViewer)
			{
				// After a real drag the release is marked handled so it does not act as a click on
				// the content.
				if (_isDragging && _hasDragged)
				{
					e.Handled = true;
				}

				_isDragging = false;
				_isDraggingThumb = false;
				_hasDragged = false;
				scrollViewer.ReleaseMouseCapture();
				scrollViewer.Cursor = Cursors.Arrow;
			}
		}

		/// <summary>
		/// Every wheel event on this scroll viewer scrolls horizontally and is marked handled, so
		/// it never scrolls vertically.
		/// </summary>
		private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
		{
			if (sender is ScrollViewer scrollViewer)
			{
				// Half the wheel delta in pixels: a delta of 120 moves the offset 60 px toward the
				// start.
				var scrollAmount = e.Delta * 0.5;
				scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - scrollAmount);
				e.Handled = true;
			}			
		}

		private void Refresh_Click(object sender, RoutedEventArgs e)
		{
			DataModel?.InitializeData();
		}

		/// <summary>
		/// Cancels any open edit without saving before the maintenance view is shown.
		/// </summary>
		private void ShowModelMaintenance_Click(object sender, MouseButtonEventArgs e)
		{
			exitEditMode(false);
			DataModel?.ShowModelMaintenance();
		}
		#endregion
	}
}
