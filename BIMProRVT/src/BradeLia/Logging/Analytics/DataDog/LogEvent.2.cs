/*
 * Builds a log event either from the current command context or from a ResultTracker, then passes
 * it to DataDogClient.PostAsync. Inherited initializers read the action chain and last command at
 * construction, so the event should be created while the command it describes is still current.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class LogEvent : LogEnvironmentData, IDataDogObject, IDataDogLogEvent
    {
        public string dd_environment => BradeLiaFabRestClient.Instance?.CurrentEnvironment ?? "anonymous";
        public string dd_service => "BradeLia_" + dd_environment + "_" + BradeLiaProducts.ApplicationProduct?.Name;
        public string ddsource => dd_service;
        public string ddtags { get; set; }
        public string hostname { get; set; }
        public string service { get; } = "Logs";
        public string message { get; set; } = CommandStack.ActionChain;
        public string status { get; set; }
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
        public string Log { get; set; }
        public Results Results { get; set; }
        public int ErrorCount => Errors.Count;
        public FormTypeMap FormTypeOverrides { get; set; }

        public LogEvent() { }

        public LogEvent(string message, string status)
        {
            this.message = message;
            this.status = status;
        }

        public LogEvent(ResultTracker tracker)
        {
            this.Action = CommandStack.ActionChain;
            // Example: chain "Copy" with two tracker errors and result message "3 failed" gives
            // "Copy", a newline, then "3 failed". With no errors, or a null tracker, only the
            // chain is kept.
            message = (tracker?.Errors?.Count > 0)
                ? CommandStack.ActionChain + System.Environment.NewLine + tracker?.Results?.Message
                : CommandStack.ActionChain;

            // A null tracker leaves Settings empty and status, Log and Results unset.
            if (tracker == null) return;

            Settings = tracker.Settings;
            Log = tracker.Log;
            Results = tracker.Results;
            Command = tracker.Command;
            status = tracker.DataDogStatus;
            // Shares the tracker's list rather than copying it, so errors added to the tracker
            // later also change ErrorCount.
            Errors = tracker.Errors;
            FormTypeOverrides = tracker.FormTypeOverrides;
        }


        public void Post()
        {
            DataDogClient.PostAsync(this);
        }
    }
}
