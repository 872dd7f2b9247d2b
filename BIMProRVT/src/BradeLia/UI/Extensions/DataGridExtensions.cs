/*
 * Bulk-edit, keyboard navigation and export helpers for WPF DataGrids that treat a multi-row
 * selection as one edit target. The mouse, cell-edit-ending and key handlers are extension methods
 * meant to be called from the grid's own event handlers. They find the edited property through
 * GetBinding and reflection, then write the same value to every item in SelectedItems. Enter and
 * Tab are kept inside the selection through GetNextCellInSelection. Export writes either the
 * DataRowView data behind the grid or the text shown in realized rows, which GetDataGridRows
 * supplies. Most handlers catch and log exceptions instead of passing them to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using CydeVio.UserControls;

namespace BradeLia.UI.Extensions
{
    internal static class DataGridExtensions
    {
        /// <summary>
        /// Allows bulk editing to supplicate cell editing event
        /// </summary>
        internal static void UpdateSelectedRows(this DataGrid dataGrid, string propertyName, object value)
        {
            // A null grid or an empty property name returns without logging. Selected items that
            // lack the property, or whose property type cannot take value's runtime type, are
            // skipped one by one, so a mixed selection is only partly updated.
            if (dataGrid == null || string.IsNullOrEmpty(propertyName)) return;
            try
            {
                for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    var item = dataGrid.SelectedItems[i];
                    var prop = item?.GetType()?.GetProperty(propertyName);
                    if (prop != null)
                    {
                        if (prop.PropertyType.IsAssignableFrom(value.GetType()))
                            prop.SetValue(item, value);
                    }
                }
                // Ends any open cell edit so the grid is not left in edit mode after the reflected
                // writes.
                dataGrid.CommitEdit();
            }
            catch (Exception e)
            {
                Log.Instance.Error(e, "Failed to bulk update dataGrid");
            }
        }
        
        /// <summary>
        /// Meant for CellEditEnding: reads the value from the editor, converts it to the bound
        /// property's type and writes it to every selected item, including the edited one. Only
        /// TextBox, CheckBox and ComboBox editors give a value; any other editor leaves newValue
        /// null.
        /// </summary>
        internal static void UpdateSelectedRows_CellEditEnding(this DataGrid dataGrid, DataGridCellEditEndingEventArgs e, Func<object, object> converter = null)
        {
            // A cancelled edit writes nothing, so the selected rows keep their old values.
            if(dataGrid == null || e == null || e.EditAction == DataGridEditAction.Cancel) return;
            try
            {
                if (e.EditAction == DataGridEditAction.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
                
                var editedRow = e.Row;
                // Columns with no Binding-type binding, such as template columns, are not
                // bulk-updated. The binding path is used as a property name on the item, so only
                // direct paths match.
                var binding = e.Column.GetBinding();

                if (binding == null) return;

                var path = binding.Path.Path;

                var property = editedRow.Item.GetType().GetProperty(path);
                if (property == null) return;

                object newValue = null;
                if (e.EditingElement is TextBox textBox)
                {
                    newValue = textBox.Text;
                }
                if (e.EditingElement is CheckBox checkBox)
                {
                    newValue = checkBox.IsChecked;
                }
                if (e.EditingElement is ComboBox comboBox)
                {
                    // Without a SelectedValuePath the whole selected item is taken, which suits a
                    // SelectedItemBinding column.
                    newValue = string.IsNullOrEmpty(comboBox.SelectedValuePath) ? comboBox.SelectedItem : comboBox.SelectedValue;
                }

                // Conversion is tried in order: the caller's converter, then the binding's
                // ConvertBack, then ToString for string properties, the raw value for enums, and
                // the raw value if it is assignable. Otherwise the result is null. Example: the
                // text "5" for an int property is neither a string nor assignable, so it becomes
                // null here and is handled by the parse step below.
                object propertyValue = converter != null ? converter.Invoke(newValue) :
                    binding.Converter != null ? binding.Converter.ConvertBack(newValue, property.PropertyType, binding.ConverterParameter, binding.ConverterCulture) :
                    property.PropertyType == typeof(string) ? (newValue == null ? null : newValue.ToString()) :
                    property.PropertyType.IsEnum ? newValue : (property.PropertyType.IsAssignableFrom(newValue.GetType()) ? newValue : null);

                // The fallback passes the text form of the editor value to TryParse with the
                // target type. Its out value is written as is, so an editor value that still
                // cannot be turned into the property type ends up as null.
                if (propertyValue == null && newValue != null)
                    newValue.ToString().TryParse(property.PropertyType, out propertyValue);

                for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                {
                    property.SetValue(dataGrid.SelectedItems[i], propertyValue);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to bulk update dataGrid");
            }

        }

        /// <summary>
        /// Meant for PreviewMouseLeftButtonDown. A click on a bool cell inside the selection flips
        /// that value on every selected row. A click on another editable selected cell starts
        /// editing it without the grid first collapsing the selection.
        /// </summary>
        internal static void UpdateSelectedRows_LeftMousePreviewMouseDown(this DataGrid dataGrid, MouseButtonEventArgs e)
        {
            if (dataGrid == null) return;
            try
            {
                // Only Perform the below if there is not a modifier key down
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) ||
                    Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightShift) ||
                    Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt)) return;

                // The clicked element is usually a child of the cell, so the search walks up to
                // the enclosing DataGridCell. Clicks outside any cell return here.
                var clickedCell = (DataGridCell)(e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
                if (clickedCell == null ) return;
                
                var column = clickedCell?.Column;
                bool isTemplateColumn = (column is DataGridTemplateColumn);

                var dataGridCellInfo = new DataGridCellInfo(clickedCell);
                var dataGridRow =(e.OriginalSource as DependencyObject).FindParent<DataGridRow>();
                var binding = column.GetBinding();

                // Template columns go on without a binding, because they can still reach the edit
                // behaviour below. Other unbound columns are left to the grid.
                if(binding == null && !isTemplateColumn) return;

                var properyInfo = binding != null ? dataGridRow.Item.GetType().GetProperty(binding?.Path?.Path) : null;
                if (properyInfo == null && !isTemplateColumn) return;

                // Direct access to boolean property. 
                var val = properyInfo?.GetValue(dataGridRow.Item);
                if (val is bool)
                {
                    // Every selected row gets the negation of the clicked row's value, not its own
                    // value flipped. Example: if the clicked row is true and the other selected
                    // rows are mixed, all of them become false.
                    var value = (bool) val;
                    //Handle the bulk updating of the boolean
                    if (clickedCell.IsSelected)
                    {
                        for (int i = 0; i < dataGrid.SelectedItems.Count; i++)
                        {
                            properyInfo.SetValue(dataGrid.SelectedItems[i], !value);
                        }
                        dataGrid.CommitEdit();
                        // Marking the event handled stops the grid from treating the click as a
                        // new single selection, so the multi-row selection stays.
                        e.Handled = true;
                    }
                    else if (!clickedCell.IsSelected)
                    {
                        // Apply ONLY to the Clicked item
                        properyInfo.SetValue(dataGridRow.Item, !value);
                    }
                    
                }
                else
                {
                    // Complex Properties. Perform single selects
                    if (clickedCell.IsSelected && !clickedCell.IsReadOnly)
                    {
                        // The first click on a selected cell only makes it current. A second click
                        // on the current cell opens the editor.
                        if (dataGridCellInfo == dataGrid.CurrentCell)
                            _emulateTypicalCellBehavior();
                        else
                            dataGrid.CurrentCell = dataGridCellInfo;
                        // Handled in both branches, so the grid does not reduce the selection to
                        // the clicked row.
                        e.Handled = true;
                    }
                }
                
                // Puts the cell into edit mode, then acts on the control under the pointer, if
                // there is one: a ComboBox has its drop-down opened, and a TextBox is sent a new
                // left-button mouse-down.
                void _emulateTypicalCellBehavior()
                {
                    
                    dataGrid.BeginEdit();
                    var comboBox = e.FindClickedParent<ComboBox>();
                    if (comboBox != null)
                        comboBox.IsDropDownOpen = true;
                    var textBox = e.FindClickedParent<TextBox>();
                    if (textBox != null)
                    {
                        // TextBoxBase.OnMouseDown is non-public, so it is reached by reflection.
                        // It gets fresh left-button arguments that reuse the routed event of the
                        // original click.
                        var mi = typeof(TextBoxBase).GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.NonPublic);
                        var args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount,MouseButton.Left)
                        {
                            RoutedEvent = e.RoutedEvent
                        };
                        mi.Invoke(textBox, new object[] { args });
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to bulk update dataGrid");
            }
        }

        /// <summary>
        /// Takes the first Binding found: text column, check-box column, then the combo-box
        /// SelectedItemBinding before SelectedValueBinding. Template columns, other column types
        /// and bindings that are not a Binding (for example a MultiBinding) give null.
        /// </summary>
        internal static Binding GetBinding(this DataGridColumn column)
        {
            return ((column as DataGridTextColumn)?.Binding as Binding) ??
                          ((column as DataGridCheckBoxColumn)?.Binding as Binding) ??
                          ((column as DataGridComboBoxColumn)?.SelectedItemBinding as Binding) ??
                          ((column as DataGridComboBoxColumn)?.SelectedValueBinding as Binding);
        }

        /// <summary>
        /// The cell that Enter or Tab moves to from row rowIndex while several rows are selected.
        /// Enter moves down and Shift+Enter moves up, wrapping between the lowest and highest
        /// selected item indexes, since SelectedItems is not kept in grid order. Example: with rows
        /// 4..7, Enter on 7 goes to 4 and Shift+Enter on 4 goes to 7. Tab and Shift+Tab step one
        /// column, clamped to 0..the highest DisplayIndex with no wrap; the column is looked up and
        /// fetched by DisplayIndex, so reordered columns are followed.
        /// </summary>
        internal static DataGridCellInfo GetNextCellInSelection(this DataGrid dataGrid, int rowIndex, Key key)
        {
            var maxColumns = dataGrid.Columns.Max(x => x.DisplayIndex);
            var selectedColumn = dataGrid.CurrentColumn.DisplayIndex;

            // Row positions come from the grid's Items order, because SelectedItems is in
            // selection order. These positions give the wrap-around range.
            var selectedRowIndexes = dataGrid.SelectedItems.Cast<object>().Select(x => dataGrid.Items.IndexOf(x)).ToList();
            var rowMin = selectedRowIndexes.Min();
            var rowMax = selectedRowIndexes.Max();

            var shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            var nextColumn = key == Key.Tab ? (shift ? Math.Max(selectedColumn - 1, 0) : Math.Min(selectedColumn + 1, maxColumns)) : selectedColumn;
            var nextRow = key == Key.Return ? (shift ? (rowIndex - 1) < rowMin ? rowMax : (rowIndex - 1) : (rowIndex + 1) > rowMax ? rowMin : (rowIndex + 1)) : rowIndex;

            // The column is looked up by DisplayIndex, not by its index in Columns, so reordered
            // columns are followed.
            return new DataGridCellInfo(dataGrid.Items[nextRow], dataGrid.Columns.First(x => x.DisplayIndex == nextColumn));
        }

        /// <summary>
        /// Meant for key handling in an editing element inside the grid. The sender's ancestors
        /// give the grid and row. Keys get special handling only while more than one row is
        /// selected.
        /// </summary>
        internal static void UpdateSelectedRows_KeyDown(this DependencyObject sender, KeyEventArgs e)
        {
            //Clear Selected on Escape - This will commit the changes | multi select
            if (e.Key == Key.Escape)
            {
                var dataGrid = sender != null ? sender.FindParent<DataGrid>() : null;
                if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                {
                    //Cancel Edit
                    dataGrid.CancelEdit();

                    //Select the editing cell
                    var row = sender.FindParent<DataGridRow>().Item;
                    // Escape drops the pending edit and reduces the selection to the row being
                    // edited, so later edits no longer go to all rows.
                    dataGrid.SelectedItem = row;

                    //Pass the Key
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                var dataGrid = sender != null ? sender.FindParent<DataGrid>() : null;
                if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                {
                    try
                    {
                        //Get Current Row
                        var rowSel = sender.FindParent<DataGridRow>().GetIndex();

                        // Build the next cell
                        var cell = dataGrid.GetNextCellInSelection(rowSel, e.Key);
                        // The key is handled so the grid's own Enter/Tab navigation does not also
                        // run and move out of the selection. The new current cell is set before
                        // the edit is committed.
                        e.Handled = true;
                        dataGrid.CurrentCell = cell;
                        dataGrid.CommitEdit();
                    }
                    catch(Exception ex)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        public static FileInfo ExportHeadersToTextFile(this DataGrid dataGridView, string filePath)
        {
            // Hidden columns are kept and only Collapsed ones are dropped. Each header becomes one
            // line of the file, in display order.
            var headers = dataGridView.Columns.Where(x => x.Visibility != Visibility.Collapsed).OrderBy(x => x.DisplayIndex).Select(x => $"{x.Header}").ToArray();

            var fi = new FileInfo(filePath);

            try
            {
                //Create the parent directory
                fi.Directory.Create();

                //Write the File
                File.WriteAllLines(filePath, headers);

                // A new FileInfo is created because the earlier one may hold a view of the file
                // from before the write. If creating the directory or writing fails, the exception
                // is swallowed and the earlier FileInfo is returned, which may point to a file
                // that does not exist.
                fi = new FileInfo(filePath);
            }
            catch
            {
            }

            return fi;
        }

        /// <summary>
        /// Yields rows lazily in Items order. With includeHiddenItems, rows that virtualisation has
        /// not generated are forced into being by scrolling to them, so enumerating moves the
        /// grid's scroll position. Without it, only rows that already exist are returned.
        /// </summary>
        public static IEnumerable<DataGridRow> GetDataGridRows(this DataGrid grid, bool includeHiddenItems = true)
        {
            if (grid.ItemsSource == null) yield return null;

            for (int index = 0; index < grid.Items.Count; index++)
            {
                var row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;

                // Rows in a virtualised datagrid get destroyed in the visual tree as you scroll, even if the
                // items are still present in the ItemsSource.  When that happens, we need to present a row for
                // this item, so we can read values to sort.

                if (row == null & includeHiddenItems)
                {
                    // Layout is refreshed before ScrollIntoView so the container can be generated
                    // for this index. It is then looked up again, and any item that still has no
                    // row is skipped.
                    grid.UpdateLayout();
                    grid.ScrollIntoView(grid.Items[index]);
                    row = grid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
                }

                if (row != null)
                {
                    yield return row;
                }
            }
        }

        internal static FileInfo ExportToDelimitedTextFile(this DataGrid grid,string filePath, string delimiter, bool excludeInvisibleColumns = true,string customHeaders = null)
        {
            #region GUARD CLAUSE
            // The checks are lambdas run in list order, so the later ones that use grid.Columns
            // and grid.ItemsSource only run after the null check has passed. The first check that
            // fails is logged and the method returns null.
            List<(Func<bool> condition, string message)> guardConditions = new List<(Func<bool> condition, string message)>()
            {
                (() => grid == null, $"DataGrid is null. Cannot export data from a null grid."),
                (() => string.IsNullOrWhiteSpace(filePath), $"FilePath is null or white space. Cannot export to empty path."),
                (() => string.IsNullOrEmpty(delimiter), $"Delimeter is null or empty. Cannot export data."),
                (() => (grid?.Columns?.Count > 0) == false, $"No columns to export"),
                (() => (grid.ItemsSource?.GetEnumerator().MoveNext()) != true, $"No rows to export")
            };

            foreach (var conditions in guardConditions)
            {
                if (conditions.condition())
                {
                    Log.Instance.Error(conditions.message);
                    return null;
                }
            }
            #endregion

            #region Transpose data and write output

            //Create List for the returned lines
            var lines = new List<string>();

            //Get the columns - Order By the DisplayIndex
            var displayOrderedColumns = grid.Columns.Cast<DataGridColumn>().OrderBy(x => x.DisplayIndex).ToList();

            //Get Headers
            var headerValues = excludeInvisibleColumns ? displayOrderedColumns.ToList().Where(x => x.Visibility != Visibility.Hidden && x.Visibility != Visibility.Collapsed).Select(x =>x.Header) :
                displayOrderedColumns.Select(x => x.Header);

            // A custom header is written as given, as the first line, without splitting or adding
            // the delimiter.
            var header = customHeaders != null ? customHeaders : string.Join(delimiter, headerValues);
            //Add to the list of lines
            lines.Add(header);

            //Create Counter
            var counter = new int[displayOrderedColumns.Count];
            // counter is indexed by display position. -1 marks a column that is left out.
            for (int i = 0; i < counter.Length; i++)
            {
                counter[i] = -1;
            }

            //Write Data
            //Check the source type
            var dataType = grid.ItemsSource.GetEnumerator();
            dataType.MoveNext();
            // Only the first item decides the branch. DataRowView sources are read from their
            // DataRow, and all other sources from the visible cell content.
            if (dataType.Current is DataRowView)
            {
                foreach (var rowView in grid.ItemsSource)
                {
                    var row = (rowView as DataRowView).Row;

                    int index = 0;
                    // Get the order of the columns
                    foreach (DataGridColumn dataGridColumn in grid.Columns)
                    {
                        if (excludeInvisibleColumns && dataGridColumn.Visibility != Visibility.Visible)
                        {
                            counter[dataGridColumn.DisplayIndex] = -1;
                            index++;
                        }
                        else
                        {
                            // Maps each display position to the column's place in grid.Columns,
                            // which is then used as an index into the DataRow's ItemArray.
                            // Example: columns A, B, C with DisplayIndex 2, 0, 1 give counter =
                            // [1, 2, 0], so the row is written as ItemArray[1], ItemArray[2],
                            // ItemArray[0].
                            counter[dataGridColumn.DisplayIndex] = index;
                            index++;
                        }
                    }

                    //Setup the single row output
                    var values = new string[counter.Count(x => x != -1)];

                    //Write the data
                    index = 0;
                    foreach (var i in counter)
                    {
                        if (i != -1)
                        {
                            // A column position beyond the DataRow's fields is written as an empty
                            // string, so the number of fields stays in line with the headers.
                            values[index] = i < row.ItemArray.Length ? row.ItemArray[i].ToString() : string.Empty;
                            index++;
                        }
                    }

                    // Create the output
                    var line = string.Join(delimiter, values);

                    //Write the line
                    lines.Add(line);
                }
            }
            else
            {
                // Reads what is shown in the cells, so converters and formatting used for display
                // show up in the file. Getting rows this way may scroll the grid.
                foreach (var row in grid.GetDataGridRows())
                {
                    List<string> currentLineValues = new List<string>();
                    foreach (var col in displayOrderedColumns)
                    {
                        // Columns that are not Visible are skipped, matching the headers, which
                        // leave out Hidden and Collapsed columns.
                        if (excludeInvisibleColumns && col.Visibility != Visibility.Visible) continue;
                        //TextBlock
                        if (col.GetCellContent(row) is TextBlock txb)
                        {
                            // Only TextBlock, CheckBox and ComboBox content gives a value. Cells
                            // with other content, such as template columns, add no field, so the
                            // line can be shorter than the header.
                            currentLineValues.Add(txb.Text);
                        }
                        //CheckBox
                        if (col.GetCellContent(row) is CheckBox cb)
                        {
                            currentLineValues.Add($"{cb.IsChecked}");
                        }
                        //ComboBox
                        if (col.GetCellContent(row) is ComboBox cob)
                        {
                            currentLineValues.Add($"{cob.Text}");
                        }
                    }

                    var currentLine = string.Join(delimiter, currentLineValues);

                    lines.Add(currentLine);
                }
            }
            try
            {
                // The whole file is written in one call. If the write fails, the message is logged
                // and null is returned, as with a failed guard check.
                File.WriteAllLines(filePath, lines);
                return new FileInfo(filePath);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e.Message);
                return null;
            }
            #endregion
        }
    }
}
