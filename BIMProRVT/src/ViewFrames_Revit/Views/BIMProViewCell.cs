using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.VectorMath;
using System;
using System.Linq;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// A cell within a view grid
    /// </summary>
    class BIMProViewCell : BIMProCell
    {
        // A reference to the contents of a cell
        private BIMProViewCellContents _contents;

        /// <summary>
        /// Casted Grid
        /// </summary>
        public new BIMProViewGrid Grid
        {
            get
            {
                // Returns null when the base grid is not a view grid.
                return base.Grid as BIMProViewGrid;
            }
        }
        
        /// <summary>
        /// Casted column
        /// </summary>
        public new BIMProViewColumn Column
        {
            get
            {
                return base.Column as BIMProViewColumn;
            }
        }

        /// <summary>
        /// Casted row
        /// </summary>
        public new BIMProViewRow Row
        {
            get
            {
                return base.Row as BIMProViewRow;
            }
        }

        /// <summary>
        /// Get the contents of this cell
        /// </summary>
        public BIMProViewCellContents Contents
        {
            get
            {
                // A null value is recreated here, so Contents never returns null.
                if (_contents == null)
                {
                    _contents = new BIMProViewCellContents();
                }
                return _contents;
            }
        }

        /// <summary>
        /// Constructor function for BIMProViewCell
        /// </summary>
        /// <param name="column"></param>
        /// <param name="row"></param>
        public BIMProViewCell(BIMProViewGrid grid, BIMProColumn column, BIMProRow row) : base(column, row)
        {
            // The base Grid is assigned here because the base constructor does not set it.
            base.Grid = grid;
            _contents = new BIMProViewCellContents();
        }

        /// <summary>
        /// Base equals override for cells
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var cell = obj as BIMProViewCell;
            if (cell == null)
            {
                return false;
            }
            // Equality uses the grid and the indices, matching GetHashCode, so cells behave as
            // dictionary or set keys.
            return Grid.Equals(cell.Grid) && ColumnIndex == cell.ColumnIndex && RowIndex == cell.RowIndex;
        }

        /// <summary>
        /// Override hashcode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // This is a plain sum, so cells like (1,2) and (2,1) share a hash. It stays consistent
            // with Equals, and int addition wraps on overflow.
            return Grid.GetHashCode() + ColumnIndex.GetHashCode() + RowIndex.GetHashCode();
        }

        
        /// <summary>
        /// Get the exact center point of this shape
        /// </summary>
        /// <returns></returns>
        public XYZ GetCenterCoordinate()
        {
            // The centre is the grid's bottom-left point plus half-cell offsets along the view's
            // up and right directions. It uses this cell's row height and column width, so it
            // assumes uniform sizes below and to the left. For example, column 2 with width 10
            // gives 25 along the right direction.
            return Grid.BottomLeftCoord
                .Add(Grid.SketchableView.View.UpDirection.Multiply(Row.Height * (RowIndex + 0.5))) 
                .Add(Grid.SketchableView.View.RightDirection.Multiply(Column.Width * (ColumnIndex + 0.5)));
        }

        /// <summary>
        /// Get cell at a specified direction from this cell
        /// </summary>
        /// <param name="direction"></param>
        /// <returns></returns>
        public new BIMProViewCell GetCellAt(CellToCellDirection direction)
        {
            // Returns null off the grid or when the neighbour is not a view cell.
            return base.GetCellAt(direction) as BIMProViewCell;
        }
    }
}
