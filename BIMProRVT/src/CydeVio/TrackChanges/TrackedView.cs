/*
 * Shows a TrackedTable as a grid of editable cells and can copy one edit to many rows. Each time a
 * DataView over a TrackedTable is bound, BuildOutListViewGridView clears and rebuilds the
 * GridView. It picks a checkbox, combo box or text cell for each column and records every built
 * column in DataListViewColumns. AddorBuildColumn can later put a recorded column back, while
 * RemoveColumn only takes it off the grid. Every cell sits in a border bound to that column's
 * TrackedItem, and its control takes clicks only while its row is selected. When UpdateAllSelected
 * is set, a committed edit is written to the same column of every selected row whose item is
 * editable.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ObroLix.BRADELIA.WPF.Controls;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// Used in the ViewChanges window. Same as a DataListView but with expanded functionality to allow BIM Pro users to track, highlight, and approve good changes.
    /// </summary>
    internal class TrackedView : DataListView, IDisposable
    {
        /// <summary>
        /// Holds the last TrackedTable that was bound; a source of any other kind leaves the
        /// earlier table in place, and it stays null until a TrackedTable is first bound.
        /// </summary>
        private TrackedTable BoundTrackedTable { get; set; }

        public override void BuildOutListViewGridView(IEnumerable newValue)
        {
            // The existing GridView is reused and emptied, so rebinding never stacks columns. A
            // source that is not a DataView over a TrackedTable ends up with an empty grid.
            var grid = (GridView)View ?? new GridView();
            grid.Columns.Clear();

            if (newValue is DataView dv && dv.Table is TrackedTable table)
            {
                BoundTrackedTable = table;

                foreach (DataColumn col in BoundTrackedTable.Columns)
                {
                    var colName = col.ColumnName;

                    // Columns marked this way get no grid column and are not recorded, so
                    // AddorBuildColumn never builds them either.
                    if (colName.Contains("#HIDE#")) continue;

                    var displayName = col.Caption ?? colName;

                    // A column becomes a checkbox only when every row holds a TrackedItem whose
                    // value is DBNull, "True" or "False". One null cell or one other value makes
                    // it a text or combo column. A table with zero rows makes no checkbox column.
                    var isCheckboxColumn = BoundTrackedTable.Rows.Count > 0 && BoundTrackedTable.AsEnumerable().Select(x => x.Field<TrackedItem>(colName))
                        .All(
                            x => x != null && (
                                     x.Value == DBNull.Value
                                     || x.ToString().Equals("True")
                                     || x.ToString().Equals("False")));

                    // The checkbox test below wins over the combo registration: a registered
                    // column whose values are all "True" or "False" still becomes a checkbox. Text
                    // is the fallback for everything else.
                    var isComboBoxColumn = ComboBoxColumnInfos.ContainsKey(colName);

                    var column = isCheckboxColumn
                        ? BuildCheckBoxColumn(colName, displayName)
                        : isComboBoxColumn
                            ? BuildComboBoxColumn(colName, displayName, ComboBoxColumnInfos[colName]) : BuildTextColumn(colName, displayName);

                    grid.Columns.Add(column);

                    // Since we are enumerating on all the columns, this will ensure that we store the default settings for when we need to recreate them via AddorBuildColumn
                    var existingColumn = DataListViewColumns.Where(x => x.Equals(colName)).FirstOrDefault();
                    if (existingColumn != null)
                        DataListViewColumns.Remove(existingColumn);
                    DataListViewColumns.Add(column);
                }
            }
            View = grid;
        }

        #region Create Different UI Elements
        /// <summary>
        /// Builds the cell template for a boolean column, with IsChecked bound two-way to the
        /// TrackedItem's Value in that column.
        /// </summary>
        public override DataListViewColumn BuildCheckBoxColumn(string colName, string displayName)
        {
            var column = new DataListViewColumn(colName, this);

            // Checkbox
            var checkBoxFactory = new FrameworkElementFactory(typeof(CheckBox));
            checkBoxFactory.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkBoxFactory.SetValue(MarginProperty, new Thickness(0, 3, 0, 3));
            checkBoxFactory.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            // While the row is not selected the checkbox ignores the mouse, so a first click falls
            // through to the row and selects it instead of toggling the value.
            checkBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            checkBoxFactory.SetBinding(
                CheckBox.IsCheckedProperty,
                new Binding($"{colName}.Value") { Mode = BindingMode.TwoWay });
            // Click fires only when the user toggles the box, not when the binding loads a value,
            // so only a real toggle is copied to the other selected rows.
            checkBoxFactory.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                // Any state other than true, including an indeterminate null, goes to the
                // unchecked handler.
                if (((CheckBox)sender).IsChecked == true) checkbox_Checked(sender, e, colName);
                else checkbox_UnChecked(sender, e, colName);
            }));

            // Border
            var borderFactory = buildBorderFactory(colName);
            borderFactory.AppendChild(checkBoxFactory);


            // Cell Template
            column.CellTemplate = new DataTemplate { VisualTree = borderFactory };
            return column;
        }
        /// <summary>
        /// In update-all mode, sets Value to true in this column for every selected row. The
        /// clicked row is normally among them, because hit testing needs selection. For example,
        /// with three rows selected and one of them read-only, the two editable cells become true.
        /// </summary>
        private void checkbox_Checked(object sender, RoutedEventArgs e, string column)
        {
            if (UpdateAllSelected)
            {
                var changedRows = SelectedItems?.Cast<DataRowView>().Select(x => x.Row as TrackedRow);
                if (changedRows != null)
                {
                    foreach (var row in changedRows)
                    {
                        var cell = row.Tracked_GetTrackedItemByColumn(column);
                        // A null cell means the row has no tracked item for this column; such rows
                        // and read-only items are skipped.
                        if (cell != null && cell.IsEditable)
                            row.Tracked_GetTrackedItemByColumn(column).Value = true;
                    }
                }
            }
        }
        /// <summary>
        /// Mirror of checkbox_Checked: in update-all mode it writes false to the editable cells of
        /// this column in all selected rows.
        /// </summary>
        private void checkbox_UnChecked(object sender, RoutedEventArgs e, string column)
        {
            if (UpdateAllSelected)
            {
                var changedRows = SelectedItems?.Cast<DataRowView>().Select(x => x.Row as TrackedRow);
                if (changedRows != null)
                {
                    foreach (var row in changedRows)
                    {
                        var cell = row.Tracked_GetTrackedItemByColumn(column);
                        if (cell != null && cell.IsEditable)
                            row.Tracked_GetTrackedItemByColumn(column).Value = false;
                    }
                }
            }
        }

        /// <summary>
        /// Every cell in the column shares the ItemsSource and the value and display paths from
        /// comboBoxInfo. The bound Value is matched against SelectedValuePath, not against the item
        /// itself.
        /// </summary>
        public override DataListViewColumn BuildComboBoxColumn(string colName, string displayName, IComboBoxColumnInfo comboBoxInfo)
        {
            var column = new DataListViewColumn(colName, this);

            // ComboBox
            var comboBoxFactory = new FrameworkElementFactory(typeof(ComboBox));
            comboBoxFactory.SetValue(BorderThicknessProperty, new Thickness(1));
            comboBoxFactory.SetValue(PaddingProperty, new Thickness(8, 3, 8, 3));
            // Typing while the box is focused jumps to the first entry whose text matches,
            // ignoring case.
            comboBoxFactory.SetValue(IsTextSearchEnabledProperty, true);
            comboBoxFactory.SetValue(IsTextSearchCaseSensitiveProperty, false);
            comboBoxFactory.SetValue(ComboBox.SelectedValuePathProperty, comboBoxInfo.SelectedValuePath);
            comboBoxFactory.SetValue(ComboBox.DisplayMemberPathProperty, comboBoxInfo.DisplayMemberPath);
            comboBoxFactory.SetValue(ItemsControl.ItemsSourceProperty, comboBoxInfo.ItemsSource);
            comboBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            comboBoxFactory.SetBinding(
                ComboBox.SelectedValueProperty,
                new Binding($"{colName}.Value") { Mode = BindingMode.TwoWay });
            comboBoxFactory.AddHandler(LoadedEvent, new RoutedEventHandler(comboBox_Loaded));
            // SelectionChanged also fires when the binding sets the first value. In update-all
            // mode only a choice the user makes, in the open list or from the keyboard, is copied
            // to the other selected rows.
            comboBoxFactory.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler((sender, e) => comboBox_SelectionChanged(sender, e, colName)));

            // Border
            var borderFactory = buildBorderFactory(colName);
            borderFactory.AppendChild(comboBoxFactory);

            //cell template
            column.CellTemplate = new DataTemplate { VisualTree = borderFactory };
            return column;
        }
        private void comboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Digs through the default ComboBox template by part name to clear the toggle button's
            // background, so the CellColor of the surrounding border shows through. If a template
            // lacks either part, the method returns and the look is unchanged.
            var comboBox = sender as ComboBox;

            // Access the ToggleButton within the ComboBox's template
            if (!(comboBox.Template.FindName("toggleButton", comboBox) is ToggleButton toggleButton)) return;

            // Access the Border within the ToggleButton's template
            if (!(toggleButton.Template.FindName("templateRoot", toggleButton) is Border border)) return;

            // Apply your custom background
            border.Background = Brushes.Transparent;
        }
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e, string column)
        {
            var comboBox = sender as ComboBox;
            if (UpdateAllSelected && (comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin))
            {
                var changedRows = SelectedItems?.Cast<DataRowView>().Select(x => x.Row as TrackedRow);
                if (changedRows != null)
                {
                    foreach (var row in changedRows)
                    {
                        var cell = row.Tracked_GetTrackedItemByColumn(column);
                        if (cell != null && cell.IsEditable)
                            row.Tracked_GetTrackedItemByColumn(column).Value = comboBox.SelectedValue;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the cell template for free-text columns; the text box itself also binds its
        /// background to CellColor so the colour fills the editing area.
        /// </summary>
        public override DataListViewColumn BuildTextColumn(string colName, string displayName)
        {
            var column = new DataListViewColumn(colName, this);

            // TextBox
            var textBoxFactory = new FrameworkElementFactory(typeof(TextBox));
            textBoxFactory.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Center);
            textBoxFactory.SetValue(BorderThicknessProperty, new Thickness(0));
            textBoxFactory.SetValue(PaddingProperty, new Thickness(8, 3, 8, 3));
            textBoxFactory.SetValue(ForegroundProperty, Brushes.Black);
            textBoxFactory.SetBinding(BackgroundProperty, new Binding($"{colName}.{nameof(TrackedItem.CellColor)}"));
            textBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            textBoxFactory.SetBinding(TextBox.TextProperty,
                new Binding($"{colName}.Value") { Mode = BindingMode.TwoWay });
            // GotFocus captures the starting text. LostFocus and Enter commit it to the other
            // selected rows, and Escape restores the captured text.
            textBoxFactory.AddHandler(GotFocusEvent, new RoutedEventHandler((sender, e) => textBox_GotFocus(sender, e)));
            textBoxFactory.AddHandler(LostFocusEvent, new RoutedEventHandler((sender, e) => textBox_LostFocus(sender, e, colName)));
            textBoxFactory.AddHandler(KeyUpEvent, new KeyEventHandler((sender, e) => textBox_KeyUp(sender, e, colName)));

            // Border
            var borderFactory = buildBorderFactory(colName);
            borderFactory.AppendChild(textBoxFactory);

            //cell template
            column.CellTemplate = new DataTemplate { VisualTree = borderFactory };
            return column;
        }
        /// <summary>
        /// One value shared by every text cell in the view: the text of the box that last got
        /// focus, or the text last committed. A commit happens only when the current text differs
        /// from it.
        /// </summary>
        private string gotFocusText { get; set; }
        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as TextBox;
            gotFocusText = textBox.Text;
            // Puts the caret at the end without selecting anything, so typing appends rather than
            // replaces.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;
        }
        private void textBox_LostFocus(object sender, RoutedEventArgs e, string column)
        {
            var textBox = sender as TextBox;
            // Example: the box held "A" on focus and the user typed "B". On leaving, every
            // selected editable row gets "B" in this column. If the text is still "A", or
            // update-all is off, nothing is copied.
            if (textBox.Text != gotFocusText && UpdateAllSelected)
            {
                var changedRows = SelectedItems?.Cast<DataRowView>().Select(x => x.Row as TrackedRow);
                if (changedRows != null)
                    foreach (var row in changedRows)
                    {
                        var cell = row.Tracked_GetTrackedItemByColumn(column);
                        if (cell != null && cell.IsEditable)
                        {
                            cell.Value = textBox.Text;
                            // Moving the baseline to the committed text stops the LostFocus that
                            // follows an Enter commit from writing the same value again.
                            gotFocusText = textBox.Text;
                        }
                    }
            }
        }
        /// <summary>
        /// Enter commits exactly as LostFocus does, and Escape throws away the typing since focus
        /// by restoring the captured text. Other keys are ignored here.
        /// </summary>
        private void textBox_KeyUp(object sender, KeyEventArgs e, string column)
        {
            var textBox = sender as TextBox;
            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (textBox.Text != gotFocusText && UpdateAllSelected)
                {
                    var changedRows = SelectedItems?.Cast<DataRowView>().Select(x => x.Row as TrackedRow);
                    if (changedRows != null)
                        foreach (var row in changedRows)
                        {
                            var cell = row.Tracked_GetTrackedItemByColumn(column);
                            if (cell != null && cell.IsEditable)
                            {
                                cell.Value = textBox.Text;
                                gotFocusText = textBox.Text;
                            }
                        }
                }
            }
            else if (e.Key == Key.Escape)
            {
                textBox.Text = gotFocusText;
                // Keeps the caret at the end of the restored text, as on focus.
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionLength = 0;
            }
        }


        private Binding buildIsRowSelectedBinding()
        {
            // Binds to IsSelected of the ListViewItem that hosts the cell, which is how each
            // control is made clickable only on selected rows.
            return new Binding("IsSelected") { RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(ListViewItem) } };
        }
        private FrameworkElementFactory buildBorderFactory(string colName)
        {
            // Border
            var borderFactory = new FrameworkElementFactory(typeof(Border));
            // File this border 100% of the space in the cell
            borderFactory.SetValue(MarginProperty, new Thickness(-6, 0, -6, 0));
            // IsEditable drives IsEnabled, so a read-only item disables the control inside.
            // Opacity comes from the item, and the tooltip shows the item's PreviousValue.
            borderFactory.SetValue(Border.BorderBrushProperty, Brushes.Black);
            borderFactory.SetBinding(Border.BackgroundProperty, new Binding($"{colName}.{nameof(TrackedItem.CellColor)}"));
            borderFactory.SetBinding(IsEnabledProperty, new Binding($"{colName}.{nameof(TrackedItem.IsEditable)}"));
            borderFactory.SetBinding(OpacityProperty, new Binding($"{colName}.{nameof(TrackedItem.Opacity)}"));
            borderFactory.SetBinding(ToolTipProperty, new Binding($"{colName}.{nameof(TrackedItem.PreviousValue)}"));

            return borderFactory;
        }

        #endregion

        #region AddColumns

        /// <summary>
        /// Does nothing unless a table is bound, it has tracked rows and it contains the column, or
        /// when the column is already on the grid. A column recorded earlier is re-added as that
        /// same instance, keeping its template. Otherwise a new column is built with the same type
        /// rule as BuildOutListViewGridView and then recorded.
        /// </summary>
        public virtual void AddorBuildColumn(string columnName)
        {
            if (BoundTrackedTable != null
                && BoundTrackedTable.Tracked_Rows.Any()
                && BoundTrackedTable.Columns.Contains(columnName))
            {
                var grid = GridView ?? new GridView();

                var hasColumn = grid.Columns
                    .Cast<DataListViewColumn>()
                    .Any(x => x.ColName == columnName);

                var existingColumn = DataListViewColumns
                    .Where(x => x.ColName == columnName)
                    .FirstOrDefault();

                if (!hasColumn)
                {
                    if (existingColumn != null)
                    {
                        // This is a column that was previously removed from the UI, but does still exist in the data. We can just add it back
                        grid.Columns.Add(existingColumn);
                        return;
                    }

                    // Otherwise, we can build a new column for a new divergent roundTrip  retry item
                    if (!columnName.Contains("#HIDE#"))
                    {
                        // The header here uses the raw column name, not the column's Caption.
                        var displayName = columnName;

                        var isCheckboxColumn = BoundTrackedTable.AsEnumerable().Select(x => x.Field<TrackedItem>(columnName))
                            .All(
                                x => x != null && (
                                         x.Value == DBNull.Value
                                         || x.ToString().Equals("True")
                                         || x.ToString().Equals("False")));

                        var isComboBoxColumn = ComboBoxColumnInfos.ContainsKey(columnName);

                        var column = isCheckboxColumn
                            ? BuildCheckBoxColumn(columnName, displayName)
                            : isComboBoxColumn
                                ? BuildComboBoxColumn(columnName, displayName, ComboBoxColumnInfos[columnName]) :
                                BuildTextColumn(columnName, displayName);

                        grid.Columns.Add(column);
                        DataListViewColumns.Add(column);
                    }
                }
            }
        }
        /// <summary>
        /// Takes the column off the grid only; its entry in DataListViewColumns stays, so
        /// AddorBuildColumn can restore it. An unknown name, or no grid, changes nothing.
        /// </summary>
        public virtual void RemoveColumn(string columnName)
        {
            if (GridView != null)
            {
                var existingColumn = GridView.Columns
                    .Cast<DataListViewColumn>()
                    .Where(x => x.ColName == columnName)
                    .FirstOrDefault();

                if (existingColumn != null)
                    GridView.Columns.Remove(existingColumn);
            }
        }


        #endregion

        #region Dispose

        /// <summary>
        /// Disposes the table this view last bound, so that table must not be used after the view
        /// is disposed.
        /// </summary>
        public void Dispose()
        {
            BoundTrackedTable.Dispose();
        }

        #endregion

    }
}
