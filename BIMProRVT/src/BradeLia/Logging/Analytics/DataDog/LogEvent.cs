/*
 * Builds the general log event sent to the analytics service, either from an explicit message and
 * status or from a ResultTracker. The tracker constructor copies the tracker's settings, log text,
 * results, command, status, errors and form-type overrides, so the event reflects the tracker's
 * state at the moment it is built. Post hands the event to DataDogClient without awaiting the
 * response.
 */
using Autodesk.Revit.DB;
using BradeLia.Common;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Commands;
using Newtonsoft.Json;
using System;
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
        public string status { get; set; }
        /// <summary>
        /// Defaults to the action chain at construction; the constructors below may overwrite it.
        /// </summary>
        public string message { get; set; } = CommandStack.ActionChain;
        public string service { get; } = "Logs";
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string> { };

        public string Log { get; set; }
        public Results Results { get; set; }
        public int ErrorCount => Errors.Count;
        public FormTypeMap FormTypeOverrides { get; set; }

        public LogEvent()
        {
        }

        public LogEvent(string message, string status)
        {
            this.message = message;
            this.status = status;
        }

        public LogEvent(ResultTracker tracker)
        {
            Action = CommandStack.ActionChain;

            // The results message is appended only when the tracker recorded errors, and a null
            // tracker gives just the action chain. The early return then leaves the other defaults
            // in place.
            message = tracker?.Errors?.Count > 0 ? $"{CommandStack.ActionChain}{Environment.NewLine}{tracker?.Results?.Message}" : $"{CommandStack.ActionChain}";
            

            if (tracker == null) return;
            Settings = tracker.Settings;
            Log = tracker.Log;
            Results = tracker.Results;
            Command = tracker.Command;
            status = tracker.DataDogStatus;
            Errors = tracker.Errors;
            FormTypeOverrides = tracker.FormTypeOverrides;
        }

        public void Post()
        {
            DataDogClient.PostAsync(this);
        }
    }
}
