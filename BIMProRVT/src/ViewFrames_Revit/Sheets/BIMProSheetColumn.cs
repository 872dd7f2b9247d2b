/*
 * Sheet column whose row indexer casts base cells to sheet cells, null for other cell types.
 */
using BIMPro;

namespace ViewFrames_Revit.Sheets
{
	internal class BIMProSheetColumn : BIMProColumn
	{
		public BIMProSheetColumn(BIMProGrid grid, int index, double width) : base(grid, index, width)
		{
		}

		public new BIMProSheetCell this[int row] => base[row] as BIMProSheetCell;
	}
}
