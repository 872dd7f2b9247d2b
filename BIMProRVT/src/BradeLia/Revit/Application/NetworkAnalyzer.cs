/*
 * Creates one NetworkInfo on the first request and caches it in a static property, so every later
 * call returns the same instance.
 */
using Autodesk.Revit.UI;
using BradeLia.Logging;

namespace BradeLia.Revit.Application {
    class NetworkAnalyzer {

        static BradeLia.Logging.Analytics.NetworkInfo NetworkInfo { get; set; }

        internal static BradeLia.Logging.Analytics.NetworkInfo GetNetworkInfo() {
            if (NetworkInfo == null) {
                NetworkInfo = new BradeLia.Logging.Analytics.NetworkInfo();
            }
            return NetworkInfo;
        }
    }
}
