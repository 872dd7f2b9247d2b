/*
 * Displays a DataView as an editable grid. When ItemsSource changes and AutoGenerateColumns is
 * true, BuildOutListViewGridView creates one GridView column for each DataTable column, either in
 * ColumnMap order or in table order. Each cell is a check box, a combo box or a text box, chosen
 * from the column's data and wrapped in a border. A cell can only be hit while its row is
 * selected. When UpdateAllSelected is true, an edit in one cell is written with DataRow.SetField
 * to the same column of every selected row. The text handlers share one remembered value,
 * gotFocusText, both to detect changes and to undo with Escape.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Input;
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows.Documents;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// A ListView whose items are expected to be DataRowView objects from a DataView; every edit
    /// handler casts each selected item to DataRowView.
    /// </summary>
    class DataListView : ListView
    {
        #region dependency properties

        /// <summary>
        /// Defaults to true, so columns are rebuilt on every ItemsSource change unless this is set
        /// to false.
        /// </summary>
        public static readonly DependencyProperty AutoGenerateColumnsProperty =
            DependencyProperty.Register("AutoGenerateColumns", typeof(bool), typeof(DataListView), new PropertyMetadata(true));

        /// <summary>
        /// Defaults to true; when false, each cell edit reaches only its own row, through that
        /// cell's binding.
        /// </summary>
        public static readonly DependencyProperty UpdateAllSelectedProperty =
            DependencyProperty.Register("UpdateAllSelected", typeof(bool), typeof(DataListView), new PropertyMetadata(true));

        public bool AutoGenerateColumns
        {
            get { return (bool)GetValue(AutoGenerateColumnsProperty); }
            set { SetValue(AutoGenerateColumnsProperty, value); }
        }

        public bool UpdateAllSelected
        {
            get { return (bool)GetValue(UpdateAllSelectedProperty); }
            set { SetValue(UpdateAllSelectedProperty, value); }
        }

        #endregion

        #region public properties

        /// <summary>
        /// Created in OnInitialized with this control, so it is null before initialization.
        /// </summary>
        public DataTableFilter DataTableFilter { get; set; }

        public System.Windows.Controls.GridView GridView
        {
            // Null when View is null or is some other ViewBase.
            get { return View as System.Windows.Controls.GridView; }
        }

        /// <summary>
        /// Header of the column last clicked for sorting; DataListViewColumn uses it to move the
        /// arrow and the extra header width from one header to another.
        /// </summary>
        public GridViewColumnHeader CurrentSortedColumn { get; set; } = null;

        /// <summary>
        /// When non-empty, it selects and orders the generated columns and can make some of them
        /// read-only.
        /// </summary>
        public List<ColumnMapItem> ColumnMap { get; set; } = new List<ColumnMapItem>();

        /// <summary>
        /// Keyed by DataColumn name; an entry turns that column into a combo box column unless the
        /// column's data looks boolean.
        /// </summary>
        public Dictionary<string, CydeVio.IComboBoxColumnInfo> ComboBoxColumnInfos { get; set; } = new Dictionary<string, CydeVio.IComboBoxColumnInfo>();

        /// <summary>
        /// Cleared and refilled together with the GridView's columns on each
        /// BuildOutListViewGridView call.
        /// </summary>
        public List<DataListViewColumn> DataListViewColumns { get; set; } = new List<DataListViewColumn>();

        public IEnumerable<DataListViewColumn> Columns
        {
            get
            {
                // Every column must be a DataListViewColumn or enumeration throws
                // InvalidCastException; the result is null when View is null.
                var gridView = (GridView)View;
                return gridView?.Columns.Cast<DataListViewColumn>();
            }
        }

        #endregion

        #region public constructor

        public DataListView()
        {

        }

        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Replaces any item container style set before initialization. Content is stretched so
            // the cell borders fill the row, and each ListViewItem's IsSelected is bound two way
            // to the Row.Selected path of its item.
            this.ItemContainerStyle = new Style
            {
                TargetType = typeof(ListViewItem),
                Setters =
                {
                    new Setter(Control.HorizontalContentAlignmentProperty, HorizontalAlignment.Stretch),
                    new Setter(Control.VerticalAlignmentProperty, VerticalAlignment.Stretch),
                    new Setter(Control.MarginProperty, new Thickness(0,0,0,0)),
                    new Setter(ListBoxItem.IsSelectedProperty, new Binding { Path = new PropertyPath("Row.Selected"), Mode = BindingMode.TwoWay })
                }
            };

            this.DataTableFilter = new DataTableFilter(this);
        }

        /// <summary>
        /// Columns are regenerated only when AutoGenerateColumns is true; otherwise the existing
        /// GridView is kept as it is.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (this.AutoGenerateColumns)
                BuildOutListViewGridView(newValue);
        }

        #region populate grdiview columns

        public virtual void BuildOutListViewGridView(IEnumerable newValue)
        {
            // Reusing the current GridView keeps its other settings; a new one is made only if
            // View is not a GridView.
            var gridView = View as GridView ?? new GridView();
            // Clearing both lists first keeps them in step. A source that is not a DataView with a
            // table ends up with an empty GridView.
            gridView.Columns.Clear();
            DataListViewColumns.Clear();

            var dataView = newValue as DataView;

            if (dataView is DataView)
            {

                var dataTable = dataView.Table;

                if (dataTable != null)
                {
                    // Example: a ColumnMap listing "B" then "A", over a table with columns A, B
                    // and C, yields columns B then A. C is left out, and a map entry that names no
                    // table column is skipped.
                    if (ColumnMap?.Any() == true)
                    {
                        foreach (ColumnMapItem columnMapItem in ColumnMap)
                        {
                            var column = dataTable.Columns.Cast<DataColumn>().FirstOrDefault(x => x.ColumnName == columnMapItem.ColumnName);
                            if (column != null)
                                buildListViewColumn(gridView, dataTable, column, columnMapItem);
                        }
                    }
                    else
                    {
                        // With no map, every table column appears, in table order.
                        foreach (DataColumn col in dataTable.Columns)
                            buildListViewColumn(gridView, dataTable, col);
                    }
                }
            }

            View = gridView;
        }

        /// <summary>
        /// Picks the kind of column and adds the same column object to both the GridView and
        /// DataListViewColumns.
        /// </summary>
        private void buildListViewColumn(System.Windows.Controls.GridView gridView, DataTable table, DataColumn col, ColumnMapItem mapItem = null)
        {

            // The header falls back from the map's header to the DataColumn caption and then to
            // the name; DataColumn.Caption returns the column name when no caption was set.
            string colName = col.ColumnName,
                   displayName = mapItem?.ColumnHeader ?? col.Caption ?? colName;

            DataListViewColumn wpfCol = null;

            // Only a map entry with IsEditable false gives a read-only column. With no map entry
            // the comparison is false, so unmapped columns stay editable.
            if (mapItem?.IsEditable == false)
            {
                wpfCol = new DataListViewColumn(mapItem, this);
            }
            else
            {
                // A column counts as boolean only if the table has rows and every row is DBNull,
                // "True" or "False", so an all-null column also becomes a checkbox column.
                // Because this check runs before the combo-box lookup, a boolean-looking column
                // never gets a combo box, even when ComboBoxColumnInfos has an entry for it.
                bool dataColumnIsFalseTrue = table.Rows.Count > 0 && table.AsEnumerable().All(x => x[colName] == DBNull.Value ||
                                                                           x[colName]?.ToString() == "True" ||
                                                                           x[colName]?.ToString() == "False");

                bool dataColumnNeedsComboBox = this.ComboBoxColumnInfos.ContainsKey(colName);

                // Example: a column holding "True", DBNull and "False" becomes a check box. A text
                // column named in ComboBoxColumnInfos becomes a combo box. Anything else,
                // including every column of an empty table, becomes a text box.
                wpfCol = dataColumnIsFalseTrue ? this.BuildCheckBoxColumn(colName, displayName) :
                         dataColumnNeedsComboBox ? this.BuildComboBoxColumn(colName, displayName, this.ComboBoxColumnInfos[colName]) :
                                                   this.BuildTextColumn(colName, displayName);
            }

            gridView.Columns.Add(wpfCol);
            DataListViewColumns.Add(wpfCol);
        }


        /// <summary>
        /// Virtual, like the other Build methods, so a subclass can change how one kind of column
        /// looks.
        /// </summary>
        public virtual DataListViewColumn BuildCheckBoxColumn(string colName, string displayName)
        {
            var col = new DataListViewColumn(colName, this, displayName);

            var checkboxFactory = new FrameworkElementFactory(typeof(CheckBox));
            checkboxFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            checkboxFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(0, 3, 0, 3));
            checkboxFactory.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            // Hit-testing follows the row's IsSelected, so a click on an unselected row passes
            // through the cell to the row and selects it first; the combo and text cells use the
            // same binding.
            checkboxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            // PropertyChanged writes the toggle to the clicked row at once; the Click handler then
            // writes it to the rest of the selection.
            checkboxFactory.SetBinding(CheckBox.IsCheckedProperty, new Binding(colName) { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // Click fires only when the user toggles the box, not when a binding updates IsChecked,
            // so only a real toggle is pushed to the other selected rows.
            checkboxFactory.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler((sender, e) =>
            {
                // IsChecked can be null for a three-state box; anything other than true is handled
                // as unchecked.
                if (((CheckBox)sender).IsChecked == true) checkbox_Checked(sender, e, colName);
                else checkbox_UnChecked(sender, e, colName);
            }));

            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(checkboxFactory);
            col.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return col;
        }

        /// <summary>
        /// Sets the column to true on every selected row, including the clicked one, which must be
        /// selected to receive the click at all.
        /// </summary>
        private void checkbox_Checked(object sender, RoutedEventArgs e, string column)
        {
            if (this.UpdateAllSelected)
            {
                // Cast throws if a selected item is not a DataRowView; ToList takes a snapshot of
                // the rows before any of them is changed.
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>()?.Select(x => x.Row)?.ToList();

                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, true);

            }
        }

        /// <summary>
        /// Mirror of checkbox_Checked, writing false instead of true.
        /// </summary>
        private void checkbox_UnChecked(object sender, RoutedEventArgs e, string column)
        {
            if (this.UpdateAllSelected)
            {
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>()?.Select(x => x.Row)?.ToList();

                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, false);

            }
        }


        /// <summary>
        /// All cells of the column share comboBoxInfo's ItemsSource and paths; each cell shows the
        /// entry whose SelectedValuePath value equals the row's field.
        /// </summary>
        public virtual DataListViewColumn BuildComboBoxColumn(string colName, string displayName, CydeVio.IComboBoxColumnInfo comboBoxInfo)
        {
            var col = new DataListViewColumn(colName, this, displayName);

            var comboBoxFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.ComboBox));
            comboBoxFactory.SetValue(Control.BorderThicknessProperty, new Thickness(1));
            comboBoxFactory.SetValue(Control.PaddingProperty, new Thickness(8, 3, 8, 3));
            comboBoxFactory.SetValue(ItemsControl.IsTextSearchEnabledProperty, true);
            comboBoxFactory.SetValue(ItemsControl.IsTextSearchCaseSensitiveProperty, false);
            comboBoxFactory.SetValue(Selector.SelectedValuePathProperty, comboBoxInfo.SelectedValuePath);
            comboBoxFactory.SetValue(ItemsControl.DisplayMemberPathProperty, comboBoxInfo.DisplayMemberPath);
            comboBoxFactory.SetValue(ItemsControl.ItemsSourceProperty, comboBoxInfo.ItemsSource);
            comboBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            comboBoxFactory.SetBinding(Selector.SelectedValueProperty, new Binding(colName) { Mode = BindingMode.TwoWay });
            comboBoxFactory.AddHandler(ComboBox.LoadedEvent, new RoutedEventHandler(this.comboBox_Loaded));
            // The lambda captures colName so the shared handler knows which field to copy.
            comboBoxFactory.AddHandler(ComboBox.SelectionChangedEvent, new SelectionChangedEventHandler((sender, e) => comboBox_SelectionChanged(sender, e, colName)));

            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(comboBoxFactory);

            col.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return col;
        }

        /// <summary>
        /// Runs once the combo box has its template; if either named template part is absent, the
        /// look is left unchanged.
        /// </summary>
        private void comboBox_Loaded(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;
            var toggleButton = comboBox.Template.FindName("toggleButton", comboBox) as ToggleButton;
            if (toggleButton != null)
            {
                var templateRoot = toggleButton.Template.FindName("templateRoot", toggleButton) as Border;
                if (templateRoot != null)
                    templateRoot.Background = Brushes.Transparent;
            }
        }

        /// <summary>
        /// This runs on every selection change, including the one raised when a cell first loads
        /// its bound value. Only a choice the user makes, in the open list or from the keyboard,
        /// is copied to the other selected rows, so loading or scrolling cells leaves them as they were.
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e, string column)
        {
            var comboBox = sender as System.Windows.Controls.ComboBox;

            if (this.UpdateAllSelected && (comboBox.IsDropDownOpen || comboBox.IsKeyboardFocusWithin))
            {
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>()?.Select(x => x.Row)?.ToList();

                // A null SelectedValue, as after the selection is cleared, is stored by SetField
                // as DBNull.
                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                        row.SetField(column, comboBox.SelectedValue);

            }
        }

        /// <summary>
        /// Text cells are borderless, centred and transparent, so they look like plain text.
        /// </summary>
        public virtual DataListViewColumn BuildTextColumn(string colName, string displayName)
        {
            var col = new DataListViewColumn(colName, this, displayName);

            var textBoxFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.TextBox));
            textBoxFactory.SetValue(TextBox.TextAlignmentProperty, TextAlignment.Center);
            textBoxFactory.SetValue(Control.BorderThicknessProperty, new Thickness(0));
            textBoxFactory.SetValue(Control.PaddingProperty, new Thickness(8, 3, 8, 3));
            textBoxFactory.SetValue(Control.BackgroundProperty, Brushes.Transparent);
            textBoxFactory.SetBinding(IsHitTestVisibleProperty, buildIsRowSelectedBinding());
            // TextBox.Text updates its source on lost focus by default, so typing alone does not
            // change the row; the Return and LostFocus handlers add the writes to the other
            // selected rows.
            textBoxFactory.SetBinding(TextBox.TextProperty, new Binding(colName) { Mode = BindingMode.TwoWay });
            textBoxFactory.AddHandler(TextBox.GotFocusEvent, new RoutedEventHandler((sender, e) => textBox_GotFocus(sender, e)));
            textBoxFactory.AddHandler(TextBox.LostFocusEvent, new RoutedEventHandler((sender, e) => textBox_LostFocus(sender, e, colName)));
            textBoxFactory.AddHandler(TextBox.KeyUpEvent, new KeyEventHandler((sender, e) => textBox_KeyUp(sender, e, colName)));

            var borderFactory = buildBorderFactory();
            borderFactory.AppendChild(textBoxFactory);

            col.CellTemplate = new DataTemplate { VisualTree = borderFactory };

            return col;
        }

        /// <summary>
        /// One value shared by every text cell. It holds the text of the box that most recently got
        /// focus and is the baseline for both change detection and Escape.
        /// </summary>
        private string gotFocusText { get; set; }

        private void textBox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as System.Windows.Controls.TextBox;
            // Recorded before any typing, so the later handlers can tell whether the text changed.
            gotFocusText = textBox.Text;
            // Puts the caret at the end with nothing selected.
            textBox.SelectionStart = textBox.Text.Length;
            textBox.SelectionLength = 0;
        }

        private void textBox_LostFocus(object sender, RoutedEventArgs e, string column)
        {
            var textBox = sender as System.Windows.Controls.TextBox;

            // Unchanged text skips the write, so tabbing through cells touches no other row.
            if (textBox.Text != gotFocusText && this.UpdateAllSelected)
            {
                var selectedRows = this?.SelectedItems?.Cast<DataRowView>()?.Select(x => x.Row)?.ToList();

                if (selectedRows?.Any() == true)
                    foreach (var row in selectedRows)
                    {
                        // The text is written as a string. SetField has to convert it to the
                        // column's type, and it throws if that conversion fails, as for letters in
                        // a numeric column: such text is then copied to no row.
                        try
                        {
                            row.SetField(column, textBox.Text);
                        }
                        catch (ArgumentException)
                        {
                            break;
                        }
                        // Moving the baseline forward after each write stops a later Return or
                        // LostFocus from writing the same text again.
                        gotFocusText = textBox.Text;
                    }

            }
        }

        /// <summary>
        /// Return commits without leaving the box. Escape restores the text the box had when it got
        /// focus, or at the last commit.
        /// </summary>
        private void textBox_KeyUp(object sender, KeyEventArgs e, string column)
        {
            var textBox = sender as System.Windows.Controls.TextBox;

            if (e.Key == Key.Return || e.Key == Key.Return)
            {
                if (textBox.Text != gotFocusText && this.UpdateAllSelected)
                {
                    var selectedRows = this?.SelectedItems?.Cast<DataRowView>()?.Select(x => x.Row)?.ToList();

                    if (selectedRows?.Any() == true)
                        foreach (var row in selectedRows)
                        {
                            try
                            {
                                row.SetField(column, textBox.Text);
                            }
                            catch (ArgumentException)
                            {
                                // As in LostFocus, the first failed conversion stops all further
                                // writes.
                                break;
                            }
                            gotFocusText = textBox.Text;
                        }
                }
            }
            else if (e.Key == Key.Escape)
            {
                // The binding has not yet pushed the typed text, so restoring the box before focus
                // leaves keeps the row unchanged.
                textBox.Text = gotFocusText;
                textBox.SelectionStart = textBox.Text.Length;
                textBox.SelectionLength = 0;
            }

        }

        #endregion

        #region gridview helpers

        private Binding buildIsRowSelectedBinding()
        {
            // FindAncestor walks up from the cell to its ListViewItem, so the bound value is that
            // row's selection state.
            return new Binding("IsSelected") { RelativeSource = new RelativeSource { Mode = RelativeSourceMode.FindAncestor, AncestorType = typeof(ListViewItem) } };
        }

        /// <summary>
        /// Wraps every cell. The -6 horizontal margins let it spread 6 units past each side of its
        /// cell slot.
        /// </summary>
        private FrameworkElementFactory buildBorderFactory()
        {
            var borderFactory = new FrameworkElementFactory(typeof(System.Windows.Controls.Border));
            borderFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(-6, 0, -6, 0));
            borderFactory.SetValue(Border.BorderBrushProperty, Brushes.Black);
            return borderFactory;
        }

        #endregion
    }

    /// <summary>
    /// Maps true to a one-unit top and bottom border, and anything else, including null, to no
    /// border; conversion is one way only.
    /// </summary>
    class IsSelectedToBorderThicknessValueConverter : IValueConverter
    {

        #region IValueConverter Implementation

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as bool? == true) ? new Thickness(0, 1, 0, 1) : new Thickness(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion

    }
}
