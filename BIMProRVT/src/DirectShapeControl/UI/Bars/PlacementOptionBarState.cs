/*
 * Option bar states, with INITIAL at 0 and SWITCH at 1.
 */
namespace DirectShapeControl.UI.Bars
{
    public enum PlacementOptionBarState
    {
        INITIAL=0,
        SWITCH=1
    }
}
