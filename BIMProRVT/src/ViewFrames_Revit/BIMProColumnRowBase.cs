using System;
using System.Collections.Generic;
using System.Linq;

namespace ViewFrames_Revit
{
    /// <summary>
    /// Base for BIMProColumn and BIMProRow, these two items require the same information
    /// </summary>
    abstract class BIMProColumnRowBase
    {
        /// <summary>
        /// List of cells, updated in UpdateCollections
        /// </summary>
        internal BIMProCell[] Cells;

        /// <summary>
        /// List of cells, colated during grid building
        /// </summary>
        private List<BIMProCell> _cells;

        /// <summary>
        /// Grid object that this column or row resides in
        /// </summary>
        public BIMProGrid Grid { get; private set; }

        /// <summary>
        /// Index of column or row w/in grid
        /// </summary>
        public int Index { get; internal set; }
       
        /// <summary>
        /// Constructor function for column or row object
        /// </summary>
        /// <param name="grid">Grid that this object belongs to</param>
        /// <param name="index">Index of object in column or row collection in grid</param>
        public BIMProColumnRowBase(BIMProGrid grid, int index)
        {
            Grid = grid;
            Index = index;
            // Cells starts as an empty array, so Length checks work before UpdateCollections runs.
            Cells = new BIMProCell[0];
            _cells = new List<BIMProCell>();
        }

        /// <summary>
        /// Column or row contains cell at index
        /// </summary>
        /// <param name="index">Index of object to check for cell in</param>
        /// <returns></returns>
        public bool Contains(int index)
        {
            // This reads Cells, so cells added since the last UpdateCollections are not counted.
            return Cells.Length > index;
        }

        /// <summary>
        /// Add cell to correct collection
        /// </summary>
        /// <param name="cell">Cell to add</param>
        public void Add(BIMProCell cell)
        {
            // An added cell is not visible through Cells or the indexers until UpdateCollections
            // runs.
            _cells.Add(cell);
        }
       
        /// <summary>
        /// Update internal collection objects, this prevents having to cast from a list to an array every time someone here needs to know the cells collection
        /// </summary>
        public void UpdateCollections()
        {
            // This takes a snapshot in add order. The order in which initialize adds cells makes
            // an array position equal to the crossing row or column index.
            Cells = _cells.ToArray();
        }

    }


}
