/*
 * A grid column whose indexer returns its cells typed as BIMProViewCell. The constructor passes
 * its arguments unchanged to the base column.
 */
namespace ViewFrames_Revit.Views
{
    internal class BIMProViewColumn : BIMProColumn
    {
        #region Public properties
        /// <summary>
        /// The `as` cast gives null when the cell at that row is not a BIMProViewCell.
        /// </summary>
        public new BIMProViewCell this[int row]
        {
            get { return base[row] as BIMProViewCell; }
        }
		#endregion

		#region Constructors
		public BIMProViewColumn(BIMProGrid grid, int index, double width) : base(grid, index, width)
		{
		}
		#endregion
	}
}
