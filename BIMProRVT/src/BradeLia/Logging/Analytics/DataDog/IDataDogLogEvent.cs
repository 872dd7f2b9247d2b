/*
 * A DataDog log event as read-only strings: source, message, tags, host, service, status, and
 * environment and service under dd_ names.
 */
using BradeLia.Logging.Analytics.DataDog;

namespace BradeLia.Logging.Analytics.DataDog
{
    public interface IDataDogLogEvent : IDataDogObject
    {
        string ddsource { get; }
        string message { get; }
        string ddtags { get; }
        string hostname { get; }
        string service { get; }
        string status { get; }
        string dd_environment { get; }
        string dd_service { get; }
    }
}
