/*
 * Wraps an exception or a message as a LogError. On Post, it hands the event to
 * DataDogClient.PostAsync and then records the same error on the last command tracker, if there is
 * one. The service name is built from the client's current environment and the application
 * product, and falls back to "anonymous" when no environment is known.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using RestSharp;
using System;
using System.Diagnostics;

namespace BradeLia.Logging.Analytics.DataDog
{
    public class LogErrorEvent : LogEnvironmentData, IDataDogLogEvent, IDataDogObject
    {
        public string dd_environment => BradeLiaFabRestClient.Instance?.CurrentEnvironment ?? "anonymous";
        /// <summary>
        /// Example: environment "prod" and product "Fab" give "BradeLia_prod_Fab"; with no product
        /// the name ends in "_".
        /// </summary>
        public string dd_service => "BradeLia_" + dd_environment + "_" + BradeLiaProducts.ApplicationProduct?.Name;
        public string ddsource => dd_service;
        public string ddtags { get; }
        public string hostname { get; }
        public string service { get; } = "Errors";
        public string status { get; } = "Error";
        /// <summary>
        /// Example: chain "Export" with an InvalidOperationException "Bad id" gives "Export
        /// &gt;&gt; Error: System.InvalidOperationException; Message: Bad id". With the string
        /// constructors, both exception parts are empty.
        /// </summary>
        public string message => CommandStack.ActionChain + " >> Error: " + Error?.Exception + "; Message: " + Error?._ex?.Message;
        public LogError Error { get; set; }

        /// <summary>
        /// The exception must not be null, since LogError reads its Message and StackTrace.
        /// </summary>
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
            Error = new LogError(message, default);
        }
        public LogErrorEvent(string message, StackTrace stackTrace)
        {
            Error = new LogError(message, stackTrace.ToString());
        }

        public void Post()
        {
            DataDogClient.PostAsync(this);
            var tracker = CommandStack.LastTracker;
            if (tracker != null)
            {
                tracker.AddLog(LogStatus.Error, Error?.Message);
                tracker.Errors.Add(Error);
            }
        }
    }
}
