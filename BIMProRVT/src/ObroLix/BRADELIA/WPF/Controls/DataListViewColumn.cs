/*
 * A GridView column that keeps its DataTable column name and its owning DataListView, and builds
 * its own clickable header. A header click toggles that column's sort direction and replaces the
 * list's sort with one SortDescription on the column name. It also shows an arrow template on the
 * header and moves CurrentSortedColumn from the previous header to this one. Header grippers
 * switch the application cursor to a resize arrow while the mouse is over them.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Two columns are equal when they name the same field in the same DataListView.
    /// </summary>
    class DataListViewColumn : GridViewColumn, IEquatable<DataListViewColumn>
    {
        public string ColName { get; set; }

        private DataListView ParentListView { get; set; }

        private GridViewColumnHeader ColumnHeader { get; set; }

        /// <summary>
        /// Starts at Ascending, the enum's default value, so the first click on a header sorts
        /// descending.
        /// </summary>
        private ListSortDirection SortDirection { get; set; }

        /// <summary>
        /// Used for read-only mapped columns. In a GridView, DisplayMemberBinding takes precedence
        /// over a CellTemplate, so these cells show plain text.
        /// </summary>
        internal DataListViewColumn(ColumnMapItem mapItem, DataListView parentListView)
        {
            this.ParentListView = parentListView;
            this.ColumnHeader = new GridViewColumnHeader();
            this.ColumnHeader.FontSize = 12;
            this.ColumnHeader.FontWeight = FontWeights.DemiBold;
            this.ColumnHeader.Padding = new Thickness(8, 0, 8, 0);
            this.ColName = mapItem.ColumnName;
            // The header shows the map's ColumnHeader as it is, even when it is null.
            this.ColumnHeader.Content = mapItem.ColumnHeader;
            this.ColumnHeader.Loaded += (sender, e) => gridViewColumnHeader_Loaded(sender, e);
            this.ColumnHeader.Click += (sender, e) => listViewHeader_Click(sender, e);

            if (mapItem.IsEditable == false)
                this.DisplayMemberBinding = new Binding(mapItem.ColumnName);

            this.Header = this.ColumnHeader;
        }

        /// <summary>
        /// Used for the generated check box, combo and text columns; the caller sets CellTemplate
        /// afterwards.
        /// </summary>
        internal DataListViewColumn(string columnName, DataListView parentListView, string columnHeader = null)
        {
            this.ParentListView = parentListView;
            this.ColumnHeader = new GridViewColumnHeader();
            this.ColumnHeader.FontSize = 12;
            this.ColumnHeader.FontWeight = FontWeights.DemiBold;
            this.ColumnHeader.Padding = new Thickness(8, 0, 8, 0);
            this.ColName = columnName;
            // Null or empty header text falls back to the column name.
            this.ColumnHeader.Content = String.IsNullOrEmpty(columnHeader) ? columnName : columnHeader;
            this.ColumnHeader.Loaded += (sender, e) => gridViewColumnHeader_Loaded(sender, e);
            this.ColumnHeader.Click += (sender, e) => listViewHeader_Click(sender, e);

            this.Header = this.ColumnHeader;
        }

        #region gridview column header stuff

        /// <summary>
        /// Looks up the resize thumb in the header template; a missing part is skipped, and any
        /// exception is swallowed.
        /// </summary>
        private void gridViewColumnHeader_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var columnHeader = sender as GridViewColumnHeader;
                var thumb = columnHeader.Template.FindName("PART_HeaderGripper", columnHeader) as Thumb;
                if (thumb != null)
                {
                    thumb.MouseEnter += (sender2, e2) => headerGripper_MouseEnter(sender2, e2, true);
                    thumb.MouseLeave += (sender2, e2) => headerGripper_MouseEnter(sender2, e2, false);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void headerGripper_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e, bool enter)
        {
            try
            {
                if (enter)
                {
                    // OverrideCursor applies to the whole application, not just this header, until
                    // it is cleared.
                    System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.SizeWE;
                }
                else
                {
                    // Leaving the gripper clears the override, so controls show their own cursors
                    // again.
                    System.Windows.Input.Mouse.OverrideCursor = null;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Example: a first click on column "A" sorts A descending and widens it by 20. Clicking
        /// "B" then sorts B descending, removes A's arrow, narrows A by 20 and widens B by 20. A
        /// second click on B sorts ascending and leaves the widths alone.
        /// </summary>
        public virtual void listViewHeader_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var direction = this.SortDirection == ListSortDirection.Ascending ? ListSortDirection.Descending : ListSortDirection.Ascending;
                this.SortDirection = direction;

                // Only one sort key is kept; earlier sorts on other columns are dropped.
                this.ParentListView.Items.SortDescriptions.Clear();
                this.ParentListView.Items.SortDescriptions.Add(new SortDescription(this.ColName, direction));

                // Up arrow for ascending, down for descending. If ColumnHeader.Column is null
                // here, the exception is swallowed after the sort has already been applied.
                this.ColumnHeader.Column.HeaderTemplate = this.Arrow(this.SortDirection == ListSortDirection.Ascending);

                if (this.ParentListView.CurrentSortedColumn != null && this.ColumnHeader != this.ParentListView.CurrentSortedColumn)
                {
                    this.ParentListView.CurrentSortedColumn.Column.HeaderTemplate = null;
                    // Takes back the 20 units added when that column became the sorted one.
                    this.ParentListView.CurrentSortedColumn.Column.Width = this.ParentListView.CurrentSortedColumn.ActualWidth - 20;
                }

                if (this.ParentListView.CurrentSortedColumn != this.ColumnHeader)
                {
                    // Adds 20 units of room for the arrow next to the header text.
                    this.ColumnHeader.Column.Width = this.ColumnHeader.ActualWidth + 20;
                }

                this.ParentListView.CurrentSortedColumn = this.ColumnHeader;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Docks the header text and a small filled triangle side by side; the empty Binding shows
        /// the header's own content.
        /// </summary>
        private DataTemplate Arrow(bool Up)
        {
            DataTemplate template = new DataTemplate();

            string arrowGeo = Up ? "M 5,5 15,5 10,0 5,5" : "M 5,0 10,5 15,0 5,0";

            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));
            FrameworkElementFactory text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetValue(TextBlock.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
            text.SetValue(TextBlock.TextProperty, new Binding());
            FrameworkElementFactory path = new FrameworkElementFactory(typeof(Path));
            path.SetValue(Path.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);
            path.SetValue(Path.FillProperty, System.Windows.Media.Brushes.Black);
            path.SetValue(Path.DataProperty, System.Windows.Media.Geometry.Parse(arrowGeo));
            panel.AppendChild(text);
            panel.AppendChild(path);
            template.VisualTree = panel;

            return template;
        }

        /// <summary>
        /// Compares the parent by reference. If other is null, the result is true only when this
        /// column's name and parent are both null.
        /// </summary>
        public bool Equals(DataListViewColumn other)
        {
            return (other?.ColName == this.ColName && other?.ParentListView == this.ParentListView);
        }

        #endregion
    }
}
