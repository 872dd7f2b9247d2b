namespace ViewFrames_Revit
{
    /// <summary>
    /// Column within grid
    /// </summary>
    abstract class BIMProColumn : BIMProColumnRowBase
    {
        /// <summary>
        /// Gets or Sets width of this column
        /// </summary>
        public double Width { get; private set; }

        /// <summary>
        /// Constructor function for BIMProColumn object
        /// </summary>
        /// <param name="grid">Grid this column belongs to</param>
        /// <param name="index">Column index in grid</param>
        /// <param name="width">Width of column</param>
        public BIMProColumn(BIMProGrid grid, int index, double width) : base(grid, index)
        {
            // The width is stored as given. Grids built through initialize give every column the
            // same width.
            Width = width;
        }

        /// <summary>
        /// Get cell at a specified row in this column
        /// </summary>
        /// <param name="row">Row index of cell</param>
        /// <returns></returns>
        public BIMProCell this[int row]
        {
            get
            {
                // A negative or past-end row returns null instead of throwing. Cells is only
                // filled by UpdateCollections, so before that every lookup returns null.
                if (Cells.Length > row && row >= 0)
                {
                    return Cells[row];
                }
                return null;
            }
        }

    }
}
