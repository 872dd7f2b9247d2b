/*
 * Scope from which clash elements are gathered: whole model, active view or selection.
 */
namespace ClashDetection.UI.Utils
{
    public enum ClashElementsSource
    {
        Model = 0,
        ActiveView = 1,
        Selected = 2
    }
}
