using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Families;
using ViewFrames;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// Grid of cells laid over a sheet's title block, used to place views and schedules so that
    /// they do not overlap. Cell [0,0] is at the bottom left. The grid can reach past the title
    /// block by an offset, so that custom placed views outside it still get cells; the title
    /// block's own cells are given by TitleBlockColumnLeft/Right and TitleBlockRowBottom/Top.
    /// </summary>
    internal class BIMProSheetGrid : BIMProGrid
    {
        /// <summary>
        /// Thrown when a view finds no free cell in the part of the sheet its position gives it.
        /// </summary>
        internal class NotEnoughSpaceException : Exception
        {
            internal NotEnoughSpaceException(string message) : base(message)
            {
            }
        }

        internal ViewSheet Sheet { get; private set; }
        internal FamilyInstanceSize Titleblock { get; private set; }

        /// <summary>
        /// Sheet coordinates of the bottom left corner of cell [0,0].
        /// </summary>
        internal XYZ Origin { get; private set; }

        internal int TitleBlockColumnLeft { get; private set; }
        internal int TitleBlockColumnRight { get; private set; }
        internal int TitleBlockRowBottom { get; private set; }
        internal int TitleBlockRowTop { get; private set; }

        /// <summary>
        /// Grid over the whole title block, in columns by rows cells.
        /// </summary>
        internal BIMProSheetGrid(ViewSheet sheet, FamilyInstanceSize titleblock, int columns, int rows, double titleblockOffset = 0)
            : this(sheet, titleblock,
                  titleblock?.Bounds?.Min?.X ?? 0, titleblock?.Bounds?.Max?.X ?? 0,
                  titleblock?.Bounds?.Min?.Y ?? 0, titleblock?.Bounds?.Max?.Y ?? 0,
                  columns, rows, titleblockOffset)
        {
        }

        /// <summary>
        /// Grid over the given part of the title block, in columns by rows cells, reaching
        /// titleblockOffset past it on every side (whole cells, rounded up).
        /// </summary>
        internal BIMProSheetGrid(ViewSheet sheet, FamilyInstanceSize titleblock, double minX, double maxX, double minY, double maxY,
            int columns, int rows, double titleblockOffset)
        {
            Sheet = sheet;
            Titleblock = titleblock;

            double columnWidth = (maxX - minX) / columns;
            double rowHeight = (maxY - minY) / rows;

            // Whole extra cells on each side for the offset; none when the cell size is not usable.
            int extraColumns = titleblockOffset > 0 && columnWidth > 0 ? Convert.ToInt32(Math.Ceiling(titleblockOffset / columnWidth)) : 0;
            int extraRows = titleblockOffset > 0 && rowHeight > 0 ? Convert.ToInt32(Math.Ceiling(titleblockOffset / rowHeight)) : 0;

            TitleBlockColumnLeft = extraColumns;
            TitleBlockColumnRight = extraColumns + columns - 1;
            TitleBlockRowBottom = extraRows;
            TitleBlockRowTop = extraRows + rows - 1;

            Origin = new XYZ(minX - extraColumns * columnWidth, minY - extraRows * rowHeight, 0);

            ColumnWidth = columnWidth;
            RowHeight = rowHeight;
            OverallWidth = columnWidth * (columns + 2 * extraColumns);
            OverallHeight = rowHeight * (rows + 2 * extraRows);

            initialize(GridType.Sheet, columns + 2 * extraColumns, rows + 2 * extraRows, columnWidth, rowHeight);
        }

        /// <summary>
        /// Returns null outside the grid.
        /// </summary>
        public new BIMProSheetCell this[int col, int row] => base[col, row] as BIMProSheetCell;

        #region "Equals"

        /// <summary>
        /// Equality and hashing go only by Id, as for the view grid.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as BIMProSheetGrid;
            if (other == null)
                return false;
            return this.Id.Equals(other.Id);
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        #endregion

        #region Coordinates

        internal double GetColumnLeft(int column) => Origin.X + column * ColumnWidth;
        internal double GetRowBottom(int row) => Origin.Y + row * RowHeight;

        /// <summary>
        /// The cells a rectangle in sheet coordinates touches, clamped to the grid; null when it
        /// lies wholly outside the grid or the cells have no size.
        /// </summary>
        internal (int colMin, int colMax, int rowMin, int rowMax)? GetCellRange(double minX, double maxX, double minY, double maxY)
        {
            if (!(ColumnWidth > 0) || !(RowHeight > 0) || Columns.Length == 0 || Rows.Length == 0)
                return null;

            // A small tolerance keeps an edge lying on a cell line from taking the next cell.
            const double tolerance = 1e-9;
            int colMin = (int)Math.Floor((minX - Origin.X) / ColumnWidth + tolerance);
            int colMax = (int)Math.Ceiling((maxX - Origin.X) / ColumnWidth - tolerance) - 1;
            int rowMin = (int)Math.Floor((minY - Origin.Y) / RowHeight + tolerance);
            int rowMax = (int)Math.Ceiling((maxY - Origin.Y) / RowHeight - tolerance) - 1;

            if (colMax < colMin) colMax = colMin;
            if (rowMax < rowMin) rowMax = rowMin;
            if (colMax < 0 || rowMax < 0 || colMin >= Columns.Length || rowMin >= Rows.Length)
                return null;

            return (Math.Max(colMin, 0), Math.Min(colMax, Columns.Length - 1), Math.Max(rowMin, 0), Math.Min(rowMax, Rows.Length - 1));
        }

        /// <summary>
        /// The part of the title block a position uses, as a cell range: the left or right half
        /// for the left and right positions, the top or bottom half for the top and bottom ones,
        /// the whole title block otherwise.
        /// </summary>
        internal (int colMin, int colMax, int rowMin, int rowMax) GetRegion(SheetPositionType position)
        {
            int colMin = TitleBlockColumnLeft, colMax = TitleBlockColumnRight;
            int rowMin = TitleBlockRowBottom, rowMax = TitleBlockRowTop;
            int colMid = colMin + (colMax - colMin + 1) / 2;
            int rowMid = rowMin + (rowMax - rowMin + 1) / 2;

            switch (position)
            {
                case SheetPositionType.TopLeft:
                case SheetPositionType.Left:
                case SheetPositionType.BottomLeft:
                    colMax = Math.Max(colMin, colMid - 1);
                    break;
                case SheetPositionType.TopRight:
                case SheetPositionType.Right:
                case SheetPositionType.BottomRight:
                    colMin = Math.Min(colMax, colMid);
                    break;
            }

            switch (position)
            {
                case SheetPositionType.TopLeft:
                case SheetPositionType.Top:
                case SheetPositionType.TopRight:
                    rowMin = Math.Min(rowMax, rowMid);
                    break;
                case SheetPositionType.BottomLeft:
                case SheetPositionType.Bottom:
                case SheetPositionType.BottomRight:
                    rowMax = Math.Max(rowMin, rowMid - 1);
                    break;
            }

            return (colMin, colMax, rowMin, rowMax);
        }

        #endregion

        #region Contents

        private bool isFree(int col, int row, SheetElementDefinition definition)
        {
            var cell = this[col, row];
            return cell != null && (cell.Contents == null || ReferenceEquals(cell.Contents, definition));
        }

        private bool isFree(int colMin, int colMax, int rowMin, int rowMax, SheetElementDefinition definition)
        {
            for (int c = colMin; c <= colMax; c++)
                for (int r = rowMin; r <= rowMax; r++)
                    if (!isFree(c, r, definition))
                        return false;
            return true;
        }

        /// <summary>
        /// Empties the cells that hold the definition.
        /// </summary>
        internal void ClearContents(SheetElementDefinition definition)
        {
            foreach (var column in Columns)
            {
                foreach (var cell in column.Cells.OfType<BIMProSheetCell>())
                {
                    if (ReferenceEquals(cell.Contents, definition))
                        cell.Contents = null;
                }
            }
        }

        /// <summary>
        /// Gives the definition the cells of the range (clamped to the grid) and records the
        /// range on it. Cells already holding something else keep it.
        /// </summary>
        internal void AssignContents(SheetElementDefinition definition, int colMin, int colMax, int rowMin, int rowMax)
        {
            colMin = Math.Max(colMin, 0);
            rowMin = Math.Max(rowMin, 0);
            colMax = Math.Min(colMax, Columns.Length - 1);
            rowMax = Math.Min(rowMax, Rows.Length - 1);
            if (colMax < colMin || rowMax < rowMin)
                return;

            ClearContents(definition);
            for (int c = colMin; c <= colMax; c++)
            {
                for (int r = rowMin; r <= rowMax; r++)
                {
                    var cell = this[c, r];
                    if (cell != null && cell.Contents == null)
                        cell.Contents = definition;
                }
            }

            definition.BottomLeftCell = this[colMin, rowMin];
            definition.TopRightCell = this[colMax, rowMax];
        }

        /// <summary>
        /// Gives the definition the cells its element covers on the sheet, from BottomLeft, Width
        /// and Height. An element wholly off the grid takes no cells.
        /// </summary>
        internal void AssignContents(SheetElementDefinition definition)
        {
            var range = GetCellRange(definition.BottomLeft.X, definition.BottomLeft.X + definition.Width,
                definition.BottomLeft.Y, definition.BottomLeft.Y + definition.Height);
            if (range == null)
            {
                ClearContents(definition);
                return;
            }

            var (colMin, colMax, rowMin, rowMax) = range.Value;
            AssignContents(definition, colMin, colMax, rowMin, rowMax);
        }

        /// <summary>
        /// Gives the definition a block of rows by columns cells in the part of the title block its
        /// position uses: the first free block found from the position's corner or middle inward.
        /// When no block is free there, the block at that corner or middle is taken anyway.
        /// </summary>
        internal void AssignContents(SheetElementDefinition definition, int rows, int columns)
        {
            rows = Math.Max(rows, 1);
            columns = Math.Max(columns, 1);
            var region = GetRegion(definition.Position);

            var candidates = getBlockStarts(definition.Position, region, rows, columns);
            foreach (var (col, row) in candidates)
            {
                if (isFree(col, col + columns - 1, row, row + rows - 1, definition))
                {
                    AssignContents(definition, col, col + columns - 1, row, row + rows - 1);
                    return;
                }
            }

            var first = candidates.FirstOrDefault();
            AssignContents(definition, first.col, first.col + columns - 1, first.row, first.row + rows - 1);
        }

        /// <summary>
        /// Bottom left cells of every block of the size inside the region, nearest to the
        /// position's corner (or the region's middle) first.
        /// </summary>
        private List<(int col, int row)> getBlockStarts(SheetPositionType position, (int colMin, int colMax, int rowMin, int rowMax) region, int rows, int columns)
        {
            int lastCol = Math.Max(region.colMin, region.colMax - columns + 1);
            int lastRow = Math.Max(region.rowMin, region.rowMax - rows + 1);

            // The anchor is the block start at the position's side of the region.
            double anchorCol = isLeft(position) ? region.colMin : isRight(position) ? lastCol : (region.colMin + lastCol) / 2.0;
            double anchorRow = isBottom(position) ? region.rowMin : isTop(position) ? lastRow : (region.rowMin + lastRow) / 2.0;

            var starts = new List<(int col, int row)>();
            for (int c = region.colMin; c <= lastCol; c++)
                for (int r = region.rowMin; r <= lastRow; r++)
                    starts.Add((c, r));

            return starts.OrderBy(p => Math.Abs(p.col - anchorCol) + Math.Abs(p.row - anchorRow)).ToList();
        }

        private static bool isLeft(SheetPositionType p) => p == SheetPositionType.TopLeft || p == SheetPositionType.Left || p == SheetPositionType.BottomLeft;
        private static bool isRight(SheetPositionType p) => p == SheetPositionType.TopRight || p == SheetPositionType.Right || p == SheetPositionType.BottomRight;
        private static bool isTop(SheetPositionType p) => p == SheetPositionType.TopLeft || p == SheetPositionType.Top || p == SheetPositionType.TopRight;
        private static bool isBottom(SheetPositionType p) => p == SheetPositionType.BottomLeft || p == SheetPositionType.Bottom || p == SheetPositionType.BottomRight;

        /// <summary>
        /// Grows the definition's block as far as free cells allow inside the part of the title
        /// block its position uses, one row or column at a time on each side in turn. A block that
        /// overlaps other contents first moves to the free cell nearest its position.
        /// </summary>
        internal void ReCalculateExtents(SheetElementDefinition definition)
        {
            var region = GetRegion(definition.Position);

            int colMin, colMax, rowMin, rowMax;
            if (definition.BottomLeftCell != null && definition.TopRightCell != null)
            {
                colMin = Math.Max(definition.BottomLeftCell.ColumnIndex, region.colMin);
                colMax = Math.Min(definition.TopRightCell.ColumnIndex, region.colMax);
                rowMin = Math.Max(definition.BottomLeftCell.RowIndex, region.rowMin);
                rowMax = Math.Min(definition.TopRightCell.RowIndex, region.rowMax);
            }
            else
            {
                colMin = colMax = rowMin = rowMax = -1;
            }

            if (colMin > colMax || rowMin > rowMax || colMin < 0 || rowMin < 0 || !isFree(colMin, colMax, rowMin, rowMax, definition))
            {
                var seed = getBlockStarts(definition.Position, region, 1, 1).Where(p => isFree(p.col, p.row, definition)).ToList();
                if (seed.Count == 0)
                {
                    throw new NotEnoughSpaceException("Not enough space on the sheet.");
                }
                colMin = colMax = seed[0].col;
                rowMin = rowMax = seed[0].row;
            }

            bool grown = true;
            while (grown)
            {
                grown = false;
                if (colMin > region.colMin && isFree(colMin - 1, colMin - 1, rowMin, rowMax, definition)) { colMin--; grown = true; }
                if (colMax < region.colMax && isFree(colMax + 1, colMax + 1, rowMin, rowMax, definition)) { colMax++; grown = true; }
                if (rowMin > region.rowMin && isFree(colMin, colMax, rowMin - 1, rowMin - 1, definition)) { rowMin--; grown = true; }
                if (rowMax < region.rowMax && isFree(colMin, colMax, rowMax + 1, rowMax + 1, definition)) { rowMax++; grown = true; }
            }

            AssignContents(definition, colMin, colMax, rowMin, rowMax);
        }

        #endregion
    }
}
