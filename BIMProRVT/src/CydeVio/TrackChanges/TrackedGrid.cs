using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace CydeVio.TrackChanges
{
    public class TrackedGrid : DataGrid
    {
        /// <summary>
        /// When true, a committed cell edit is also written to every selected tracked item of the
        /// edited column, not only the edited cell; it defaults to false.
        /// </summary>
        public bool UpdateAllSelected
        {
            get { return (bool)GetValue(UpdateAllSelectedProperty); }
            set { SetValue(UpdateAllSelectedProperty, value); }
        }
        public static readonly DependencyProperty UpdateAllSelectedProperty =
            DependencyProperty.Register(nameof(UpdateAllSelected), typeof(bool),
                typeof(TrackedGrid), new PropertyMetadata(false));

        /// <summary>
        /// When true, which is the default, the column built for the table's last DataColumn gets
        /// one star of width so it fills the rest of the grid.
        /// </summary>
        public bool LastColumnFill
        {
            get { return (bool)GetValue(LastColumnFillProperty); }
            set { SetValue(LastColumnFillProperty, value); }
        }
        public static readonly DependencyProperty LastColumnFillProperty =
            DependencyProperty.Register(nameof(LastColumnFill), typeof(bool),
                typeof(TrackedGrid), new PropertyMetadata(true));

        #region General override-methods
        /// <summary>
        /// Set only when ItemsSource is a DataView whose Table is a TrackedTable; any other source
        /// leaves the earlier table in place. OnCellEditEnding reads it to find the selected items
        /// of a column.
        /// </summary>
        private TrackedTable BoundTrackedTable { get; set; }
        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            if(newValue is DataView dv)
            {
                if(dv.Table is TrackedTable tt)
                {
                    this.BoundTrackedTable = tt;
                }
            }
        }

        /// <summary>
        /// Clearing Columns first matters because OnAutoGeneratingColumn adds each column by hand,
        /// so old columns would otherwise stay beside the new ones. Setting ItemsSource to null
        /// before the new view makes the grid see a new source even when the same table is passed
        /// again.
        /// </summary>
        public void RebuildData(TrackedTable table)
        {
            this.Columns.Clear();
            this.ItemsSource = null;
            this.ItemsSource = table.DefaultView;
        }

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (UpdateAllSelected)
                {
                    var element = e.EditingElement;
                    object newValue = getValue(element);
                    // Every column builder sets SortMemberPath to the bare column name, so this is
                    // the key for the table's column, not the Value binding path.
                    var currentColumn = e.Column.SortMemberPath;

                    // The type check only filters out the bare-object marker from getValue. Null
                    // still passes, so clearing a combo box selection copies null to every
                    // selected item of the column.
                    if (newValue == null || newValue.GetType() != typeof(object))
                    {
                        foreach (var currentTrackedItem in BoundTrackedTable.Tracked_GetSelectedTrackedItemsByColumn(currentColumn))
                        {
                            currentTrackedItem.Value = newValue;
                        }
                    }
                }
            }
            // The base call runs after the fan-out, so the edited cell's own commit still goes
            // through the normal grid path.
            base.OnCellEditEnding(e);
        }
        /// <summary>
        /// Reads the editor by control type: SelectedValue from a ComboBox, the raw string from a
        /// TextBox with no conversion to the column's type, a nullable bool from a CheckBox, and
        /// for a template column the date from a DatePicker converted to UTC.
        /// </summary>
        private object getValue(UIElement uiElement)
        {
            // A bare object is returned when the control type is not handled or no date is picked,
            // and the caller then copies nothing to the selected items.
            object val = new object();

            if (uiElement is ComboBox cb)
            {
                val = cb.SelectedValue;
            }
            else if (uiElement is TextBox tb)
            {
                val = tb.Text;
            }
            else if (uiElement is CheckBox cb2)
            {
                val = cb2.IsChecked;
            }
            else if (uiElement is ContentPresenter cp)
            {
                // The picker is found by the name "datePicker" inside the presenter's content
                // template; a template without that name keeps the marker value.
                var dp = cp.ContentTemplate.FindName("datePicker", cp) as DatePicker;
                if (dp != null)
                {
                    var dpVal = dp.SelectedDate;
                    if (dpVal != null)
                        val = dpVal.Value.ToUniversalTime();
                }
            }

            return val;
        }
        #endregion General override-methods

        /// <summary>
        /// A column whose header contains this marker anywhere is left out of the grid.
        /// </summary>
        internal const string HiddenColumnKeyword = "#HIDE#";
        /// <summary>
        /// A column whose header starts with this marker, in any letter case, is also left out; for
        /// example "_hide_Id".
        /// </summary>
        internal const string RowFilteringHiddenColumnKeyword = "_Hide_";
        
        /// <summary>
        /// Every generated column ends up cancelled and is replaced by one built here. The checks
        /// run in order: all-boolean data gives a check box column, then a name in
        /// ComboBoxColumnInfos gives a combo box column, else a text column. A column holding only
        /// booleans therefore becomes a check box column even when it also has combo box info.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e)
        {
            var colName = e.Column.Header.ToString();
            if (colName.StartsWith(RowFilteringHiddenColumnKeyword, StringComparison.InvariantCultureIgnoreCase) || colName.Contains(HiddenColumnKeyword))
            {
                // Don't display these columns.
            }
            else
            {
                // The cast needs ItemsSource to be a DataView over a TrackedTable; the table is
                // read here because BoundTrackedTable may not be set yet.
                var currentTable = ((this.ItemsSource as DataView).Table) as TrackedTable;
                
                // Each cell holds a TrackedItem, so the check looks at its Value and text form.
                // A table with no rows does not make every visible column a check box column.
                var containsOnlyNullOrBool = currentTable.Rows.Count > 0 &&
                    currentTable.AsEnumerable().Select(x => x.Field<TrackedItem>(colName)).All(x => x.Value == DBNull.Value || x.ToString() == "True" || x.ToString() == "False");

                var comboBoxColumn = ComboBoxColumnInfos.ContainsKey(colName);
                
                DataGridColumn column = null;

                // For example, rows holding True, DBNull and False give a check box column, while
                // a single "Yes" in the column makes it a text column.
                if (containsOnlyNullOrBool)
                {
                    column = Tracked_GenerateCheckColumn(colName);
                }
                else if (comboBoxColumn)
                {
                    column = Tracked_GenerateComboBoxColumn(colName);
                }
                else
                {
                    column = Tracked_GenerateTextColumn(colName); 
                }
                if (column != null)
                {
                    this.Columns.Add(column);
                }
                
                // The index is taken among all the table's columns, hidden ones included, so if
                // the last DataColumn is hidden no column gets star width.
                if (LastColumnFill && currentTable.Columns.IndexOf(colName) == currentTable.Columns.Count - 1)
                {
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
            // Cancelling stops the grid from adding its own default column next to the one already
            // added above.
            e.Cancel = true;
        }

        /// <summary>
        /// Each binding path goes through the cell's TrackedItem: Value is bound two-way, and the
        /// cell's IsSelected is bound two-way to the item's Selected so the item follows grid
        /// selection. The tooltip shows PreviousValue unless the grid turns tooltips off. Style
        /// triggers take precedence over style setters, so a non-editable item overrides the status
        /// background with a disabled gray cell at 0.4 opacity.
        /// </summary>
        public virtual DataGridCheckBoxColumn Tracked_GenerateCheckColumn(string columnName)
        {
            var col = new DataGridCheckBoxColumn();
            col.Header = columnName;
            col.HeaderStyle = new Style();

            col.HeaderStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            col.Binding = new Binding($"{columnName}.Value") { Mode = BindingMode.TwoWay };
            col.SortMemberPath = columnName;
            col.CellStyle = new Style { TargetType = typeof(DataGridCell) };
            col.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty, new Binding($"{columnName}.Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            col.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            col.CellStyle.Setters.Add(new Setter(ToolTipProperty, new Binding($"{columnName}.PreviousValue")));
            var trigger = new DataTrigger();
            // The RelativeSource walks up from the cell to the owning TrackedGrid, so the trigger
            // follows that grid's ShowChangesInToolTip value.
            trigger.Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource { AncestorType = typeof(TrackedGrid) } };
            trigger.Value = false;
            trigger.Setters.Add(new Setter(ToolTipProperty, null));

            col.CellStyle.Triggers.Add(trigger);

            MultiBinding backgroundBinding = new MultiBinding();
            backgroundBinding.Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter();

            backgroundBinding.Bindings.Add(new Binding($"{columnName}.TrackedStatus"));
            backgroundBinding.Bindings.Add(new Binding($"{columnName}.Accepted"));
            col.CellStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = backgroundBinding });
            var triggerBackground = new DataTrigger();
            triggerBackground.Binding = new Binding($"{columnName}.IsEditable");
            triggerBackground.Value = false;
            triggerBackground.Setters.Add(new Setter(IsEnabledProperty, false));
            triggerBackground.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Gray));
            triggerBackground.Setters.Add(new Setter(OpacityProperty, 0.4));
            col.CellStyle.Triggers.Add(triggerBackground);

            return col;
        }

        /// <summary>
        /// Keyed by the column header name. Entries must be in place before columns are generated,
        /// since OnAutoGeneratingColumn checks this map to choose the column kind.
        /// </summary>
        public Dictionary<string, IComboBoxColumnInfo> ComboBoxColumnInfos { get; set; } = new Dictionary<string, IComboBoxColumnInfo>();
        /// <summary>
        /// The indexer is used directly, so the name must already be a key; OnAutoGeneratingColumn
        /// only calls this after ContainsKey. Cell styling matches the check box column, while the
        /// list, value path and display path come from the column's info.
        /// </summary>
        public virtual DataGridComboBoxColumn Tracked_GenerateComboBoxColumn(string columnName)
        {
            var comboBoxColumnInfo = ComboBoxColumnInfos[columnName];
            var col = new DataGridComboBoxColumn();
            col.Header = columnName;
            col.HeaderStyle = new Style();

            col.HeaderStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            col.SelectedValueBinding = new Binding($"{columnName}.Value") { Mode = BindingMode.TwoWay };
            col.SortMemberPath = columnName;
            col.CellStyle = new Style { TargetType = typeof(DataGridCell) };
            col.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty, new Binding($"{columnName}.Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            col.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            Binding previousValueBinding = null;

            // Relational columns show their earlier ids translated to display text through the
            // converter, with the column info passed as its parameter; other columns show
            // PreviousValue as it is.
            if (comboBoxColumnInfo.IsRelational)
            {
                previousValueBinding = new Binding($"{columnName}.PreviousValues") 
                { Converter = new IdToRelationalValueConverter(), ConverterParameter = comboBoxColumnInfo };
            }
            else
            {
                previousValueBinding = new Binding($"{columnName}.PreviousValue");
            }
   
            col.CellStyle.Setters.Add(new Setter(ToolTipProperty, previousValueBinding));
            var trigger = new DataTrigger();
            trigger.Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource { AncestorType = typeof(TrackedGrid) } };
            trigger.Value = false;
            trigger.Setters.Add(new Setter(ToolTipProperty, null));
            
            col.CellStyle.Triggers.Add(trigger);
            MultiBinding backgroundBinding = new MultiBinding();
            backgroundBinding.Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter();

            backgroundBinding.Bindings.Add(new Binding($"{columnName}.TrackedStatus"));
            backgroundBinding.Bindings.Add(new Binding($"{columnName}.Accepted"));
            col.CellStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = backgroundBinding});
            var triggerBackground = new DataTrigger();
            triggerBackground.Binding = new Binding($"{columnName}.IsEditable");
            triggerBackground.Value = false;
            triggerBackground.Setters.Add(new Setter(IsEnabledProperty, false)) ;
            triggerBackground.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Gray));
            triggerBackground.Setters.Add(new Setter(OpacityProperty, 0.4));
            col.CellStyle.Triggers.Add(triggerBackground);

            col.SelectedValuePath = comboBoxColumnInfo.SelectedValuePath;
            col.DisplayMemberPath = comboBoxColumnInfo.DisplayMemberPath;
            col.ItemsSource = comboBoxColumnInfo.ItemsSource;
            
            return col;
        }

        /// <summary>
        /// Styled like the other columns, with three differences: tooltips still show on disabled
        /// cells, a second tooltip trigger adds a placeholder text, and non-editable cells are
        /// drawn lighter, in light gray at 0.8 opacity.
        /// </summary>
        public virtual DataGridTextColumn Tracked_GenerateTextColumn(string columnName)
        {
            var col = new DataGridTextColumn();
            col.Header = columnName;
            col.HeaderStyle = new Style();

            col.HeaderStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            col.Binding = new Binding($"{columnName}.Value") { Mode = BindingMode.TwoWay };
            col.SortMemberPath = columnName;
            col.CellStyle = new Style { TargetType = typeof(DataGridCell) };
            col.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty, new Binding($"{columnName}.Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            col.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            // Without this, a disabled cell from the IsEditable trigger would show no tooltip at
            // all.
            col.CellStyle.Setters.Add(new Setter(ToolTipService.ShowOnDisabledProperty, true));
            col.CellStyle.Setters.Add(new Setter(ToolTipProperty, new Binding($"{columnName}.PreviousValue")));
            var trigger = new DataTrigger();
            trigger.Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource { AncestorType = typeof(TrackedGrid) } };
            trigger.Value = false;
            trigger.Setters.Add(new Setter(ToolTipProperty, null));

            col.CellStyle.Triggers.Add(trigger);

            var trigger2 = new DataTrigger();
            // This path has no column prefix, so it reads IsEditable from the cell's data context,
            // the row item, not from the column's TrackedItem.
            trigger2.Binding = new Binding("IsEditable");
            trigger2.Value = false;
            trigger2.Setters.Add(new Setter(ToolTipProperty, "<No Data Available>"));

            // Added after the ShowChangesInToolTip trigger, so when both apply this later trigger
            // wins and the placeholder shows even with change tooltips turned off.
            col.CellStyle.Triggers.Add(trigger2);

            MultiBinding backgroundBinding = new MultiBinding();
            backgroundBinding.Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter();

            backgroundBinding.Bindings.Add(new Binding($"{columnName}.TrackedStatus"));
            backgroundBinding.Bindings.Add(new Binding($"{columnName}.Accepted"));
            col.CellStyle.Setters.Add(new Setter { Property = Control.BackgroundProperty, Value = backgroundBinding });
            var triggerBackground = new DataTrigger();
            triggerBackground.Binding = new Binding($"{columnName}.IsEditable");
            triggerBackground.Value = false;
            triggerBackground.Setters.Add(new Setter(IsEnabledProperty, false));
            triggerBackground.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.LightGray));
            triggerBackground.Setters.Add(new Setter(OpacityProperty, 0.8));
            col.CellStyle.Triggers.Add(triggerBackground);

            col.ElementStyle = new Style { TargetType = typeof(TextBlock) };
            // Keeps five units of space left and right of the displayed text.
            col.ElementStyle.Setters.Add(new Setter(TextBlock.MarginProperty, new Thickness(5, 0, 5, 0)));

            return col;
        }
        #region TrackChanges Extra: ToolTip
        public bool ShowChangesInCell = false;
        /// <summary>
        /// The setter calls OnShowChangesInToolTipChanged after storing the value. The dependency
        /// property has no change callback, so only assignments through this wrapper reach the
        /// hook, while the cell style triggers read the property directly.
        /// </summary>
        public bool ShowChangesInToolTip
        {
            get { return (bool)GetValue(ShowChangesInToolTipProperty); }
            set
            {
                var oldValue = ShowChangesInToolTip;
                SetValue(ShowChangesInToolTipProperty, value);
                OnShowChangesInToolTipChanged(oldValue, value);
            }
        }
        public static readonly DependencyProperty ShowChangesInToolTipProperty =
            DependencyProperty.Register(nameof(ShowChangesInToolTip), typeof(bool),
                typeof(TrackedGrid), new PropertyMetadata(true));

        /// <summary>
        /// Empty hook for subclasses; it gets the values before and after an assignment through the
        /// ShowChangesInToolTip setter.
        /// </summary>
        protected virtual void OnShowChangesInToolTipChanged(bool oldShowChangesInToolTipValue, bool newShowChangesInToolTipValue)
        {

        }
        #endregion

        #region AcceptRejectChanges
        public bool AllowAcceptReject
        {
            get { return (bool)GetValue(AllowAcceptRejectProperty); }
            // The context menu is rebuilt by the property-changed callback, however the value is
            // set, or by OnInitialized.
            set { SetValue(AllowAcceptRejectProperty, value); }
        }

        /// <summary>
        /// Defaults to true. The callback runs only on a real change, so OnInitialized applies the
        /// menu for the default value.
        /// </summary>
        public static readonly DependencyProperty AllowAcceptRejectProperty =
            DependencyProperty.Register(nameof(AllowAcceptReject), typeof(bool),
                typeof(TrackedGrid), new PropertyMetadata(true,
                    (d, e) => ((TrackedGrid)d).OnAllowAcceptRejectChanged((bool)e.OldValue, (bool)e.NewValue)));

        /// <summary>
        /// Replaces the whole ContextMenu, so any menu set on the grid elsewhere is overwritten
        /// when enabled and removed when disabled.
        /// </summary>
        public virtual void OnAllowAcceptRejectChanged(bool oldShowChangesInToolTipValue, bool newShowChangesInToolTipValue)
        {
            if(newShowChangesInToolTipValue == true)
            {
                ContextMenu = BuildAcceptRejectContextMenu();
            }
            else
            {
                ContextMenu = null;
            }
        }

        /// <summary>
        /// Builds a new menu and icon on each call, with one item whose Click runs
        /// AcceptRejectSelected.
        /// </summary>
        public virtual ContextMenu BuildAcceptRejectContextMenu()
        {
            ContextMenu contextMenu = new ContextMenu();
            TextBlock iconBlock = new TextBlock()
            {
                Text = "\xE8FB",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontWeight = FontWeights.Bold,
                FontSize = 16
            };

            MenuItem acceptMI = new MenuItem();
            acceptMI.Icon = iconBlock;
            acceptMI.Header = new TextBlock()
            {
                Text = "Accept/Reject"
            };
            acceptMI.Click += Accept_Click;
            contextMenu.Items.Add(acceptMI);

            return contextMenu;
        }

        private void Accept_Click(object sender, RoutedEventArgs e)
        {
            AcceptRejectSelected();
        }
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // The current value is passed as both old and new, because the change callback never
            // runs for an untouched default.
            OnAllowAcceptRejectChanged(this.AllowAcceptReject, this.AllowAcceptReject);
        }
        /// <summary>
        /// Yields every tracked item whose Selected flag is true in the rows under the selected
        /// cells; that flag is kept in step with cell selection by the IsSelected binding in each
        /// column's cell style.
        /// </summary>
        public IEnumerable<TrackedItem> SelectedItems
        {
            get { return SelectedSyncRows.SelectMany(x => x.Tracked_Items.Values.Where(y => y.Selected == true)); }
        }
        public IEnumerable<TrackedRow> SelectedSyncRows
        {
            get {
                // Distinct turns several selected cells in one row into that row once.
                return SelectedCells.Select(x => (TrackedRow)((x.Item as DataRowView)?.Row))
                                    .Distinct();
            }
        }
        /// <summary>
        /// Works as a toggle over the changed items under the selected cells, skipping unmodified
        /// ones. If any of them is not accepted, false or null, all are accepted; otherwise all are
        /// set to false. For example, Accepted values true and null give true for both, while true
        /// and true give false for both. With no changed items nothing is set.
        /// </summary>
        public virtual void AcceptRejectSelected()
        {
            var selectedItems = new List<TrackedItem>();

            foreach (var selectedCell in SelectedCells)
            {
                // SortMemberPath holds the column name, which is also the key in the row's
                // Tracked_Items.
                var propertyName = selectedCell.Column.SortMemberPath;
                var rowView = selectedCell.Item as DataRowView;
                var trackedRow = rowView == null ? null : rowView.Row as TrackedRow;
                var trackedItem = trackedRow == null ? null : trackedRow.Tracked_Items.ContainsKey(propertyName) ? trackedRow.Tracked_Items[propertyName] : null;

                if (trackedItem != null && trackedItem.TrackedStatus != TrackedStatus.Unmodified)
                {
                    selectedItems.Add(trackedItem);
                }
            }

            if (selectedItems.Any(x => x.Accepted != true))
            {
                setAcceptedRejected(selectedItems, true);
            }
            else
            {
                setAcceptedRejected(selectedItems, false);
            }
        }

        /// <summary>
        /// A new item stands for a new row, so its state is spread to every item in that row and
        /// the row is accepted or rejected as a whole; null items are skipped.
        /// </summary>
        protected virtual void setAcceptedRejected(List<TrackedItem> selectedItems, bool acceptanceState)
        {
            foreach (var trackedItem in selectedItems)
            {
                trackedItem.Accepted = acceptanceState;

                if (trackedItem.TrackedStatus == TrackedStatus.New)
                {
                    foreach (var cr in trackedItem.Tracked_Row.Tracked_Items.Where(x => x.Value?.Accepted != acceptanceState).Select(x => x.Value))
                    {
                        if (cr != null)
                        {
                            cr.Accepted = acceptanceState;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Sets Accepted to true on the changed items under the selected cells.
        /// </summary>
        public virtual void AcceptSelected()
        {
            setAccepted(true);
        }

        /// <summary>
        /// Sets Accepted to false on the changed items under the selected cells.
        /// </summary>
        public virtual void RejectSelected()
        {
            setAccepted(false);
        }

        /// <summary>
        /// Passing null returns the selected changed items to the undecided state.
        /// </summary>
        public virtual void ClearAcceptReject()
        {
            setAccepted(null);
        }

        /// <summary>
        /// Unlike the toggle, this sets one fixed state and skips items that are unmodified or
        /// already in that state. A new item again carries its state to every item of its row.
        /// </summary>
        protected virtual void setAccepted(bool? acceptanceState)
        {
            foreach (var selectedCell in SelectedCells)
            {
                var propertyName = selectedCell.Column.SortMemberPath;
                var rowView = selectedCell.Item as DataRowView;
                var trackedRow = rowView == null ? null : rowView.Row as TrackedRow;
                var trackedItem = trackedRow == null ? null : trackedRow.Tracked_Items.ContainsKey(propertyName) ? trackedRow.Tracked_Items[propertyName] : null;

                if (trackedItem != null && trackedItem.Accepted != acceptanceState && trackedItem.TrackedStatus != TrackedStatus.Unmodified)
                {
                    trackedItem.Accepted = acceptanceState;

                    if (trackedItem.TrackedStatus == TrackedStatus.New)
                    {
                        foreach(var cr in trackedItem.Tracked_Row.Tracked_Items.Where(x => x.Value?.Accepted != acceptanceState).Select(x => x.Value))
                        {
                            cr.Accepted = acceptanceState;
                        }
                    }
                }
            }
        }
        #endregion
    }

    #region Converters
    /// <summary>
    /// Accepted true wins over the status, giving light sky blue; otherwise New gives light green,
    /// Modified yellow, and any other status or a non-status value transparent. For example,
    /// Modified with Accepted null is yellow, while Modified with Accepted true is sky blue. Clone
    /// hands each cell its own brush that is not frozen.
    /// </summary>
    class SyncStatusAndAcceptedToBackgroundPropertyMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TrackedStatus synchronisationStatus)
            {
                // The as-cast turns a null or non-boolean second value into "not accepted".
                if ((values[1] as bool?) == true)
                {
                    return Brushes.LightSkyBlue.Clone();
                }

                switch (synchronisationStatus)
                {
                    case TrackedStatus.New: return Brushes.LightGreen.Clone();
                    case TrackedStatus.Modified: return Brushes.Yellow.Clone();
                    default: return Brushes.Transparent.Clone();
                }
            }
            else
            {
                return Brushes.Transparent.Clone();
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Only a value whose exact type is List&lt;object&gt; is translated; null, DBNull, other lists
    /// and subclasses give UnsetValue, so the binding falls back to its default. The column's info
    /// turns the earlier ids into display text, and any exception becomes the marker text
    /// "#ConverterError#". Without an IComboBoxColumnInfo parameter the result is also UnsetValue.
    /// </summary>
    class IdToRelationalValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DBNull.Value || value.GetType() != typeof(List<object>))
                return DependencyProperty.UnsetValue;

            try
            {
                if (parameter is IComboBoxColumnInfo cBCI)
                {
                    return cBCI.GetDisplayValueByPreviousValues((value as List<object>)); 
                }
            }
            catch (Exception)
            {
                return "#ConverterError#";
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion Converters
}
