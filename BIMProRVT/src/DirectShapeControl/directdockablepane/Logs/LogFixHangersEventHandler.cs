namespace DirectShapeControl.DirectDockablePane.Logs
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using BradeLia.Common.Products;
    using BradeLia.Logging.Analytics;
    using BradeLia.Revit.Application;
    using Newtonsoft.Json;

    /// <summary>
    /// Analytics event for a hanger repair run.
    /// </summary>
    internal class LogFixHangersEventHandler : LogEventHandler
    {
        [JsonProperty("Fix Results")]
        public FixHangersInfo FixResults { get; }

        /// <summary>
        /// Read on every access, so values match the state at serialization time, not at
        /// construction.
        /// </summary>
        internal UIApplication UIApp => RevitRunTime.UiApp;
        internal Autodesk.Revit.DB.View ActiveView => UIApp?.ActiveUIDocument?.ActiveView;

        // This must be a property that reads the value of the active view's name in realtime! Otherwise the log event will always report ActiveView as null.
        public string ActiveViewName => ActiveView?.Name ?? "Null";

        /// <summary>
        /// Results are held by reference, so counts updated after construction still appear in the
        /// log.
        /// </summary>
        public LogFixHangersEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product, FixHangersInfo fixResults, string subGroup = "Fix hangers")
            : base(name, modelName, modelYear, product, subGroup)
        {
            FixResults = fixResults;
        }
    }
}
