/*
 * Sheet row whose column indexer casts base cells to sheet cells, null for other cell types.
 */
using BIMPro;

namespace ViewFrames_Revit.Sheets
{
	internal class BIMProSheetRow : BIMProRow
	{
		public BIMProSheetRow(BIMProGrid grid, int index, double height) : base(grid, index, height)
		{
		}

		public new BIMProSheetCell this[int col] => base[col] as BIMProSheetCell;
	}
}
