namespace DirectShapeControl.DirectDockablePane.Logs
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using BradeLia.Common.Products;
    using BradeLia.Logging.Analytics;
    using BradeLia.Revit.Application;
    using Newtonsoft.Json;

    /// <summary>
    /// Analytics event for applying hanger settings; the subgroup is always "Event Handler".
    /// </summary>
    internal class ApplySettingsEventHandler : LogEventHandler
    {
        [JsonProperty("Apply Hanger Settings Info")]
        public ApplySettingsInfo ApplySettingsInfo { get; }
        /// <summary>
        /// Read live through RevitRunTime, so the reported view is whatever is active when the
        /// event is serialized.
        /// </summary>
        internal UIApplication UIApp => RevitRunTime.UiApp;
        internal Autodesk.Revit.DB.View ActiveView => UIApp?.ActiveUIDocument?.ActiveView;

        // This must be a property that reads the value of the active view's name in realtime! Otherwise the log event will always report ActiveView as null.
        public string ActiveViewName => ActiveView?.Name ?? "Null";

        public ApplySettingsEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product, ApplySettingsInfo applySettingsInfo)
            : base(name, modelName, modelYear, product, "Event Handler")
        {
            // Held by reference, so counts updated after construction still reach the log.
            ApplySettingsInfo = applySettingsInfo;
        }
    }
}
