// Stand-in for the CAD host's UI framework (UIFramework, not the framework itself): written from the plug-in's callers.
namespace UIFramework
{
    public class RvtRibbonTab : Autodesk.Windows.RibbonTab
    {
        public string AutomationName { get; set; }
    }

    /// <summary>
    /// The host's options bar, the strip under the ribbon where the running tool shows its options (while several
    /// elements are picked, the host's own Finish and Cancel). HostBar is the host's own bar and AddInBar the place
    /// beside it that shows an add-in's bar. The host program sets both when it builds its main window; with no
    /// window (as here) both stay null.
    /// </summary>
    public static class OptionsBarPlace
    {
        public static System.Windows.FrameworkElement HostBar { get; set; }

        public static System.Windows.Controls.ContentControl AddInBar { get; set; }
    }
}
