/*
 * Row type for view grids that passes grid, index and height unchanged to BIMProRow.
 */
using ViewFrames_Revit.Sheets;

namespace ViewFrames_Revit.Views
{
    internal class BIMProViewRow : BIMProRow
    {
        public BIMProViewRow(BIMProGrid grid, int index, double height) : base(grid, index, height)
        {
        }
    }
}
