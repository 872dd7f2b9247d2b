/*
 * Reads and writes row properties named by WPF binding paths, and uses that to copy one edit to
 * every selected row of a DataGrid. The path helpers split a path on dots and look each segment up
 * by reflection. They strip a trailing [key] from a segment and step from a dictionary property
 * into its value type; the value reader and the setter also read the entry for that key. A
 * DataRowView is handled by column name instead. The grid event handlers find the edited property
 * through GetBinding and write the new value to each item in SelectedItems, or move or collapse
 * the selection on key presses, and most of them log exceptions rather than throw.
 */
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using CydeVio.UserControls.MultiEditDataGridColumns;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;

namespace CydeVio.UserControls
{
    internal static class MultiEdit_DataGridExtensions
    {
        /// <summary>
        /// Resolves the PropertyInfo at the end of the column's binding path on dataItem; a column
        /// whose ColumnBinding is missing or is not a plain Binding (a MultiBinding, for example)
        /// gives null.
        /// </summary>
        internal static PropertyInfo GetColumnBindingProperty(this IDataGridColumnBindable column, object dataItem)
        {
            if (!(column?.ColumnBinding is System.Windows.Data.Binding columnBinding))
                return null;

            return dataItem.followPropertyPath_Property(columnBinding.Path.Path);
        }

        /// <summary>
        /// The column is not used; the property is found from path alone, so any path can be
        /// resolved against the row.
        /// </summary>
        internal static PropertyInfo GetPathProperty(this IDataGridColumnBindable column, object dataItem,string path)
        {
            return dataItem.followPropertyPath_Property(path);
        }

        /// <summary>
        /// Walks the path type by type without reading any values, so it follows declared property
        /// types rather than runtime ones. Example: for "Params[Width].Value" the first segment
        /// becomes "Params"; if that property is a Dictionary&lt;string, Size&gt;, the walk goes on
        /// in Size and returns its Value property. A segment that is not a public property of the
        /// current type gives null.
        /// </summary>
        internal static PropertyInfo followPropertyPath_Property(this object dataItem, string path)
        {
            Type itemType = dataItem.GetType();
            PropertyInfo property = null;
            string[] nestedProperties = path.Split('.');

            foreach (var nestedProperty in nestedProperties)
            {
                var npropertyName = nestedProperty;
                var leftIndex = npropertyName.IndexOf("[");
                var rightIndex = npropertyName.IndexOf("]");

                // Complex index based bindings not supported, accomodate at least for literal string based bindings
                if (leftIndex != -1 && rightIndex != -1 && rightIndex > leftIndex)
                {
                    // "Params[Width]" becomes "Params"; a segment with only one bracket, or with
                    // "]" before "[", is looked up unchanged.
                    npropertyName = npropertyName.Substring(0, leftIndex);
                }

                property = itemType.GetProperty(npropertyName);

                if (property == null) return null;

                itemType = property.PropertyType;
                // Only a property declared exactly as IDictionary<,> or Dictionary<,> is unwrapped
                // to its value type; other generic types, such as a List<T> behind "Items[0]",
                // stay as they are, so the next segment is looked up on the collection type
                // itself.
                if (itemType.IsGenericType)
                {
                    if (itemType.GetGenericTypeDefinition() == typeof(IDictionary<,>) || itemType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                    {
                        itemType = itemType.GetGenericArguments()[1];
                    }
                }
            }
            return property;
        }


        /// <summary>
        /// Reads the value the column shows for dataItem, walking the binding path and reading each
        /// value along the way, unlike followPropertyPath_Property which only follows types. The
        /// value is returned at the segment whose name equals the last path segment, and a path
        /// that never gets there gives null.
        /// </summary>
        internal static object GetTextColumnBindingPropertyValue(this IDataGridColumnBindable column, object dataItem)
        {
            var columnBinding = column?.ColumnBinding as System.Windows.Data.Binding;
            if (columnBinding == null) return null;
            if (dataItem == null) return null;

            Type itemType = dataItem.GetType();
            string path = columnBinding.Path.Path;
            List<string> nestedPropertyPaths = path.Split('.').ToList();

            foreach (var nestedProplertyPath in nestedPropertyPaths)
            {
                // A DataRowView, whether it is the row itself or a value reached along the path,
                // is indexed by the whole path string, not by the current segment.
                if(dataItem is DataRowView dataRowView)
                {
                    return dataRowView[path];
                }

                var npropertyName = nestedProplertyPath;
                var leftIndex = npropertyName.IndexOf("[");
                var rightIndex = npropertyName.IndexOf("]");

                //Complex index based bindings not supported, accomodate at least for literal string based bindings
                if (leftIndex != -1 && rightIndex != -1 && rightIndex > leftIndex)
                {
                    npropertyName = npropertyName.Substring(0, leftIndex);
                }

                var property = itemType.GetProperty(npropertyName);
                

                if (property != null)
                {
                    if (npropertyName == nestedPropertyPaths.LastOrDefault())
                    {
                        object clonedValue;
                        clonedValue = property.GetValue(dataItem);

                        // A Measurement is handed back through a public method named Clone found
                        // on the property's declared type, so the caller gets what Clone returns
                        // rather than the stored instance.
                        if (clonedValue is BradeLia.Maths.Units.Measurement)
                        {
                            var cloneMe = property.PropertyType.GetMethod("Clone");
                            if (cloneMe != null)
                            {
                                return cloneMe.Invoke(clonedValue, null);
                            }
                        }
                        else
                        {
                            return clonedValue;
                        }
                    }

                    // Steps into this segment's value; a null anywhere along the path ends the
                    // read with null.
                    dataItem = property?.GetValue(dataItem);

                    if (dataItem == null) return null;
                    itemType = property.PropertyType;
                    if (itemType.IsGenericType)
                    {
                        if (itemType.GetGenericTypeDefinition() == typeof(IDictionary<,>) || itemType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                        {
                            itemType = itemType.GetGenericArguments()[1];

                            // The key is the text between the brackets of the raw segment: for
                            // "Params[Width]", leftIndex is 6 and rightIndex is 12, so
                            // Substring(7, 5) gives "Width".
                            string key = nestedProplertyPath.Substring(leftIndex + 1, rightIndex - leftIndex - 1);
                            // The entry is read only for a non-blank key that the dictionary
                            // contains, and only if the value also implements the non-generic
                            // IDictionary, as Dictionary<,> does; a null entry ends the read with
                            // null.
                            if (dataItem is IDictionary dictionary && !string.IsNullOrWhiteSpace(key) && dictionary.Contains(key))
                            {
                                dataItem = dictionary[key];
                                if (dataItem == null) { return null; }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the value at the end of the column's binding path, with the same null result for a
        /// missing or non-Binding ColumnBinding as GetColumnBindingProperty.
        /// </summary>
        internal static object GetColumnBindingPropertyValue(this IDataGridColumnBindable column, object dataItem)
        {
            if (!(column?.ColumnBinding is System.Windows.Data.Binding columnBinding))
                return null;

            return dataItem.followPropertyPath_Value(columnBinding.Path.Path);
        }

        /// <summary>
        /// The column is ignored; only dataItem and path are used.
        /// </summary>
        internal static object GetPropertyValueFromPath(this IDataGridColumnBindable column, object dataItem, string path)
        {
            return dataItem.followPropertyPath_Value(path);
        }

        private static object followPropertyPath_Value(this object dataItem, string path)
        {
            if (dataItem == null) return null;
            Type itemType = dataItem.GetType();
            object item = dataItem;

            // A DataRowView is read with the whole path as its column name, and a non-null cell
            // value is returned as it is.
            if (item is DataRowView rowView)
            {
                item = rowView[path];
            }

            if (item != null)
            {
                return item;
            }

            string[] nestedPropertyPaths = path.Split('.');
            foreach (var nestedProplertyPath in nestedPropertyPaths)
            {
                var property = itemType.GetProperty(nestedProplertyPath);
                item = property?.GetValue(item);
                if (item == null) return null;
                itemType = property.PropertyType;
                
            }
            return item;
        }

        /// <summary>
        /// Sets the value of a property associated with the <paramref name="column"/> 
        /// </summary>
        /// <remarks>
        /// The <paramref name="column"/> is use to determine the property which is being
        /// set.
        /// </remarks>
        internal static void SetColumnBindingPropertyValue(this IDataGridColumnBindable column, object dataItem, object newValue)
        {
            // Only a plain Binding carries a path to write through; with any other binding
            // dataItem is left unchanged.
            if (!(column?.ColumnBinding is System.Windows.Data.Binding columnBinding))
                return;

            setColumnBindingPropertyValue(columnBinding.Path.Path, dataItem, newValue);
        }

        /// <summary>
        /// Writes newValue at the end of propertyPath, following the same bracket and dictionary
        /// rules as GetTextColumnBindingPropertyValue; an empty path does nothing, and a null value
        /// met along the path ends the call with nothing written.
        /// </summary>
        internal static void setColumnBindingPropertyValue(string propertyPath, object dataItem, object newValue)
        {
            if (string.IsNullOrEmpty(propertyPath))
                return;

            // Find the property that should contain the inner-most name
            Type itemType = dataItem.GetType();
            var nestedPropertyPaths = propertyPath.Split('.').ToList();
            foreach (var nestedProplertyPath in nestedPropertyPaths)
            {
                // A DataRowView takes the value under the whole path as a column name, with no
                // conversion here.
                if (dataItem is DataRowView dataRowView)
                {
                    dataRowView[propertyPath] = newValue;
                    return;
                }

                var npropertyName = nestedProplertyPath;
                var leftIndex = npropertyName.IndexOf("[");
                var rightIndex = npropertyName.IndexOf("]");

                // Complex index based bindings not supported, accomodate at least for literal string based bindings
                if (leftIndex != -1 && rightIndex != -1 && rightIndex > leftIndex)
                {
                    npropertyName = npropertyName.Substring(0, leftIndex);
                }

                var property = itemType.GetProperty(npropertyName);

                if (property != null)
                {
                    if (npropertyName == nestedPropertyPaths.LastOrDefault())
                    {
                        var currentStoredProperty = property.GetValue(dataItem);
                        // A string aimed at a property that currently holds a Measurement goes
                        // into DisplayValue on that instance instead of replacing it; when the
                        // declared property type has no DisplayValue property, nothing is written.
                        if (currentStoredProperty is BradeLia.Maths.Units.Measurement && newValue is string)
                        {
                            //note: this can be brittle and may not deal with all cases
                            var displayValueProperty = property.PropertyType.GetProperty("DisplayValue");
                            if (displayValueProperty != null)
                            {
                                //set the underlying display string, this works for meas, 
                                //Length, Area Volume but may not work for other subclasses
                                displayValueProperty.SetValue(currentStoredProperty, newValue);

                                //set the property to itself to trigger setters, which may
                                //have additional logic that requires a full replacement
                                property.SetValue(dataItem, currentStoredProperty);
                            }
                        }
                        else
                        {
                            // Any other value is assigned as it is; PropertyInfo.SetValue throws
                            // when its type does not fit, and callers such as UpdateSelectedRows
                            // catch that.
                            property.SetValue(dataItem, newValue);

                            
                        }

                        return;
                    }

                    dataItem = property.GetValue(dataItem);

                    if (dataItem == null) return;
                    itemType = property.PropertyType;
                    if (itemType.IsGenericType)
                    {
                        if (itemType.GetGenericTypeDefinition() == typeof(IDictionary<,>) || itemType.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                        {
                            itemType = itemType.GetGenericArguments()[1];

                            // The same key extraction as in GetTextColumnBindingPropertyValue; the
                            // entry found becomes the object the next segment is read from.
                            string key = nestedProplertyPath.Substring(leftIndex + 1, rightIndex - leftIndex - 1);
                            if (dataItem is IDictionary dictionary && !string.IsNullOrWhiteSpace(key) && dictionary.Contains(key))
                            {
                                dataItem = dictionary[key];
                                if (dataItem == null) { return; }
                            }
                        }
                    }
                }


            }
        }

        /// <summary>
        /// Takes the path from a plain Binding and writes through it; other BindingBase kinds are
        /// ignored.
        /// </summary>
        internal static void UpdateSelectedRows(this DataGrid datagrid, System.Windows.Data.BindingBase propertyBinding, object newValue)
        {
            if (!(propertyBinding is System.Windows.Data.Binding columnBinding))
                return;

            datagrid.UpdateSelectedRows(columnBinding.Path.Path, newValue);
        }

        internal static void UpdateSelectedRows(this DataGrid dataGrid, string propertyPath, object newValue)
        {
            if (dataGrid == null || string.IsNullOrEmpty(propertyPath))
            {
                return; 
            }

            // The whole loop sits in one try, so an exception on one selected item is logged and
            // the items after it are left unchanged.
            try
            {
                foreach (var item in dataGrid.SelectedItems)
                {
                    setColumnBindingPropertyValue(propertyPath, item, newValue);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to bulk update dataGrid");
            }
        }

       

        /// <summary>
        /// Converts text to targetType by calling that type's own public static TryParse(string,
        /// out T) through reflection. Examples: "42" to int gives 42 and true; "" to int? gives
        /// null and true; "abc" to int gives null and false; a type with no such method gives
        /// false. A string target always succeeds, a null string included.
        /// </summary>
        public static bool TryParse(this string stringValue, Type targetType, out object convertedValue)
        {
            if (targetType == typeof(string))
            {
                convertedValue = stringValue;
                return true;
            }

            // Handle nullable types by resetting targetType
            //   Ex: Int32? where string is null or empty
            if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                if (string.IsNullOrEmpty(stringValue))
                {
                    convertedValue = null;
                    return true;
                }
                // The TryParse signature is looked up on the underlying type, so int? becomes int
                // here.
                targetType = Nullable.GetUnderlyingType(targetType);
            }

            var TryParse = targetType.GetMethod("TryParse", new[] { typeof(string), targetType.MakeByRefType() });
            if (TryParse == null)
            {
                convertedValue = null;
                return false;
            }

            object[] parameters = { stringValue, null };
            if (!(bool)TryParse.Invoke(null, parameters))
            {
                convertedValue = null;
                return false;
            }

            // Invoke copies the out argument back into parameters[1], which is where the parsed
            // value is read from.
            convertedValue = parameters[1];
            return true;
        }

        /// <summary>
        /// Copies a committed cell edit to every selected row. A cancelled edit, a
        /// MultiEditComboBoxColumn and a column without a plain Binding are left to the grid's own
        /// handling. GetProperty is called with the whole path, so a dotted path finds nothing and
        /// the method returns.
        /// </summary>
        internal static void UpdateSelectedRows_CellEditEnding(this DataGrid dataGrid, DataGridCellEditEndingEventArgs e, Func<object, object> converter = null)
        {
            if (dataGrid == null || e == null || e.EditAction == DataGridEditAction.Cancel)
            {
                return;
            }

            try
            {
                if (e.Column is MultiEditComboBoxColumn)
                {
                    // Non/Known edge case - combobox columns work fine without adding additional support
                    return;
                }


                var row = e.Row;
                var binding = e.Column.GetBinding();
                if (binding == null)
                    return;

                string propertyPath = binding.Path.Path;
                PropertyInfo property = row.Item.GetType().GetProperty(propertyPath);

                if (property == null)
                    return;

                // CellEditEnding is raised before the edit is committed, so the value is read from
                // the editing element; an element of none of the kinds below leaves it null.
                object newValue = null;

                // Example if a type Text column
                if (e.EditingElement is TextBox textBox)
                    newValue = textBox.Text;

                // Example if a type CheckBox column
                if (e.EditingElement is CheckBox checkbox)
                    newValue = checkbox.IsChecked;

                // Example if a type ComboBox column
                if (e.EditingElement is ComboBox comboBox)
                {
                    // With a SelectedValuePath set, the combo box's SelectedValue is the value to
                    // copy; otherwise the selected item itself is.
                    var useSelectedValueAsValue = !string.IsNullOrEmpty(comboBox.SelectedValuePath);

                    newValue = !useSelectedValueAsValue ? comboBox.SelectedItem : comboBox.SelectedValue;
                }


                //Example if a type property on a Custom User Control
                if(e.EditingElement is ContentPresenter content)
                {
                    // For a template column the value is read from the presenter's Content, using
                    // the PropertyInfo found on the row item's type.
                    newValue = property.GetValue(content.Content);
                }


                // Conversion order: the caller's converter, then the binding's ConvertBack, then a
                // string, an enum or an assignable value as it is. If all of these give null,
                // TryParse on the text is tried next. A value that still cannot be converted is
                // not written to any row.
                object convertedValue = converter != null ? converter(newValue) :
                        binding.Converter != null ? binding.Converter.ConvertBack(newValue, property.PropertyType,
                            binding.ConverterParameter, binding.ConverterCulture)
                        : property.PropertyType == typeof(string) ? newValue?.ToString() :
                        property.PropertyType.IsEnum ? newValue :
                        (property.PropertyType.IsAssignableFrom(newValue?.GetType()))
                            ? newValue
                            : null;

                // Example: for an int property edited to "12", there is no converter and the
                // string, enum and assignable checks all fail, so convertedValue is null and
                // TryParse then gives 12. With "" and an int property TryParse fails and no row
                // changes; with an int? property it gives null, which is written to every selected
                // row.
                if (convertedValue == null && newValue != null)
                {
                    if (!newValue.ToString().TryParse(property.PropertyType, out convertedValue))
                        return;
                }

                if (convertedValue == null)
                {
                    var clonedRowValue = newValue?.GetType().GetProperty(property.Name)?.GetValue(newValue);
                }

                // The PropertyInfo comes from the edited row's type, so each selected item, the
                // edited one included, must be of a type it can be set on; a SetValue failure is
                // logged and stops the remaining writes.
                foreach (var selectedItem in dataGrid.SelectedItems)
                {
                    property.SetValue(selectedItem, convertedValue);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to bulk update dataGrid");
            }
        }


        /// <summary>
        /// Handles left clicks so that clicking inside the current selection edits or toggles the
        /// selected rows instead of reselecting a single row. Clicks made while Shift, Ctrl or Alt
        /// is held are left to the grid's normal selection handling.
        /// </summary>
        internal static void UpdateSelectedRows_LeftMousePreviewMouseDown(this DataGrid dataGrid, MouseButtonEventArgs e)
        {
            if (dataGrid == null)
            {
                return;
            }

            try
            {
                if (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.LeftAlt) || 
                    Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.RightCtrl) || Keyboard.IsKeyDown(Key.RightAlt))
                    return;

                DataGridCell cell = (e.OriginalSource as DependencyObject).FindParent<DataGridCell>();
                if (cell == null) { return; }

                var column = cell?.Column;
                var isTemplateColumn = column is DataGridTemplateColumn;
                

                //If the user clicked a cell in a row that is currently selected 
                //take control of selection, since 'default' seems to pick the 
                //last item selected when you hold down shift.
                DataGridCellInfo cellInfo = new DataGridCellInfo(cell);
                var dataGridRow = (e.OriginalSource as DependencyObject)
                    .FindParent<DataGridRow>();
                System.Windows.Data.Binding binding = column.GetBinding();

                // Template columns go on without a binding; any other column needs one, and its
                // row item must have a public property named by the whole binding path.
                if(binding == null && !isTemplateColumn)
                    return;

                PropertyInfo propertyInfo = binding != null ? dataGridRow.Item.GetType()
                    .GetProperty(binding?.Path?.Path) : default;
                if (propertyInfo is null && !isTemplateColumn) { return; };

                // A bool property is toggled. On a selected cell every selected item is set to the
                // opposite of the clicked row's value, not each to the opposite of its own: if the
                // clicked row is true, all selected rows become false. The edit is then committed
                // and the click marked handled so the selection stays. On an unselected cell only
                // that row flips, and the click still goes to the grid so it can select the row.
                if (propertyInfo?.GetValue(dataGridRow.Item) is bool { } isChecked)
                {
                    if (cell.IsSelected)
                    {
                        foreach (var item in dataGrid.SelectedItems)
                        {
                            propertyInfo.SetValue(item, !isChecked);
                        }
                        dataGrid.CommitEdit();
                        e.Handled = true;
                        return;
                    }
                    else if(!cell.IsSelected)
                    {
                        propertyInfo.SetValue(dataGridRow.Item, !isChecked);
                        return;
                    }
                }
                // On a selected, editable cell the click is marked handled so the grid keeps the
                // multi-row selection: a click on the current cell starts editing as a normal
                // click would, and a click on another selected cell only moves CurrentCell there.
                if (cell.IsSelected && !cell.IsReadOnly)
                {
                    // A click on the button named by MultiEditTextBoxColumn.CancelEditsButtonName
                    // is left unhandled so that button receives it.
                    var clickedButton = e.FindClickedParent<Button>();
                    if (clickedButton is not null && clickedButton.Name == MultiEditTextBoxColumn.CancelEditsButtonName) //Column-based approach to hitting Revert
                    { return; }

                    if (cellInfo == dataGrid.CurrentCell)
                    {
                        dataGrid.emulateTypicalCellBehavior(e, cell);
                    }
                    else
                    {
                        dataGrid.CurrentCell = cellInfo;
                    }
                    e.Handled = true;
                }

                // So that the combobox doesn't stay open when other cells are selected
                if (!cell.IsSelected
                    || e.FindClickedParent<ComboBox>() == null)
                {
                    // Runs when the cell is unselected or the click was not inside a combo box,
                    // and closes every open drop-down in the grid's rows.
                    var openComboboxes = dataGrid.GetDataGridRows(false)
                        .SelectMany(x => x.FindVisualChildren<ComboBox>()
                        .Where(x => x.IsDropDownOpen))
                        .ToList();

                    if (openComboboxes.Any())
                    {
                        openComboboxes.ForEach(x => x.IsDropDownOpen = false);
                    }
                }


            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Failed to bulk update dataGrid");
            }
        }

        /// <summary>
        /// Stands in for what the grid would do with the click that the caller marks handled: it
        /// starts editing the current cell, toggles a clicked combo box's drop-down and replays the
        /// click into a clicked text box.
        /// </summary>
        private static void emulateTypicalCellBehavior(this DataGrid dataGrid, MouseButtonEventArgs e, DataGridCell clickedCell)
        {
            //Emulate typical cell behaviors
            dataGrid.BeginEdit();

            //Toggle combobox open
            ComboBox combobox = e.FindClickedParent<ComboBox>();
            if (combobox != null)
            {
                combobox.IsDropDownOpen = !combobox.IsDropDownOpen;
            }

            //Put focus back to textbox
            TextBox textbox = e.FindClickedParent<TextBox>();
            if (textbox != null)
            {
                // TextBoxBase.OnMouseDown is non-public, so it is reached by reflection and called
                // with a new left-button event carrying the original routed event; the text box
                // then handles a click it would otherwise miss once the original event is marked
                // handled.
                MethodInfo OnMouseDown = typeof(System.Windows.Controls.Primitives.TextBoxBase).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance);
                MouseButtonEventArgs newEvent = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Left);
                newEvent.RoutedEvent = e.RoutedEvent;
                OnMouseDown.Invoke(textbox, new object[] { newEvent });
            }
        }

        /// <summary>
        /// Picks the binding that names the edited property, and the first match wins: a text
        /// column's Binding, a check box column's Binding, a combo box column's SelectedItemBinding
        /// and then its SelectedValueBinding, and last the ClipboardContentBinding of any column. A
        /// binding that is not a plain Binding, or no binding at all, gives null.
        /// </summary>
        internal static System.Windows.Data.Binding GetBinding(this DataGridColumn column)
        {
            var binding
                = (column as DataGridTextColumn)?.Binding as System.Windows.Data.Binding
                ?? (column as DataGridCheckBoxColumn)?.Binding as System.Windows.Data.Binding
                ?? (column as DataGridComboBoxColumn)?.SelectedItemBinding as System.Windows.Data.Binding
                ?? (column as DataGridComboBoxColumn)?.SelectedValueBinding as System.Windows.Data.Binding
                ?? column?.ClipboardContentBinding as System.Windows.Data.Binding;

            return binding;
        }

        /// <summary>
        /// Key handling for editors inside a grid with more than one selected row; with a single
        /// selection the keys pass through untouched.
        /// </summary>
        internal static void UpdateSelectedRows_KeyDown(this DependencyObject sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DataGrid dataGrid = sender?.FindParent<DataGrid>();
                if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                {
                    // Escape abandons the edit and collapses the selection to the row holding the
                    // sender, so the next edit touches only that row.
                    dataGrid.CancelEdit();
                    var item = sender.FindParent<DataGridRow>().Item;
                    dataGrid.SelectedItem = item;
                    e.Handled = true;
                }
            }

            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                try
                {
                    DataGrid dataGrid = sender?.FindParent<DataGrid>();
                    if (dataGrid != null && dataGrid.SelectedItems.Count > 1)
                    {
                        // Return or Tab commits the edit first, then moves CurrentCell to the cell
                        // that GetNextCellInSelection picks from the row index and key; the key is
                        // marked handled so the grid does not also move on its own.
                        dataGrid.CommitEdit();

                        var row = sender.FindParent<DataGridRow>();
                        int rowIndex = row.GetIndex();

                        DataGridCellInfo dataGridCellInfo = dataGrid.GetNextCellInSelection(rowIndex, e.Key);
                        e.Handled = true;
                        dataGrid.CurrentCell = dataGridCellInfo;
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
    }
}
