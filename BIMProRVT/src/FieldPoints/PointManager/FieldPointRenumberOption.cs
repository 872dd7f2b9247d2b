/*
 * Three renumbering orders, stored as explicit values 0 to 2.
 */
namespace FieldPoints.PointManager
{
    public enum FieldPointRenumberOption
    {
        SelectionOrder = 0,
        Sequence = 1,
        RowOrder = 2
    }
}
