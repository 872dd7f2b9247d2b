/*
 * Code-behind for a WPF window that previews field points read from an import file in the grid
 * tblImportedFieldPoints and lets the user edit them before confirming. When the window is
 * initialized, it reads the file's header line and adds one two-way "compare" column for each
 * header that is not a main property. When it loads, it starts the view model's data read. Grid
 * events gate and route cell edits through _columnValueEditing, which BeginningEdit sets and
 * CellEditEnding consumes, to view-model methods for every selected row. Other handlers keep row
 * checkboxes, group checkboxes and each point's IsSelected flag in step with the grid selection,
 * and track the column filter buttons that are active so they can be cleared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using ObroLix.FieldPoints.PointManager.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;

using BradeLia;
using BradeLia.UI.Extensions;

using EvteRex.Utilities;

using CydeVio.UserControls;
using CydeVio.UserControls.MultiEditDataGridColumns;

namespace ObroLix.FieldPoints.PointManager.UI
{
  // File: BIMPro/UI/FieldPoints/PointManager/PointManagerImportView.xaml.cs
  public partial class PointManagerImportView : BIMProWindow
  {
    /// <summary>
    /// Active column filter buttons, keyed by the button's FilterProperty. Entries are added by
    /// columnFilterSelectionChanged and removed by removeTargetFilter or btnClearAllFilters_Click;
    /// if a tag is already present, the first button registered for it is kept.
    /// </summary>
    private readonly IDictionary<string, FilterButton> _appliedColumnFilterControls;
    /// <summary>
    /// Group header checkboxes, keyed by group name and registered as they initialize; a later
    /// checkbox for the same name replaces the earlier one. updateGroupCheckbox looks here to
    /// refresh a group's tri-state.
    /// </summary>
    private readonly IDictionary<string, CheckBox> _groupCheckboxes;
    /// <summary>
    /// True from a BeginningEdit that was not cancelled until the next CellEditEnding, so each edit
    /// is processed at most once; while it is true, filter buttons are not registered.
    /// </summary>
    private bool _columnValueEditing;
    /// <summary>
    /// The ImportedType value captured when a Type combobox opens, compared on close to skip
    /// selections that did not change; it is reset to null on every open.
    /// </summary>
    private object _previousComboboxValue;

    public PointManagerImportViewModel DataModel { get; }

    /// <summary>
    /// Resources are merged and DataContext is set before InitializeComponent so that XAML lookups
    /// and bindings resolve. The Initialized handler is subscribed first because, for a XAML-loaded
    /// window, Initialized is raised at the end of InitializeComponent.
    /// </summary>
    public PointManagerImportView(
        PointManagerImportViewModel viewModel)
    {
      this.MergeBradeLiaResourceDictionary();

      this.DataModel = viewModel;
      this.DataContext = viewModel;

      this._appliedColumnFilterControls = new Dictionary<string, FilterButton>();
      this._groupCheckboxes = new Dictionary<string, CheckBox>();

      this._columnValueEditing = false;

      this.Initialized += this.pointManagerImportView_Initialized;
      this.Loaded += this.pointManagerImportView_Loaded;

      this.InitializeComponent();
    }

    private void pointManagerImportView_Initialized(object sender, EventArgs e)
    {
      // With no path or no file on disk, only the fixed XAML columns are shown.
      if (string.IsNullOrEmpty(this.DataModel.FilePath) || !System.IO.File.Exists(this.DataModel.FilePath))
      {
        return;
      }

      string headerString = string.Empty;
      // FileShare.ReadWrite lets the header be read even when another process has the file open
      // for writing.
      using (System.IO.FileStream fileStream = new System.IO.FileStream(this.DataModel.FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
      {
        using (System.IO.StreamReader streamReader = new System.IO.StreamReader(fileStream))
        {
          // Only the first line is read; it is treated as the header row that names the columns.
          headerString = streamReader.ReadLine();
        }
      }

      if (string.IsNullOrEmpty(headerString))
      {
        return;
      }

      // Group 1 is the text before the first parenthesis, without trailing spaces. For example,
      // "Depth (m)" gives "Depth", while a header with no parentheses does not match and is kept
      // as is.
      string pattern = @"^(.*?)\s*\(.*?\)"; // Matches text before any parentheses
      char delimiter = ',';

      // The delimiter starts as a comma; DefineDelimiter may replace it through the ref argument,
      // and a false result stops all column creation.
      if (!this.DataModel.DefineDelimiter(headerString, ref delimiter))
      {
        return;
      }

      string[] headerArray = headerString.Split(delimiter);
      if (!headerArray.Any())
      {
        return;
      }

      foreach (string headerKey in headerArray)
      {
        string headerName = headerKey;

        Match match = Regex.Match(headerName, pattern);
        if (match.Success)
        {
          headerName = match.Groups[1].Value;
        }

        // The comparison uses the stripped name, so "X (m)" is treated as X and gets no custom
        // column.
        if (this.DataModel.MainPropertiesToImport.Any(p => string.Equals(p, headerName)))
        {
          continue;
        }

        // An existing column is looked up by the raw header text, parentheses included, because
        // that raw text is what SetColumnTag stores.
        if (!(this.tblImportedFieldPoints.Columns.FirstOrDefault(c => string.Equals(headerKey, Extensions.GetColumnTag(c))) is MultiEditTextBoxColumn column))
        {
          // The displayed header is the stripped name, but both bindings index by the raw key. For
          // "Depth (m)" the header reads "Depth" and the bindings use CustomProperties[Depth (m)]
          // for the source value and ImportedCustomProperties[Depth (m)] for the imported value.
          column = new MultiEditCompareTextBoxColumn()
          {
            Header = headerName,
            IsReadOnly = false,
            IsApplyOutside = false,
            SourceColumnBinding = new Binding($"CustomProperties[{headerKey}].Value") { Mode = BindingMode.TwoWay },
            ColumnBinding = new Binding($"ImportedCustomProperties[{headerKey}].Value") { Mode = BindingMode.TwoWay },
          };
          // Each key release pushes the typed text to the matching custom property of every
          // selected row.
          column.KeyUp += this.multiEditTextBox_KeyUp;

          Extensions.SetColumnTag(column, headerKey);
          // The raw-header tag and the custom flag are what BeginningEdit, setParameters and
          // multiEditTextBox_KeyUp use to recognize custom-property cells.
          Extensions.SetCustomParameterFlag(column, true);

          this.tblImportedFieldPoints.Columns.Add(column);
        }
      }
    }

    private void pointManagerImportView_Loaded(object sender, RoutedEventArgs e)
    {
      // The return value is discarded, so this handler does not wait for the read and the window
      // can appear before its rows arrive.
      _ = this.DataModel.ReadData();
    }

    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
      // The caller of ShowDialog gets false here and true from btnImport_Click.
      this.DialogResult = false;
      this.Close();
    }

    private void btnImport_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
      this.Close();
    }

    private void btnUndoClick(object sender, RoutedEventArgs e)
    {
    }

    private void btnRedoClick(object sender, RoutedEventArgs e)
    {
    }

    private void btnResetColumnsClick(object sender, RoutedEventArgs e)
    {
    }

    private void dataGrid_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      try
      {
        // The clicked element is walked up to its cell; clicks that are not inside a cell, such as
        // on headers, are ignored.
        if (!((e.OriginalSource as DependencyObject).FindParent<DataGridCell>() is DataGridCell cell))
        {
          return;
        }

        DataGridColumn column = cell?.Column;
        // The name column handles its own clicks, so the multi-row selection helper is not run for
        // it.
        if (column != null && this.isSelfManageable(column))
        {
          return;
        }

        if (sender is DataGrid dataGrid)
        {
          // Lets the multi-edit helper adjust row selection before the default mouse-down
          // handling, so one edit can apply to several rows.
          MultiEdit_DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dataGrid, e);
        }
      }
      catch (Exception ex)
      {
        BradeLia.Logging.Log.Instance.Error(ex);
      }
    }

    private bool isSelfManageable(DataGridColumn column)
    {
      return column == this.fpNameColumn;
    }

    private void dataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
    {
      // Cells in columns without a tag are always editable. Tagged columns are checked against the
      // row's point before editing may start.
      string columnTag = Extensions.GetColumnTag(e.Column);

      // Core property.
      if (!string.IsNullOrEmpty(columnTag))
      {
        if (e.Row.DataContext is FieldPointViewModel point)
        {
          // Coordinates of nested points are locked; coordinatesTextBox_KeyUp skips nested points
          // for the same reason.
          if (columnTag.Equals("X") || columnTag.Equals("Y") || columnTag.Equals("Z"))
          {
            if (point.Nested)
            {
              e.Cancel = true;
              return;
            }
          }

          // A custom column whose point has no entry for the tag is not blocked; only an entry
          // marked read-only cancels the edit.
          if (Extensions.GetCustomParameterFlag(e.Column))
          {
            if (point.CustomProperties.TryGetValue(columnTag, out FieldPointCustomPropertyViewModel customProperty))
            {
              if (customProperty.IsReadOnly)
              {
                e.Cancel = true;
                return;
              }
            }
          }
        }
      }

      // Ready for editing.
      this._columnValueEditing = true;
    }

    private void dataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
    {
      // The flag is cleared before any other check, so every path out of this method, including a
      // thrown exception, leaves it false for the next edit.
      if (!this._columnValueEditing)
      {
        return;
      }

      this._columnValueEditing = false;

      try
      {
        if (e.EditAction == DataGridEditAction.Cancel)
        {
          return;
        }

        // Type and status changes are applied by the combobox DropDownClosed handlers instead.
        if (e.Column == this.fpTypeColumn || e.Column == this.fpStatusColumn)
        {
          return;
        }

        // The editing element is either the TextBox itself or a template that contains one; any
        // other editor is not processed here.
        if (!((e.EditingElement as TextBox ?? e.EditingElement.GetChildOfType<TextBox>()) is TextBox textBox))
        {
          return;
        }

        // Name
        if (e.Column == this.fpNameColumn)
        {
          // A rename applies only to the grid's SelectedItem and then stops. If SelectedItem is
          // not a point, handling falls through to the multi-row path below.
          if (this.tblImportedFieldPoints.SelectedItem is FieldPointViewModel point)
          {
            this.DataModel.ChangeFieldPointName(point, textBox.Text);
            return;
          }
        }

        // Update any selected rows.
        if (sender is DataGrid dataGrid)
        {
          // Copies the committed cell value to the other selected rows.
          MultiEdit_DataGridExtensions.UpdateSelectedRows_CellEditEnding(dataGrid, e);
        }

        // Set editted.
        IEnumerable<FieldPointViewModel> selectedFieldPoints = this.tblImportedFieldPoints.SelectedItems.OfType<FieldPointViewModel>();
        // The view model is told about the change only when at least one point is selected;
        // setParameters chooses the call by column.
        if (selectedFieldPoints.Any())
        {
          this.setParameters(selectedFieldPoints, e, textBox.Text);
        }
      }
      catch (Exception)
      {
      }
    }

    private void dataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      try
      {
        // Grid selection is mirrored into each point's IsSelected flag. Items already in the
        // target state are skipped, so group checkboxes are recomputed only for points that
        // actually changed.
        foreach (FieldPointViewModel item in e.RemovedItems.OfType<FieldPointViewModel>())
        {
          if (item.IsSelected)
          {
            item.IsSelected = false;
            if (this.DataModel.IsGroupingToggled)
            {
              this.updateGroupCheckbox(item);
            }
          }
        }

        foreach (FieldPointViewModel item in e.AddedItems.OfType<FieldPointViewModel>())
        {
          if (item.IsSelected)
          {
            continue;
          }

          item.IsSelected = true;
          if (this.DataModel.IsGroupingToggled)
          {
            this.updateGroupCheckbox(item);
          }
        }

        // Called once per selection change, after all flags for added and removed items are set.
        this.DataModel.SelectionChanged();
      }
      catch (Exception ex)
      {
        BradeLia.Logging.Log.Instance.Error(ex);
      }
    }

    private void dataGridRow_Selected(object sender, RoutedEventArgs e)
    {
      if (sender is DataGridRow dataGridRow)
      {
        // The row checkbox is found by its name "checkboxSelected"; a row without it is left
        // alone.
        if (!(dataGridRow.FindChild<CheckBox>("checkboxSelected") is CheckBox rowCheckbox))
        {
          return;
        }

        // When the pointer is on the checkbox, the click itself is changing its state, so it is
        // not set again here.
        if (rowCheckbox.IsMouseDirectlyOver && rowCheckbox.IsMouseOver)
        {
          return;
        }

        if (!rowCheckbox.IsChecked.GetValueOrDefault())
        {
          rowCheckbox.IsChecked = true;
        }
      }
    }

    private void dataGridRow_Unselected(object sender, RoutedEventArgs e)
    {
      if (sender is DataGridRow dataGridRow)
      {
        if (!(dataGridRow.FindChild<CheckBox>("checkboxSelected") is CheckBox rowCheckbox))
        {
          return;
        }

        if (rowCheckbox.IsMouseDirectlyOver && rowCheckbox.IsMouseOver)
        {
          return;
        }

        // "!= false" covers both checked and indeterminate, so either one is cleared when the row
        // is unselected.
        if (rowCheckbox.IsChecked != false)
        {
          rowCheckbox.IsChecked = false;
        }
      }
    }

    private void dataGridCell_KeyDown(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        // Escape cancels the pending row edit; header clicks, search focus and clearing all
        // filters commit it instead.
        this.exitEditMode(false);
      }
    }

    private void dataGridColumnHeader_Click(object sender, RoutedEventArgs e)
    {
      this.exitEditMode(saveChanges: true);
    }

    private void comboBox_DropDownOpened(object sender, EventArgs e)
    {
      // Reset first, so that an open on a non-Type cell, or a failed lookup, leaves no stale value
      // for the close handler.
      this._previousComboboxValue = null;
      if (sender is ComboBox comboBox)
      {
        if (!(comboBox.FindParent<DataGridCell>() is DataGridCell cell))
        {
          return;
        }

        string columnTag = Extensions.GetColumnTag(cell.Column);
        if (string.IsNullOrEmpty(columnTag) || !columnTag.Equals("Type"))
        {
          return;
        }

        // ImportedType is resolved on the row's DataContext through the property-path helper; if
        // it cannot be found, nothing is captured.
        if (!(MultiEdit_DataGridExtensions.followPropertyPath_Property(comboBox.DataContext, "ImportedType") is PropertyInfo property))
        {
          return;
        }

        this._previousComboboxValue = property.GetValue(comboBox.DataContext);
      }
    }

    private void comboBox_DropDownClosed(object sender, EventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        if (!(comboBox.FindParent<DataGridCell>() is DataGridCell cell))
        {
          return;
        }

        string columnTag = Extensions.GetColumnTag(cell.Column);
        if (string.IsNullOrEmpty(columnTag) || !columnTag.Equals("Type"))
        {
          return;
        }

        // SelectedValue is preferred and SelectedItem is the fallback when no value path yields
        // one.
        object selectedItem = comboBox.SelectedValue ?? comboBox.SelectedItem;
        // Both values null, or equal, means the user closed the list without changing it, so no
        // row is updated. A null selection after a non-null value does go through.
        if (this._previousComboboxValue == null && selectedItem == null)
        {
          return;
        }

        if (selectedItem != null && selectedItem.Equals(this._previousComboboxValue))
        {
          return;
        }

        try
        {
          object toChange = comboBox.DataContext;

          if (toChange is FieldPointViewModel fieldPointModel)
          {
            // Only selected rows with the same IsNewVersion as the edited row are updated. For
            // example, editing a new-version row while three rows are selected, two of them
            // new-version, changes those two. The edited row itself is updated only if it is
            // selected.
            var toUpdate = this.tblImportedFieldPoints.SelectedItems
              .OfType<FieldPointViewModel>()
              .Where(f => fieldPointModel.IsNewVersion == (f?.IsNewVersion ?? false));

            if (toUpdate.Any())
            {
              foreach (FieldPointViewModel itemToChange in toUpdate)
              {
                MultiEdit_DataGridExtensions.setColumnBindingPropertyValue("ImportedType", itemToChange, selectedItem);
                // Raises the change notification so the updated row's cells refresh.
                itemToChange.NotifyPropertyChanged();
              }
            }
          }
        }
        catch (Exception ex)
        {
          BradeLia.Logging.Log.Instance.Error(ex, "Failed to change Field Point type.");
        }
      }
    }

    private void fpStatusComboBox_DropDownClosed(object sender, EventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        try
        {
          object selectedItem = comboBox.SelectedValue ?? comboBox.SelectedItem;
          if (selectedItem is global::FieldPoints.PointManager.FieldPointStatus status)
          {
            // The status is sent for all selected rows every time the list closes with a
            // FieldPointStatus selected, even when it matches the current value.
            this.DataModel.ChangedFieldPointStatuses(this.tblImportedFieldPoints.SelectedItems.OfType<FieldPointViewModel>(), status);
          }
        }
        catch (Exception ex)
        {
          BradeLia.Logging.Log.Instance.Error(ex, "Failed to change Field Point status.");
        }
      }
    }

    private void coordinatesTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      // Writes the text on each key release to the current column for every selected row, skipping
      // nested points, whose coordinates BeginningEdit also locks.
      MultiEditTextBoxColumn column = this.tblImportedFieldPoints.CurrentColumn as MultiEditTextBoxColumn;
      if (column != null)
      {
        foreach (FieldPointViewModel item in this.tblImportedFieldPoints.SelectedItems)
        {
          if (!item.Nested)
          {
            column.SetColumnBindingPropertyValue(item, (sender as TextBox)?.Text);
          }
        }
      }
    }

    private void multiEditTextBox_KeyUp(object sender, KeyEventArgs e)
    {
      // The current column's tag picks the custom property; rows without that property, and
      // read-only properties, are skipped.
      string columnTag = Extensions.GetColumnTag(this.tblImportedFieldPoints.CurrentColumn);
      if (!string.IsNullOrEmpty(columnTag))
      {
        foreach (FieldPointViewModel item in this.tblImportedFieldPoints.SelectedItems)
        {
          if (!item.CustomProperties.TryGetValue(columnTag, out FieldPointCustomPropertyViewModel customProperty))
          {
            continue;
          }

          if (!customProperty.IsReadOnly)
          {
            customProperty.Value = (sender as TextBox)?.Text;
          }
        }
      }
    }

    private void btnClearCustomColumnsSearch(object sender, RoutedEventArgs e)
    {
    }

    private void btnClearCustomColumnsFilters(object sender, RoutedEventArgs e)
    {
    }

    private void customColumnsFiltersSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    private void columnFilterSelectionChanged(object sender, FilterSelectionEventArgs2 e)
    {
      if (this._columnValueEditing)
      {
        return;
      }

      if (!(sender is FilterButton filterButton))
      {
        return;
      }

      string columnTag = filterButton.FilterProperty;
      if (string.IsNullOrEmpty(columnTag))
      {
        return;
      }

      string columnName = filterButton.ColumnName;
      if (string.IsNullOrEmpty(columnName))
      {
        return;
      }

      // A filter button is recorded only when it has both a property and a column name; a second
      // button with the same tag does not replace the first.
      if (!this._appliedColumnFilterControls.ContainsKey(columnTag))
      {
        this._appliedColumnFilterControls.Add(columnTag, filterButton);
      }
    }

    private void btnSelectAll_Click(object sender, RoutedEventArgs e)
    {
      try
      {
        // Works as a toggle. With 10 rows shown and all 10 selected, the selection is cleared;
        // with 9 selected, every row is selected.
        if (this.tblImportedFieldPoints.SelectedItems.Count == this.tblImportedFieldPoints.Items.Count)
        {
          this.tblImportedFieldPoints.SelectedItems.Clear();
        }
        else
        {
          this.tblImportedFieldPoints.SelectAll();
        }
      }
      catch (Exception ex)
      {
        BradeLia.Logging.Log.Instance.Error(ex);
      }
    }

    private void searchTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
      // Close edit mode
      this.exitEditMode(saveChanges: true);
    }

    /// <summary>
    /// The checkbox's DataContext is the CollectionViewGroup it heads. It is registered by group
    /// name, then given its first tri-state value from how many of the group's points are selected.
    /// </summary>
    private void groupCheckbox_Initialized(object sender, EventArgs e)
    {
      if (this.DataModel.IsGroupingToggled && sender is CheckBox groupCheckbox)
      {
        string groupName = (groupCheckbox.DataContext as CollectionViewGroup)?.Name as string;
        if (string.IsNullOrEmpty(groupName))
        {
          return;
        }

        this._groupCheckboxes[groupName] = groupCheckbox;

        CollectionViewGroup view = this.DataModel.PointsView.Groups
          ?.OfType<CollectionViewGroup>()
          .FirstOrDefault(g => string.Equals(groupName, g.Name as string));

        if (view == null)
        {
          return;
        }

        // None selected gives unchecked, all selected gives checked, and anything in between gives
        // indeterminate (null). For example, 2 of 4 selected is indeterminate.
        int selectedItems = view.Items.Count(s => (s as FieldPointViewModel)?.IsSelected ?? false);
        if (selectedItems == 0)
        {
          groupCheckbox.IsChecked = false;
        }
        else if (selectedItems == view.ItemCount)
        {
          groupCheckbox.IsChecked = true;
        }
        else
        {
          groupCheckbox.IsChecked = null;
        }
      }
    }

    private void groupCheckbox_Clicked(object sender, RoutedEventArgs e)
    {
      if (this.DataModel.IsGroupingToggled && sender is CheckBox groupCheckbox)
      {
        string groupName = (groupCheckbox.DataContext as CollectionViewGroup)?.Name as string;
        if (string.IsNullOrEmpty(groupName))
        {
          return;
        }

        CollectionViewGroup view = this.DataModel.PointsView.Groups
          ?.OfType<CollectionViewGroup>()
          .FirstOrDefault(g => string.Equals(groupName, g.Name as string));

        if (view == null)
        {
          return;
        }

        // An indeterminate state counts as unchecked, so it deselects the group. Each Add or
        // Remove raises SelectionChanged, which updates IsSelected and then this checkbox through
        // updateGroupCheckbox.
        bool check = groupCheckbox.IsChecked.GetValueOrDefault();
        foreach (object item in view.Items)
        {
          if (check)
          {
            this.tblImportedFieldPoints.SelectedItems.Add(item);
          }
          else
          {
            this.tblImportedFieldPoints.SelectedItems.Remove(item);
          }
        }
      }
    }

    private void checkboxSelected_Clicked(object sender, RoutedEventArgs e)
    {
      if (sender is CheckBox rowCheckbox)
      {
        // Only unchecking is handled here: the row stored in the checkbox's Tag is deselected,
        // which in turn raises the grid's SelectionChanged.
        if (rowCheckbox.IsChecked == false && rowCheckbox.Tag is DataGridRow row)
        {
          if (row.IsSelected)
          {
            row.IsSelected = false;
          }
        }
      }
    }

    private void updateGroupCheckbox(FieldPointViewModel point)
    {
      // The group is found by matching point Name, so with names repeated across groups the first
      // matching group is the one refreshed. The same none, all or some rule then sets the
      // checkbox.
      CollectionViewGroup view = this.DataModel.PointsView.Groups
        .OfType<CollectionViewGroup>()
        .FirstOrDefault(g => g.Items.OfType<FieldPointViewModel>().Any(s => s.Name == point.Name));

      if (view != null && this._groupCheckboxes.TryGetValue(view.Name as string, out CheckBox groupCheckbox))
      {
        int selectedItems = view.Items.Count(s => (s as FieldPointViewModel)?.IsSelected ?? false);
        if (selectedItems == 0)
        {
          groupCheckbox.IsChecked = false;
        }
        else if (selectedItems == view.ItemCount)
        {
          groupCheckbox.IsChecked = true;
        }
        else
        {
          groupCheckbox.IsChecked = null;
        }
      }
    }

    /// <summary>
    /// Builds a column header: a three-column Grid sized auto, star, auto, with the name as a
    /// TextBlock in the first column and a FilterButton in the third. The button's FilterProperty
    /// and ColumnName are both the custom column name, which becomes its key in
    /// _appliedColumnFilterControls.
    /// </summary>
    private System.Windows.DataTemplate buildColumnHeaderTemplate(
        PointManagerCustomColumnViewModel customColumnInfo)
    {
      FrameworkElementFactory template = new FrameworkElementFactory(typeof(Grid));

      FrameworkElementFactory gridColumn1 = new FrameworkElementFactory(typeof(ColumnDefinition));
      gridColumn1.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Auto));
      FrameworkElementFactory gridColumn2 = new FrameworkElementFactory(typeof(ColumnDefinition));
      gridColumn2.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Star));
      FrameworkElementFactory gridColumn3 = new FrameworkElementFactory(typeof(ColumnDefinition));
      gridColumn3.SetValue(ColumnDefinition.WidthProperty, new GridLength(1.0, GridUnitType.Auto));
      template.AppendChild(gridColumn1);
      template.AppendChild(gridColumn2);
      template.AppendChild(gridColumn3);

      FrameworkElementFactory templateTextBox = new FrameworkElementFactory(typeof(TextBlock));
      templateTextBox.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Left);
      templateTextBox.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      templateTextBox.SetValue(TextBlock.TextProperty, customColumnInfo.Name);

      FrameworkElementFactory filterButton = new FrameworkElementFactory(typeof(FilterButton));
      filterButton.AddHandler(FilterButton.SelectionChangedEvent, new EventHandler<FilterSelectionEventArgs2>(this.columnFilterSelectionChanged));
      filterButton.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Right);
      filterButton.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
      filterButton.SetValue(FilterButton.FilterPropertyProperty, customColumnInfo.Name);
      filterButton.SetValue(FilterButton.ColumnNameProperty, customColumnInfo.Name);
      filterButton.SetValue(Grid.ColumnProperty, 2);
      // The filter values bind through the window's DataContext to PointsFilterCollections indexed
      // by the column name, found via an ancestor RelativeSource.
      filterButton.SetValue(FilterButton.FilterItemSourceProperty, new Binding($"DataContext.PointsFilterCollections[{customColumnInfo.Name}]")
      {
        RelativeSource = new RelativeSource()
        {
          AncestorType = typeof(BIMProWindow)
        }
      });

      template.AppendChild(templateTextBox);
      template.AppendChild(filterButton);

      return new DataTemplate
      {
        VisualTree = template
      };
    }

    private void btnClearAllFilters_Click(object sender, MouseButtonEventArgs e)
    {
      if (this._appliedColumnFilterControls.Any())
      {
        // A pending edit is committed before the filters are cleared; the registry is then emptied
        // so no stale buttons remain.
        this.exitEditMode(true);

        foreach (var filterButton in this._appliedColumnFilterControls)
        {
          filterButton.Value.ClearFilter();
        }

        this._appliedColumnFilterControls.Clear();

      }
    }

    private void btnRemoveTargetFilter_Click(object sender, RoutedEventArgs e)
    {
      if (sender is Button clickedButton)
      {
        // The button's Tag carries the column tag of the filter to remove.
        if (clickedButton.Tag is string tag)
        {
          this.removeTargetFilter(tag);
        }
      }
    }

    /// <summary>
    /// Checks the column in a fixed order: the custom-parameter flag first, then description, then
    /// coordinates. Columns that match none of these are not changed here.
    /// </summary>
    private void setParameters(IEnumerable<FieldPointViewModel> fieldPoints, DataGridCellEditEndingEventArgs e, string newText)
    {
      // Custom property.
      if (Extensions.GetCustomParameterFlag(e.Column))
      {
        string columnTag = Extensions.GetColumnTag(e.Column);
        if (!string.IsNullOrEmpty(columnTag))
        {
          this.DataModel.ChangedFieldPointCustomProperties(fieldPoints, columnTag, newText);
        }
      }

      // Description.
      else if (e.Column == this.fpDescriptionColumn)
      {
        this.DataModel.ChangedFieldPointDescriptions(fieldPoints, newText);
      }

      // Coordinates.
      else if (e.Column == this.fpXColumn || e.Column == this.fpYColumn || e.Column == this.fpZColumn)
      {
        // Coordinate values are not passed to the view model here; each point only raises a change
        // notification so its display refreshes.
        foreach (FieldPointViewModel point in fieldPoints)
        {
          point.NotifyPropertyChanged();
        }
      }
    }

    private void removeTargetFilter(string tag)
    {
      if (string.IsNullOrEmpty(tag))
      {
        return;
      }

      if (!this._appliedColumnFilterControls.Any())
      {
        return;
      }

      // Tags that are not registered are ignored; a match is cleared on its button and then
      // dropped from the registry.
      if (this._appliedColumnFilterControls.ContainsKey(tag))
      {
        this._appliedColumnFilterControls[tag].ClearFilter();
        _ = this._appliedColumnFilterControls.Remove(tag);
      }
    }

    private void exitEditMode(bool saveChanges = true)
    {
      // Acts only when PointsView is a ListCollectionView with an item being edited; otherwise it
      // does nothing.
      if (this.DataModel.PointsView is ListCollectionView collectonView)
      {
        if (collectonView.IsEditingItem)
        {
          if (saveChanges)
          {
            this.tblImportedFieldPoints.CommitEdit();
          }
          else
          {
            this.tblImportedFieldPoints.CancelEdit();
          }
        }
      }
    }

    private System.Windows.Style getReadOnlyCustomPropertyCellStyle()
    {
      // System brushes are frozen, so copies are made with CloneCurrentValue before setting
      // Opacity to 0.5 for the selected-cell backgrounds.
      BrushConverter converter = new BrushConverter();
      SolidColorBrush selectedBackgroundBrush = SystemColors.MenuHighlightBrush.CloneCurrentValue();
      selectedBackgroundBrush.Opacity = 0.5;
      SolidColorBrush inactiveSelectedBackgroundBrush = SystemColors.InactiveSelectionHighlightBrush.CloneCurrentValue();
      inactiveSelectedBackgroundBrush.Opacity = 0.5;

      // Cell style for read-only custom-property cells. When more than one trigger matches, the
      // later one wins, so the inactive selection brush overrides the selected brush, which
      // overrides the base background.
      return new Style
      {
        TargetType = typeof(DataGridCell),
        Setters =
            {
                new Setter(VerticalContentAlignmentProperty, VerticalAlignment.Center),
            },
        Triggers =
            {
                new DataTrigger
                {
                    // ReadOnlyCustomPropertyValueConverter gets the cell itself and decides
                    // whether it holds a read-only custom property; true gives the fixed base
                    // background.
                    Binding = new Binding()
                    {
                        RelativeSource = RelativeSource.Self,
                        Converter = new ReadOnlyCustomPropertyValueConverter()
                    },
                    Value = true,
                    Setters =
                    {
                        new Setter(BackgroundProperty, (Brush)converter.ConvertFrom("#EEEEEE"))
                    }
                },

                new MultiDataTrigger
                {
                    Conditions =
                    {
                        new Condition
                        {
                            // Selected read-only cells use the half-opacity menu highlight brush.
                            Binding = new Binding()
                            {
                                RelativeSource = RelativeSource.Self,
                                Converter = new ReadOnlyCustomPropertyValueConverter()
                            },
                            Value = true,
                        },
                        new Condition
                        {
                            Binding = new Binding("IsSelected")
                            {
                                RelativeSource = RelativeSource.Self
                            },
                            Value = true,
                        }
                    },
                    Setters =
                    {
                        new Setter(BackgroundProperty, selectedBackgroundBrush),
                    }
                },

                // Inactive datagrid selection hightlight
                new MultiDataTrigger
                {
                    Conditions =
                    {
                        new Condition
                        {
                            // Applies when the grid has no keyboard focus, using the half-opacity
                            // inactive-selection brush instead.
                            Binding = new Binding()
                            {
                                RelativeSource = RelativeSource.Self,
                                Converter = new ReadOnlyCustomPropertyValueConverter()
                            },
                            Value = true,
                        },
                        new Condition
                        {
                            Binding = new Binding("IsSelected")
                            {
                                RelativeSource = RelativeSource.Self
                            },
                            Value = true,
                        },
                        new Condition
                        {
                            Binding = new Binding("IsKeyboardFocusWithin")
                            {
                                RelativeSource = new RelativeSource()
                                {
                                    AncestorType = typeof(DataGrid)
                                }
                            },
                            Value = false,
                        }
                    },
                    Setters =
                    {
                        new Setter(BackgroundProperty, inactiveSelectedBackgroundBrush),
                    }
                }
            }
      };
    }
  }


}
