/*
 * A row type that passes grid, index and height unchanged to BIMProRow.
 */
namespace ViewFrames_Revit.Views
{
    class BIMProViewRow : BIMProRow
    {
        public BIMProViewRow(BIMProGrid grid, int index, double height) : base(grid, index, height)
        {

        }
    }
}
