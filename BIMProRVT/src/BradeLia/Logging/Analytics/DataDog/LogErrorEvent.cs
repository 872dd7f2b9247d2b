/*
 * Wraps a failure as an error log event, building a LogError from an exception, a message or a
 * stack trace. Post sends the event without awaiting it. It then records the same error on the
 * last tracker in CommandStack, so the error also appears in that tracker's log and in its error
 * list.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Diagnostics;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class LogErrorEvent : LogEnvironmentData, IDataDogLogEvent
    {
        public string service { get; } = "Errors";
        public string dd_environment => BradeLiaFabRestClient.Instance?.CurrentEnvironment ?? "anonymous";
        public string dd_service => "BradeLia_" + dd_environment + "_" + Common.Products.BradeLiaProducts.ApplicationProduct?.Name;
        public string ddsource => dd_service;
        /// <summary>
        /// Combines the action chain with the exception's type name and raw message; for
        /// message-only errors both parts are empty.
        /// </summary>
        public string message => $"{CommandStack.ActionChain} >> Error: {Error?.Exception}; Message: {Error?._ex?.Message}";
        public string ddtags { get; }
        public string hostname { get; }
        public string status { get; } = "Error";

        public LogError Error { get; set; }

        public LogErrorEvent(Exception _ex)
        {
            Error = new LogError(_ex);
        }

        public LogErrorEvent(Exception _ex, string message)
        {
            Error = new LogError(_ex, message);
        }

        public LogErrorEvent(string message)
        {
            Error = new LogError(message, null);
        }

        /// <summary>
        /// stackTrace must not be null, because it is converted to text here.
        /// </summary>
        public LogErrorEvent(string message, StackTrace stackTrace)
        {
            Error = new LogError(message, stackTrace.ToString());
        }
        public void Post()
        {
            DataDogClient.PostAsync(this);
            var lastResultTracker = CommandStack.LastTracker;
            lastResultTracker?.AddLog(LogStatus.Error, Error?.Message);
            lastResultTracker?.Errors.Add(Error);
        }
    }
}
