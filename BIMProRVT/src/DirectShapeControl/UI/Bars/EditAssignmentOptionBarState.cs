/*
 * Declares seven named states, numbered zero through six by default.
 */
namespace DirectShapeControl.UI.Bars
{
    public enum EditAssignmentOptionBarState
    {
        INITIAL ,
        EDIT ,
        FINISH ,
        CANCEL ,
        SWITCH ,
        LINKED_SWITCH ,
        CLEAR
    }
}
