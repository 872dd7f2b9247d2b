namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// One entry of a DataListView column map: the table column to show, its header text, and
    /// whether its cells can be edited (only an explicit false makes the column read-only).
    /// </summary>
    class ColumnMapItem
    {
        public string ColumnName { get; set; }

        public string ColumnHeader { get; set; }

        public bool? IsEditable { get; set; }
    }
}
