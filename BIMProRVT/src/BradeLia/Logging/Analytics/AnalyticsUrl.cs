using System;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// Where the usage analytics are sent. Each address is a setting, read from an environment
    /// variable (BRADELIA_DATADOG_EVENTS_URL, BRADELIA_DATADOG_LOGS_URL, BRADELIA_MIXPANEL_URL,
    /// BRADELIA_CHURNZERO_URL) when the add-in loads; an address that is not set points at this
    /// machine.
    /// </summary>
    internal static class AnalyticsUrl
    {
        public static readonly string DataDogEvents = read("DATADOG_EVENTS", "http://localhost:50010/api/v1/events");

        public static readonly string DataDogLogs = read("DATADOG_LOGS", "http://localhost:50010/api/v2/logs");

        public static readonly string MixPanel = read("MIXPANEL", "http://localhost:50011/track");

        public static readonly string ChurnZero = read("CHURNZERO", "http://localhost:50012/i");

        private static string read(string name, string localAddress)
        {
            var setting = Environment.GetEnvironmentVariable("BRADELIA_" + name + "_URL");
            return Uri.TryCreate(setting, UriKind.Absolute, out var address) ? address.ToString() : localAddress;
        }
    }
}
