/*
 * Eight renumbering directions with values 0 to 7; adding 4 to a value gives the opposite
 * direction, e.g. 1 and 5.
 */
namespace FieldPoints.PointManager
{
    /// <summary>
    /// Renumber direction.
    /// </summary>
    public enum FieldPointRenumberDirection
    {
        LeftToRight = 0,
        TopLeftToBottomRight = 1,
        TopToBottom = 2,
        TopRightToBottomLeft = 3,
        RightToLeft = 4,
        BottomRightToTopLeft = 5,
        BottomToTop = 6,
        BottomLeftToTopRight = 7
    }
}
