/*
 * Fixed GUID-string identifier and title for the clash detection dockable pane.
 */
namespace ClashDetection.Revit
{
    public static class Constants
    {
        public const string ClashDetectionDockablePaneId = "{94F00336-BE7E-4C90-BB57-C6BF278E9AD0}";
        public const string ClashDetectionDockablePaneTitle = "Clash Detection";
    }
}
