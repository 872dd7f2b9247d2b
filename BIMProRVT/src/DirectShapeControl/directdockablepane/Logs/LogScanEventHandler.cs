namespace DirectShapeControl.DirectDockablePane.Logs
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.UI;
    using BradeLia.Common.Products;
    using BradeLia.Logging.Analytics;
    using BradeLia.Revit.Application;
    using Newtonsoft.Json;

    /// <summary>
    /// Analytics event for a health-check scan.
    /// </summary>
    internal class LogScanEventHandler : LogEventHandler
    {
        [JsonProperty("Scan Info")]
        public ScanInfo ScanInfo { get; }
        /// <summary>
        /// Read live, so the view name reflects the active view at serialization time.
        /// </summary>
        internal UIApplication UIApp => RevitRunTime.UiApp;
        internal Autodesk.Revit.DB.View ActiveView => UIApp?.ActiveUIDocument?.ActiveView;

        // This must be a property that reads the value of the active view's name in realtime! Otherwise the log event will always report ActiveView as null.
        public string ActiveViewName => ActiveView?.Name ?? "Null";

        public LogScanEventHandler(string name, string modelName, string modelYear, BradeLiaProduct product, ScanInfo scanInfo, string subGroup = "Scan")
            : base(name, modelName, modelYear, product, subGroup)
        {
            // Held by reference, so the serialized counts are those present when the event is
            // written.
            ScanInfo = scanInfo;
        }
    }
}
