/*
 * Wraps a DataTable so every cell becomes a TrackedItem that remembers its earlier values, an edit
 * status, an accept/reject flag and the brush and opacity a WPF grid binds to. TrackedTable copies
 * each source column as a TrackedItem column and each source row into a TrackedRow. Edits go
 * through TrackedItem.Value, which records history and sets the cell's status, and each status
 * change makes the owning row recompute its own status. Cells marked Modified can later be written
 * back into the source table, with rows matched by a key column.
 */
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace CydeVio.TrackChanges
{
    //Base Unit for Tracked Item
    public class TrackedItem : INotifyPropertyChanged
    {
        #region Base
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public TrackedRow Tracked_Row { get; protected set; }
        public string ColumnName { get; protected set; }
        public Type Tracked_OriginalType { get; protected set; }
        #endregion

        /// <summary>
        /// Setting the status makes the owning row recompute its status before notifying, so the
        /// row follows its cells, and then recolours the cell.
        /// </summary>
        public virtual TrackedStatus TrackedStatus
        {
            get { return _status; }
            set
            {
                _status = value;
                if (Tracked_Row != null)
                {
                    Tracked_Row.Tracked_ComputeRowStatus();
                }
                OnPropertyChanged();
                SetCellFormats();
            }
        }
        protected TrackedStatus _status;

        protected bool? _accepted { get; set; }
        /// <summary>
        /// Accepted true overrides the status colour in SetCellFormats; false and null leave the
        /// status colour in place.
        /// </summary>
        public virtual bool? Accepted
        {
            get
            {
                return _accepted;
            }
            set
            {
                _accepted = value;
                OnPropertyChanged();
                SetCellFormats();
            }
        }

        /// <summary>
        /// Changes are detected by string form only, so replacing 5 with "5" is ignored. The
        /// replaced value is appended to PreviousValues and the new one is compared with
        /// PreviousValues[0], the first value ever replaced: with original "A", setting "B" gives
        /// history [A] and Modified, then setting "A" gives [A, B] and Unmodified again.
        /// </summary>
        public virtual object Value
        {
            get { return _value; }
            set
            {
                if (value?.ToString() != _value?.ToString())
                {
                    // When the current value parses display text and a string arrives, the same
                    // object is kept and only its DisplayValue is recorded and replaced.
                    if ((_value is IDisplayValueParsible v) && (value is string s))
                    {
                        this.PreviousValues.Add(v.DisplayValue);
                        if (PreviousValues.Any())
                        {
                            if (s == PreviousValues[0]?.ToString()) { this.TrackedStatus = TrackedStatus.Unmodified; }
                            else { this.TrackedStatus = TrackedStatus.Modified; }
                        }
                        v.DisplayValue = s;
                    }
                    else
                    {
                        this.PreviousValues.Add(_value);
                        if (PreviousValues.Any())
                        {
                            if (value?.ToString() == PreviousValues[0]?.ToString()) { this.TrackedStatus = TrackedStatus.Unmodified; }
                            else { this.TrackedStatus = TrackedStatus.Modified; }
                        }
                        // Null becomes an empty string here, whereas the constructor stores null
                        // as DBNull; both print as "", so setting "" on a DBNull cell counts as no
                        // change.
                        _value = value ?? "";
                    }
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(PreviousValues));
                    OnPropertyChanged(nameof(PreviousValue));
                }
            }
        }
        protected object _value;

        /// <summary>
        /// Lists history newest first under a header and skips null and DBNull entries, so a
        /// history of [DBNull, A, B] prints B then A; an empty or all-null history prints
        /// &lt;None&gt;.
        /// </summary>
        public string PreviousValue
        {
            get
            {
                var l = PreviousValues.ToList();
                l.Reverse();
                var p = l.Where(x => x != null && x != DBNull.Value);
                if (p.Count() > 0)
                {
                    return $"Previous Values:\n{string.Join("\n", p)}";
                }
                return "Previous Values:\n<None>";
            }
        }

        /// <summary>
        /// Oldest first; index 0 is the baseline that the Value setter compares against.
        /// </summary>
        public List<object> PreviousValues { get; set; } = new List<object>();

        protected bool _selected { get; set; }
        public virtual bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged();
            }
        }

        protected bool _isEditable { get; set; } = true;
        public virtual bool IsEditable
        {
            get { return _isEditable; }
            set { _isEditable = value; OnPropertyChanged(); SetCellFormats(); }
        }


        /// <summary>
        /// Row and column are assigned before the status so the status setter can reach the row;
        /// _value is written last and directly, so the initial value starts no history.
        /// </summary>
        public TrackedItem(object value, TrackedRow row, string col, TrackedStatus status = TrackedStatus.Unmodified)
        {
            this.Tracked_Row = row;
            this.ColumnName = col;
            this.TrackedStatus = status;
            this._value = value ?? DBNull.Value;
        }
        public override string ToString()
        {
            return Value?.ToString();
        }

        /// <summary>
        /// Uses the current value's own Equals, so types must match too: a cell holding int 5 does
        /// not equal "5".
        /// </summary>
        public bool ValueEquals(object obj)
        {
            return Value.Equals(obj);
        }


        /// <summary>
        /// Non-editable cells are greyed whatever their status; otherwise Accepted true wins, then
        /// New, then Modified, else transparent. The coloured brushes are cloned so each cell gets
        /// its own unfrozen brush instead of the shared WPF instance.
        /// </summary>
        protected virtual void SetCellFormats()
        {
            if (!IsEditable)
            {
                Opacity = 0.4;
                CellColor = System.Windows.Media.Brushes.Gray;
            }
            else
            {
                Opacity = 1;
                if(Accepted == true)
                {
                    CellColor = System.Windows.Media.Brushes.LightSkyBlue.Clone();
                }
                else if(this._status == TrackedStatus.New)
                {
                    CellColor = System.Windows.Media.Brushes.LightGreen.Clone();
                }
                else if(this._status == TrackedStatus.Modified)
                {
                    CellColor = System.Windows.Media.Brushes.Yellow.Clone();
                }
                else
                {
                    CellColor = System.Windows.Media.Brushes.Transparent.Clone();
                }
            }
        }

        private System.Windows.Media.Brush _cellColor;
        public virtual System.Windows.Media.Brush CellColor {
            get { return _cellColor; }
            set { _cellColor = value; OnPropertyChanged(); } 
        }

        private double _opacity;
        public virtual double Opacity { get { return _opacity; } set { _opacity = value; OnPropertyChanged(); } }

    }

    //Base Unit for Tracked Row
    public class TrackedRow : DataRow, INotifyPropertyChanged
    {
        #region Base
        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// NewRow runs this, filling every column with an empty TrackedItem holding DBNull so each
        /// cell holds a TrackedItem before callers replace it; each placeholder recomputes the row
        /// status as it is added, and the status is reset to Unmodified once all are in place.
        /// </summary>
        protected internal TrackedRow(DataRowBuilder builder)
            : base(builder)
        {
            foreach (DataColumn dc in Table.Columns)
            {
                this[dc.ColumnName] = new TrackedItem(null, this, dc.ColumnName);
            }
            this._status = TrackedStatus.Unmodified;
        }
        #endregion
        /// <summary>
        /// Resolves the key column through the owning table, so the row must belong to a
        /// TrackedTable.
        /// </summary>
        public TrackedItem PK { get { return this[((TrackedTable)this.Table).Tracked_PrimaryKeyColumn] as TrackedItem; } }

        protected TrackedStatus _status { get; set; }
        public virtual TrackedStatus TrackedStatus
        {
            get { return _status; }
        }
        protected bool _selected { get; set; }
        public virtual bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Runs only when every cell is filled; otherwise the row is None. If all cells share one
        /// status the row takes it; if they mix only Modified and Unmodified the row is Modified;
        /// any other mix, such as New with Modified, yields Unmodified. Every cell must be a
        /// TrackedItem for the casts to hold.
        /// </summary>
        public virtual void Tracked_ComputeRowStatus()
        {
            if (ItemArray.All(x => x != null && x != DBNull.Value))
            {
                _status = ItemArray.Cast<TrackedItem>().All(x => x.TrackedStatus == (ItemArray[0] as TrackedItem).TrackedStatus) ? (TrackedStatus)(ItemArray[0] as TrackedItem).TrackedStatus : ItemArray.Cast<TrackedItem>().All(x => x.TrackedStatus == TrackedStatus.Modified || x.TrackedStatus == TrackedStatus.Unmodified) ? TrackedStatus.Modified : TrackedStatus.Unmodified;
            }
            else
            {
                _status = TrackedStatus.None;
            }
            OnPropertyChanged();
        }

        public virtual IEnumerable<TrackedItem> Tracked_GetTrackedItemsByStatus(TrackedStatus status)
        {
            return this.Tracked_Items.Values.Where(x => x.TrackedStatus == status);
        }

        /// <summary>
        /// Each item setter already recomputes the row; the final call repeats it once after the
        /// last item.
        /// </summary>
        public virtual void Tracked_SetRowStatus(TrackedStatus status)
        {
            foreach (var i in Tracked_Items.Values)
            {
                i.TrackedStatus = status;
            }
            Tracked_ComputeRowStatus();
        }

        /// <summary>
        /// Null entries, which the as-cast in Tracked_Items yields for cells that are not
        /// TrackedItems, are skipped.
        /// </summary>
        public virtual void Tracked_SetAcceptedRejected(bool? accepted)
        {
            foreach (var item in this.Tracked_Items.Values.Where(x => x != null))
            {
                item.Accepted = accepted;
            }
        }

        /// <summary>
        /// A new dictionary is built on every access, keyed by column name with case-sensitive
        /// lookup; the dictionary is a snapshot, but its items are the row's own objects.
        /// </summary>
        public Dictionary<string, TrackedItem> Tracked_Items
        {
            get
            {
                return this.Table.Columns.Cast<DataColumn>().ToDictionary(x => x.ColumnName, y => this[y] as TrackedItem);
            }
        }

        /// <summary>
        /// Returns null for an unknown column name instead of throwing.
        /// </summary>
        public TrackedItem Tracked_GetTrackedItemByColumn(string columnName)
        {
            if (!Tracked_Items.ContainsKey(columnName)) { return null; }
            return Tracked_Items[columnName];
        }
    }

    /// <summary>
    /// Rows created through NewRow become TrackedRows via NewRowFromBuilder, and the source table
    /// and key column name are kept for writing changes back.
    /// </summary>
    public class TrackedTable : DataTable
    {
        public DataTable Tracked_OriginalTable { get; set; }

        /// <summary>
        /// Stored as a name and resolved against this table's own columns, so a source-table column
        /// can be assigned and the getter returns this table's same-named column.
        /// </summary>
        public DataColumn Tracked_PrimaryKeyColumn
        {
            get { return this.Columns[PK]; }
            set
            {
                PK = value.ColumnName;
            }
        }
        string PK { get; set; }

        protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
        {
            return new TrackedRow(builder);
        }

        public TrackedRow this[int idx] { get { return this.Rows[idx] as TrackedRow; } }
        /// <summary>
        /// Matches on the key's string form and returns a row only when exactly one matches; zero
        /// or duplicate keys give null.
        /// </summary>
        public TrackedRow this[string PrimaryKey]
        {
            get
            {
                var v = this.Tracked_Rows.Where(x => x.PK.Value?.ToString() == PrimaryKey);
                if (v.Count() == 1) { return v.FirstOrDefault(); }
                return null;
            }
        }

        /// <summary>
        /// Also true for a table with no columns.
        /// </summary>
        protected virtual bool Tracked_ValidData
        {
            get
            {
                return Columns.Cast<DataColumn>().All(x => x.DataType == typeof(TrackedItem));
            }
        }

        public virtual IEnumerable<TrackedRow> Tracked_Rows { get { return this.Rows.Cast<TrackedRow>(); } }

        public virtual IEnumerable<TrackedItem> Tracked_Items { get { return Tracked_Rows.SelectMany(x => x.Tracked_Items.Values); } }
        public virtual IEnumerable<TrackedRow> Tracked_SelectedRows { get { return Tracked_Rows.Where(x => x.Selected); } }
        public virtual IEnumerable<TrackedItem> Tracked_SelectedItems { get { return Tracked_Rows.SelectMany(x => x.Tracked_Items.Values.Where(y => y.Selected)); } }

        public virtual void Tracked_SetAcceptedRejected(bool? accepted)
        {
            foreach(var r in Tracked_Rows)
            {
                r.Tracked_SetAcceptedRejected(accepted);
            }
        }
        /// <summary>
        /// Without a map each column reads the same-named source column; with a map, columns absent
        /// from it stay DBNull. TrackedRow sources are unwrapped to their item value. Copying goes
        /// through the Value setter, which records the placeholder DBNull in history (hidden by
        /// PreviousValue) and marks the cell Modified, so the requested status is written
        /// afterwards.
        /// </summary>
        public void Tracked_AddNewRow(DataRow sourceRow, TrackedStatus status = TrackedStatus.New, Dictionary<string, string> columnMap = null)
        {
            var row = this.NewRow() as TrackedRow;
            foreach (DataColumn column in this.Columns)
            {
                string srcCol;
                if (columnMap == null) { srcCol = column.ColumnName; }
                else if (columnMap.ContainsKey(column.ColumnName)) { srcCol = columnMap[column.ColumnName]; }
                else { srcCol = null; }

                if (srcCol != null)
                {
                    row.Tracked_Items[column.ColumnName].Value = sourceRow is TrackedRow ? ((TrackedItem)sourceRow[srcCol]).Value : sourceRow[srcCol];
                }
                row.Tracked_Items[column.ColumnName].TrackedStatus = status;
            }
            row.Tracked_ComputeRowStatus();
            this.Rows.Add(row);
        }

        /// <summary>
        /// Returns a plain DataTable with the same column names as default string columns and no
        /// rows, not a TrackedTable.
        /// </summary>
        public override DataTable Clone()
        {
            var dt = new DataTable();
            foreach (DataColumn col in this.Columns)
            {
                dt.Columns.Add(col.ColumnName);
            }
            return dt;
        }
        /// <summary>
        /// Rebuilds from the source table and key, so edits, history and acceptance in this table
        /// are not carried over and every cell starts Unmodified; the table name comes from the
        /// source.
        /// </summary>
        public TrackedTable Copy()
        {
            return new TrackedTable(this.Tracked_OriginalTable, this.PK);
        }

        /// <summary>
        /// Writes back only rows whose row status is Modified, so a row mixing New with Modified
        /// cells, whose status is Unmodified, is skipped. Target rows are found with object.Equals
        /// on the key, so types must match: int 5 does not match "5". Nothing happens when the
        /// target lacks the key column.
        /// </summary>
        public virtual void Tracked_PushChangesToOriginalTable(DataTable tableToUpdate = null, string keyColumn = null, bool pushAcceptedChangesOnly = false)
        {
            tableToUpdate = tableToUpdate ?? this.Tracked_OriginalTable;
            keyColumn = keyColumn ?? this.PK;
            if (tableToUpdate.Columns.Contains(keyColumn))
            {
                // The query is lazy and is re-evaluated for every target column.
                var modifiedRows = this.Tracked_GetTrackedRowsByStatus(TrackedStatus.Modified);

                // Only columns present in both tables are written.
                foreach (var sourceColumn in tableToUpdate.Columns.Cast<DataColumn>().Where(x => this.Columns.Contains(x.ColumnName)))
                {
                    foreach (var syncRow in modifiedRows)
                    {
                        // The first matching target row is used; tracked rows with no match are
                        // ignored.
                        var origRow = tableToUpdate.AsEnumerable().Where(x => Equals(x[keyColumn], syncRow.PK.Value)).FirstOrDefault();
                        if (origRow != null)
                        {
                            var modifiedItems = pushAcceptedChangesOnly ? syncRow.Tracked_GetTrackedItemsByStatus(TrackedStatus.Modified).Where(x => x.Accepted == true) : syncRow.Tracked_GetTrackedItemsByStatus(TrackedStatus.Modified);
                            foreach (var i in modifiedItems.Where(x => x.ColumnName == sourceColumn.ColumnName))
                            {
                                origRow[sourceColumn] = i.Value;
                            }
                        }
                    }
                }
            }
        }

        public virtual IEnumerable<TrackedRow> Tracked_GetTrackedRowsByStatus(TrackedStatus status)
        {
            return this.Tracked_Rows.Where(x => x.TrackedStatus == status);
        }
        public virtual IEnumerable<TrackedItem> Tracked_GetTrackedItemsByStatus(TrackedStatus status)
        {
            return this.Tracked_Rows.SelectMany(x => x.Tracked_Items.Values.Where(y => y?.TrackedStatus == status));
        }

        /// <summary>
        /// Null matches items whose Accepted is null, so passing null returns rows with any
        /// undecided cell.
        /// </summary>
        public virtual IEnumerable<TrackedRow> Tracked_GetTrackedRowsByAcceptance(bool? accepted)
        {
            return this.Tracked_Rows.Where(x => x.Tracked_Items.Values.Any(y => y?.Accepted == accepted));
        }
        public virtual IEnumerable<TrackedItem> Tracked_GetSelectedTrackedItemsByColumn(string column)
        {
            return this.Tracked_SelectedItems.Where(x => x.ColumnName == column);
        }


        /// <summary>
        /// A null table leaves an empty table with no key. A TrackedTable source is unwrapped to
        /// its own source, so columns and values come from that table, not from its edits. Cells
        /// are built directly, not through Value, so PreviousValues starts empty.
        /// </summary>
        public TrackedTable(DataTable table, string pkColumnName, string tableName = null, TrackedStatus status = TrackedStatus.Unmodified)
        {
            if (table == null)
            {
                return;
            }
            this.PK = pkColumnName;
            this.TableName = tableName ?? table.TableName;
            this.Tracked_OriginalTable = table as TrackedTable != null ? (table as TrackedTable).Tracked_OriginalTable : table;
            foreach (DataColumn col in Tracked_OriginalTable.Columns)
            {
                var nCol = new DataColumn(col.ColumnName, typeof(TrackedItem));
                nCol.Caption = col.ColumnName;
                this.Columns.Add(nCol);
                if (col.ColumnName == pkColumnName)
                {
                    // The source column is passed, but only its name is kept.
                    this.Tracked_PrimaryKeyColumn = col;
                }
            }

            foreach (DataRow row in Tracked_OriginalTable.Rows)
            {
                var nRow = this.NewRow() as TrackedRow;
                foreach (DataColumn col in row.Table.Columns)
                {
                    nRow[col.ColumnName] = new TrackedItem(row[col.ColumnName], nRow, col.ColumnName, status);
                }
                nRow.Tracked_ComputeRowStatus();
                this.Rows.Add(nRow);
            }
        }
    }
}
