// Stand-in for the CAD host's UI framework (UIFramework, not the framework itself): written from the plug-in's callers.
namespace UIFramework
{
    public class RvtRibbonTab : Autodesk.Windows.RibbonTab
    {
        public string AutomationName { get; set; }
    }
}
