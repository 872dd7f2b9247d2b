using System;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Row within grid
    /// </summary>
    abstract class BIMProRow : BIMProColumnRowBase
    {
        /// <summary>
        /// Height of row
        /// </summary>
        public double Height { get; private set; }

        /// <summary>
        /// Constructor function for BIMProRow object
        /// </summary>
        /// <param name="grid">Grid object that this row belongs to</param>
        /// <param name="index">Index of row within grid</param>
        /// <param name="height">Height of row in local units</param>
        public BIMProRow(BIMProGrid grid, int index, double height) : base(grid, index)
        {
            // The height is stored as given. Grids built through initialize give every row the
            // same height.
            Height = height;
        }

        /// <summary>
        /// Get cell at a specified column of this row
        /// </summary>
        /// <param name="col">Column index of cell</param>
        /// <returns></returns>
        public BIMProCell this[int col]
        {
            get
            {
                // A past-end column returns null. Cells is only filled by UpdateCollections.
                if (Cells.Length > col)
                {
                    return Cells[col];
                }
                return null;
            }
        }
    }
}
