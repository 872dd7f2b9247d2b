using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Abstract object defining grid properties
    /// </summary>
    abstract class BIMProGrid
    {
        /// <summary>
        /// Height of grid in local units
        /// </summary>
        internal double OverallHeight = 0;
        
        /// <summary>
        /// Width of grid in local units
        /// </summary>
        internal double OverallWidth = 0;

        /// <summary>
        /// Height of default row in grid in local units
        /// </summary>
        internal double RowHeight = 0;

        /// <summary>
        /// Width of default column in grid in local units
        /// </summary>
        internal double ColumnWidth = 0;

        /// <summary>
        /// Unique identifier of the grid
        /// </summary>
        protected Guid Id { get; set; }

        /// <summary>
        /// Grid columns
        /// </summary>
        public BIMProColumn[] Columns { get; private set; }

        /// <summary>
        /// Grid rows
        /// </summary>
        public BIMProRow[] Rows { get; private set; }


        /// <summary>
        /// Index of topmost row in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int VerticalTop
        {
            get
            {
                // An empty grid reports 0, the same as the bottom row.
                if (Rows == null || Rows.Length == 0)
                {
                    return 0;
                }
                return Rows.Length - 1;
            }
        }

        /// <summary>
        /// Index of vertically central row in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int VerticalCenter
        {
            get
            {
                if (Rows == null || Rows.Length == 0)
                {
                    return 0;
                }
                // This is half the count, truncated. 5 rows gives 2, the true middle. 4 rows gives
                // 2, the upper of the two middle rows.
                return (int)Math.Truncate((Rows.Length / 2.0));
            }
        }

        /// <summary>
        /// Index of bottommost row in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int VerticalBottom
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Index of leftmost column in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int HorizontalLeft
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// Index of horizontal central column in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int HorizontalCenter
        {
            get
            {
                if (Columns == null || Columns.Length == 0)
                {
                    return 0;
                }
                // Same rule as VerticalCenter: 6 columns gives 3, and 7 columns gives 3.
                return (int)Math.Truncate(Columns.Length / 2.0);
            }
        }

        /// <summary>
        /// Index of rightmost column in grid, this assumes visual grid method where [0,0] is at the bottom left of the grid
        /// </summary>
        internal int HorizontalRight
        {
            get
            {
                if (Columns == null || Columns.Length == 0)
                {
                    return 0;
                }
                return Columns.Length - 1;
            }
        }

        /// <summary>
        /// Constructor function for grid object
        /// </summary>
        private protected BIMProGrid()
        {
            // Each grid gets a new Guid. Columns and Rows start as empty arrays, so the index
            // checks never see null.
            Id = Guid.NewGuid();
            Columns = new BIMProColumn[0];
            Rows = new BIMProRow[0];
        }

        /// <summary>
        /// Constructor function for grid object that constrains grid size
        /// </summary>
        /// <param name="minX">Minimum X bound</param>
        /// <param name="maxX">Maximum X bound</param>
        /// <param name="minY">Mininum Y bound</param>
        /// <param name="maxY">Maximum Y bound</param>
        /// <param name="scale">View scale as 1:x</param>
        /// <param name="columns">Column Count</param>
        /// <param name="rows">Row Count</param>
        public BIMProGrid(ViewFrames.GridType gridType, double minX, double maxX, double minY, double maxY, double scale, int columns, int rows) : this()
        {
            // The bounds are scaled into local units. For example, a width of 0 to 2 at scale 48
            // gives 96.
            OverallHeight = (maxY - minY) * scale;
            OverallWidth = (maxX - minX) * scale;
            // The columns and rows counts are expected to be positive, since they divide the
            // overall size.
            ColumnWidth = OverallWidth / columns;
            RowHeight = OverallHeight / rows;
            initialize(gridType, columns, rows, ColumnWidth, RowHeight);
        }

        /// <summary>
        /// Constructor function for grid object that constrains widths per column and height per row
        /// </summary>
        /// <param name="gridType">Sheet or view grid</param>
        /// <param name="minX">Minimum X bound</param>
        /// <param name="maxX">Maximum X bound</param>
        /// <param name="minY">Mininum Y bound</param>
        /// <param name="maxY">Maximum Y bound</param>
        /// <param name="scale">View scale as 1:x</param>
        /// <param name="columnWidth">Width of column in real units, final derived is in local units</param>
        /// <param name="rowHeight">Height of row in real units, final derived is in local units</param>
        public BIMProGrid(ViewFrames.GridType gridType, double minX, double maxX, double minY, double maxY, double scale, double columnWidth, double rowHeight) : this()
        {
            OverallHeight = (maxY - minY) * scale;
            OverallWidth = (maxX - minX) * scale;
            // Each count is the overall size divided by the cell size, rounded to the nearest
            // integer (a midpoint rounds to even), plus six. For example, 96 / 10 = 9.6, which
            // rounds to 10, and adding 6 gives 16 columns.
            int columns = Convert.ToInt32(OverallWidth / columnWidth) + 6;
            int rows = Convert.ToInt32(OverallHeight / rowHeight) + 6;
            // The given sizes are kept rather than derived from the bounds, so the grid can extend
            // past the bounds.
            ColumnWidth = columnWidth;
            RowHeight = rowHeight;
            initialize(gridType, columns, rows, columnWidth, rowHeight);
        }

        /// <summary>
        /// Get cell from grid
        /// </summary>
        /// <param name="column">Column index</param>
        /// <param name="row">Row index</param>
        /// <returns>Cell at given position in grid</returns>
        public BIMProCell this[int col, int row]
        {
            get
            {
                // An out-of-range column or row returns null rather than throwing.
                if (cellExists(col, row))
                {
                    return Columns[col][row];
                }
                return null;
            }
        }

        /// <summary>
        /// Get column by index
        /// </summary>
        /// <param name="col">Requested column index</param>
        /// <returns>BIMProColumn, or null if the column doesn't exist</returns>
        public BIMProColumn GetColumn(int col)
        {
            if (colExists(col))
            {
                return Columns[col];
            }
            return null;
        }
        
        /// <summary>
        /// Get row by index
        /// </summary>
        /// <param name="row">Requested row index</param>
        /// <returns>BIMProRow, or null if the row doesn't exist</returns>
        public BIMProRow GetRow(int row)
        {
            if (rowExists(row))
            {
                return Rows[row];
            }
            return null;
        }

        /// <summary>
        /// Check if cell exists in grid by cell index
        /// </summary>
        /// <param name="col">Column index</param>
        /// <param name="row">Row index</param>
        /// <returns>If cell exists at given col and row index</returns>
        private bool cellExists(int col, int row)
        {
            return colExists(col) && rowExists(row);
        }

        /// <summary>
        /// Check if column exists in grid by column index
        /// </summary>
        /// <param name="col">Column index</param>
        /// <returns>If column exists at given index</returns>
        private bool colExists(int col)
        {
            return col >= 0 && col < Columns.Length;
        }

        /// <summary>
        /// Check if row exists in grid by row index
        /// </summary>
        /// <param name="row">Row index</param>
        /// <returns>If row exists at given index</returns>
        private bool rowExists(int row)
        {
            return row >= 0 && row < Rows.Length;
        }

        /// <summary>
        /// Build the columns, rows and cells of the grid
        /// </summary>
        /// <param name="columns">Column count</param>
        /// <param name="rows">Row count</param>
        /// <param name="columnWidth">Column width</param>
        /// <param name="rowHeight">Row height</param>
        private protected void initialize(ViewFrames.GridType gridType, int columns, int rows, double columnWidth, double rowHeight)
        {
            var cols = new List<BIMProColumn>();
            var rws = new List<BIMProRow>();
            // Columns are the outer loop and rows the inner loop. Rows are created only on the
            // first column pass and reused after that. As a result, each row receives its cells in
            // column order, so a row's Cells[c] is the cell in column c.
            for (int c = 0; c < columns; c++)
            {
                BIMProColumn col = null;
                // A grid type other than Sheet or View leaves col null.
                if (gridType == ViewFrames.GridType.Sheet)
                {
                    col = new ViewFrames_Revit.Sheets.BIMProSheetColumn(this, c, columnWidth);
                }
                else if (gridType == ViewFrames.GridType.View)
                {
                    col = new ViewFrames_Revit.Views.BIMProViewColumn(this, c, columnWidth);
                }
                
                for (int r = 0; r < rows; r++)
                {
                    BIMProRow row = null;
                    if (c == 0)
                    {
                        if (gridType == ViewFrames.GridType.Sheet)
                            row = new ViewFrames_Revit.Sheets.BIMProSheetRow(this, r, rowHeight);
                        else if (gridType == ViewFrames.GridType.View)
                            row = new ViewFrames_Revit.Views.BIMProViewRow(this, r, rowHeight);
                        
                        rws.Add(row);
                    }
                    else
                    {
                        row = rws[r];
                    }

                    BIMProCell cell = null;
                    // The cast with "as" gives null when this grid is not of the matching
                    // subclass, and the cell then gets a null Grid.
                    if (gridType == ViewFrames.GridType.Sheet)
                        cell = new ViewFrames_Revit.Sheets.BIMProSheetCell(this as ViewFrames_Revit.Sheets.BIMProSheetGrid, col, row);
                    else if (gridType == ViewFrames.GridType.View)
                        cell = new ViewFrames_Revit.Views.BIMProViewCell(this as ViewFrames_Revit.Views.BIMProViewGrid, col, row);

                    col.Add(cell);
                    row.Add(cell);
                }
              
                cols.Add(col);
            }
            // Collections are updated before the arrays are published, so the indexers can see the
            // cells.
            foreach (var item in cols)
            {
                item.UpdateCollections();
            }
            foreach (var item in rws)
            {
                item.UpdateCollections();
            }
            // Columns and Rows are assigned last. Until then they are empty, and the grid indexer
            // returns null.
            Columns = cols.ToArray();
            Rows = rws.ToArray();

        }

    }
}
