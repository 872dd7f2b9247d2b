/*
 * Grid column whose indexer hands back its cells typed as BIMProViewCell.
 */
namespace ViewFrames_Revit.Views
{
    internal class BIMProViewColumn : BIMProColumn
    {
        public BIMProViewColumn(BIMProGrid grid, int index, double width) : base(grid, index, width) { }

        new public BIMProViewCell this[int row] { get { return base[row] as BIMProViewCell; } }

    }
}
