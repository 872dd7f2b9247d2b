/*
 * Represents one cell of a grid, found by its column and row indexes, with row indexes rising
 * upward. GetCellAt steps to one of eight neighbours through the grid indexer, which returns null
 * outside the grid. GetDirectionTo sorts any other cell into one of those eight directions.
 * Subclasses must set Grid, as BIMProViewCell does in its constructor, before GetCellAt is used.
 */
using System;

namespace ViewFrames_Revit
{
    /// <summary>
    /// A cell within the grid
    /// </summary>
    abstract class BIMProCell
    {
        /// <summary>
        /// Grid that cell belongs to
        /// </summary>
        public BIMProGrid Grid { get; protected set; }

        /// <summary>
        /// Index of column within grid, used with row to give unique coordinates
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// Index of row within grid, used with column to give unique coordinates
        /// </summary>
        public int RowIndex { get { return Row.Index; } }

        /// <summary>
        /// Coordinate Name of cell, used for debugging and brevity
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Column that cell belongs to
        /// </summary>
        public BIMProColumn Column { get; private set; }

        /// <summary>
        /// Row that cell belongs to
        /// </summary>
        public BIMProRow Row { get; private set; }

        /// <summary>
        /// Constructor function for BIMProCell
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        public BIMProCell(BIMProColumn column, BIMProRow row)
        {
            // Row must be set before Address is built, because RowIndex reads Row.Index.
            // ColumnIndex is copied only once, while RowIndex always reads the row's current
            // index. For column 2 and row 5, Address is "C:2, R:5".
            Column = column;
            Row = row;
            ColumnIndex = Column.Index;
            Address = "C:" + ColumnIndex + ", R:" + RowIndex;
        }

        /// <summary>
        /// Get a cell in a specified direction
        /// </summary>
        /// <param name="direction">Direction of cell to get</param>
        /// <returns>Cell in direction</returns>
        public BIMProCell GetCellAt(CellToCellDirection direction)
        {
            // "Up" adds one to the row and "Left" subtracts one from the column. At an edge, the
            // indexer returns null: from (0,3), UpLeft asks for Grid[-1,4] and gets null.
            BIMProCell cell = null;
            switch (direction)
            {
                case CellToCellDirection.UpLeft:
                    cell = Grid[ColumnIndex - 1, RowIndex + 1];
                    break;
                case CellToCellDirection.Up:
                    cell = Grid[ColumnIndex, RowIndex + 1];
                    break;
                case CellToCellDirection.UpRight:
                    cell = Grid[ColumnIndex + 1, RowIndex + 1];
                    break;
                case CellToCellDirection.Left:
                    cell = Grid[ColumnIndex - 1, RowIndex];
                    break;
                case CellToCellDirection.Right:
                    cell = Grid[ColumnIndex + 1, RowIndex];
                    break;
                case CellToCellDirection.DownLeft:
                    cell = Grid[ColumnIndex - 1, RowIndex - 1];
                    break;
                case CellToCellDirection.Down:
                    cell = Grid[ColumnIndex, RowIndex - 1];
                    break;
                case CellToCellDirection.DownRight:
                    cell = Grid[ColumnIndex + 1, RowIndex - 1];
                    break;
                // None leaves cell null, so the caller gets null.
                case CellToCellDirection.None:
                    break;
            }
            return cell;
        }

        /// <summary>
        /// Get the direction of a cell related to this one that you specify
        /// </summary>
        /// <param name="toCell">Cell you want to know direction to</param>
        /// <returns>CellToCellDirection of cell</returns>
        public CellToCellDirection GetDirectionTo(BIMProCell toCell)
        {
            var toReturn = CellToCellDirection.None;
            // A null target gives None rather than throwing.
            if (toCell == null)
            {
                return toReturn;
            }
            // Cells whose columns belong to different grids also give None.
            if (Column.Grid.Equals(toCell.Column.Grid))
            {
                if (ColumnIndex == toCell.ColumnIndex && RowIndex == toCell.RowIndex)
                {
                    toReturn = CellToCellDirection.None;
                }
                else if (ColumnIndex == toCell.ColumnIndex)
                {
                    // In the same column, a target with a lower row index lies Down, and a higher
                    // one lies Up.
                    if (RowIndex > toCell.RowIndex)
                    {
                        toReturn = CellToCellDirection.Down;
                    }
                    else
                    {
                        toReturn = CellToCellDirection.Up;
                    }
                }
                else if (RowIndex == toCell.RowIndex)
                {
                    // In the same row, a target with a lower column index lies Left, and a higher
                    // one lies Right.
                    if (ColumnIndex > toCell.ColumnIndex)
                    {
                        toReturn = CellToCellDirection.Left;
                    }
                    else
                    {
                        toReturn = CellToCellDirection.Right;
                    }
                }
                else
                {
                    // Away from both axes, the larger distance picks a straight direction, and
                    // equal distances give a diagonal. From (2,2) to (5,3), the row distance is 1
                    // and the column distance is 3, so the result is Right. From (2,2) to (0,0),
                    // both distances are 2, so the result is DownLeft.
                    var rowDistance = Math.Abs(RowIndex - toCell.RowIndex);
                    var columnDistance = Math.Abs(ColumnIndex - toCell.ColumnIndex);
                    if (RowIndex > toCell.RowIndex)
                    {
                        if (ColumnIndex > toCell.ColumnIndex)
                        {
                            if (rowDistance == columnDistance)
                            {
                                toReturn = CellToCellDirection.DownLeft;
                            }
                            else if (rowDistance > columnDistance)
                            {
                                toReturn = CellToCellDirection.Down;
                            }
                            else
                            {
                                toReturn = CellToCellDirection.Left;
                            }
                        }
                        else
                        {
                            if (rowDistance == columnDistance)
                            {
                                toReturn = CellToCellDirection.DownRight;
                            }
                            else if (rowDistance > columnDistance)
                            {
                                toReturn = CellToCellDirection.Down;
                            }
                            else
                            {
                                toReturn = CellToCellDirection.Right;
                            }
                        }
                    }
                    else
                    {
                        if (ColumnIndex > toCell.ColumnIndex)
                        {
                            if (rowDistance == columnDistance)
                            {
                                toReturn = CellToCellDirection.UpLeft;
                            }
                            else if (rowDistance > columnDistance)
                            {
                                toReturn = CellToCellDirection.Up;
                            }
                            else
                            {
                                toReturn = CellToCellDirection.Left;
                            }
                        }
                        else
                        {
                            if (rowDistance == columnDistance)
                            {
                                toReturn = CellToCellDirection.UpRight;
                            }
                            else if (rowDistance > columnDistance)
                            {
                                toReturn = CellToCellDirection.Up;
                            }
                            else
                            {
                                toReturn = CellToCellDirection.Right;
                            }
                        }
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// ToString override
        /// </summary>
        /// <returns>Address of cell</returns>
        public override string ToString()
        {
            // Address is fixed when the cell is built, so the text does not follow later changes
            // to ColumnIndex.
            return Address;
        }
    }
}
