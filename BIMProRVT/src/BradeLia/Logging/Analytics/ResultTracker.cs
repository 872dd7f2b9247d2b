/*
 * Times and records one command run. The constructor registers the tracker in CommandStack and
 * starts a stopwatch, and while the command runs, log lines, errors, results and form-type
 * overrides are added. Dispose fixes the duration, settles the status, prepends the error and
 * form-type summaries to the message, posts a LogEvent and a usage event, and removes the tracker
 * from CommandStack. The whole summary is therefore produced at disposal, as when the tracker
 * wraps the command in a using block.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Analytics.DataDog;
using BradeLia.Logging.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace BradeLia.Logging.Analytics
{
    public class ResultTracker : IDisposable
    {
        public Guid CommandId { get; } = Guid.NewGuid();
        public string Log => string.Join(Environment.NewLine, Logs.Select(x => $"[{x.DateTime}][{x.Status}] {x.Message}"));
        public List<LogError> Errors { get; } = new List<LogError>();
        public IMSuiteCommand Command { get; set; }
        public Results Results { get; set; } = new Results();
        public string Description { get; set; }

        private Stopwatch stopwatch = new Stopwatch();

        public FormTypeMap FormTypeOverrides { get; } = new FormTypeMap();
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string> { };
        /// <summary>
        /// Failed maps to error; otherwise any recorded error gives warn, and a run with no errors
        /// gives info. For example, a succeeded run with one error reports warn.
        /// </summary>
        public string DataDogStatus =>
                Results.ResultStatus == Results.Status.Failed ? "error" :
                Errors.Any() ? "warn" : "info";

        public Dictionary<Results.Status, Func<Results, string>> StatusMesssageGetters { get; set; } = new Dictionary<Results.Status, Func<Results, string>> { };

        public ICollection ResultList { get; set; }

        List<LogEntry> Logs = new List<LogEntry>();
        public bool PostToChurn { get; set; } = true;
        public bool PostToDataDog { get; set; } = true;
        public Task<HttpResponseMessage> ChurnResponse { get; private set; }
        public LogEvent DataDogLogEvent { get; private set; }
        public Task<RestSharp.IRestResponse> DataDogResponse { get; private set; }

        /// <summary>
        /// errorsOnly turns off both postings, though Dispose still posts the log event when the
        /// status is not info.
        /// </summary>
        public ResultTracker(IMSuiteCommand command, ICollection resultList = null, bool errorsOnly = false)
        {
            PostToChurn = !errorsOnly;
            PostToDataDog = !errorsOnly;
            Command = command;

            CommandStack.Add(CommandId, this);
            ResultList = resultList;
            AddMessageHandling(Results.Status.Cancelled, "Cancelled");
            AddMessageHandling(Results.Status.Succeeded, "Succeeded");
            AddMessageHandling(Results.Status.Failed, "Failed: " + string.Join("\n", Errors.Select(err => err.Message)));
            stopwatch.Start();
        }

        /// <summary>
        /// Builds a command for a named event, taking subgroup, model name and year from
        /// CommandStack, with an empty subgroup when no command is running.
        /// </summary>
        public ResultTracker(string eventName, ICollection resultList = null, Dictionary<Results.Status, Func<Results, string>> statusMesssageGetters = null, string description = null, bool errorsOnly = false) : this(new BradeLiaCommand(BradeLiaProducts.CommandProduct) { Name = eventName, SubGroup = CommandStack.LastCommand?.SubGroup ?? string.Empty, ModelName = CommandStack.ModelName, ModelYear = CommandStack.ModelYear }, resultList, errorsOnly)
        {
            // A null map keeps the default handlers added by the chained constructor.
            StatusMesssageGetters = statusMesssageGetters ?? this.StatusMesssageGetters;
            Description = description;
        }
        public void AddLog(string status, string message)
        {
            Logs.Add(new LogEntry(status, message));
        }
        public void Dispose()
        {
            stopwatch.Stop();
            Results.Duration = stopwatch.Elapsed;
            // A nonzero code means an exception is being processed while the tracker is disposed,
            // and it is recorded as unhandled below.
            var ex = Marshal.GetExceptionCode();
            // With a result list, an unset status becomes Succeeded and the success count is the
            // list's size.
            if (this.ResultList != null)
            {
                if (this.Results.ResultStatus == Results.Status.None)
                {
                    this.Results.ResultStatus = Results.Status.Succeeded;
                }

                this.Results.SuccessCount = this.ResultList.Count;
            }

            // An exception forces Failed and skips the message getters. Otherwise the getter for
            // the final status, if one exists, replaces the message.
            if (ex != 0)
            {
                Errors.Add(new LogError { Message = $" \nUnhandled Exception: {ex}" });
                this.Results.ResultStatus = Results.Status.Failed;

            }
            else if (StatusMesssageGetters?.ContainsKey(this.Results.ResultStatus) ?? false)
            {
                this.Results.Message = StatusMesssageGetters[this.Results.ResultStatus](Results);
            }
            var errorMessage = Errors.Count > 0 ? $"(Errors: {Errors.Count})\n" : string.Empty;
            var mapString = FormTypeOverrides.MappedFormTypes.Any() ? $"(MappedFormTypes: " + string.Join("\n", FormTypeOverrides.MappedFormTypes.Select(x => $"{x.Key}: {x.Value.Count}")) + ")\n" : string.Empty;
            // Two errors, one mapped form type X with three items and no description give
            // "(Errors: 2)\n(MappedFormTypes: X: 3)\n" before the message.
            Results.Message = string.IsNullOrWhiteSpace(Description) ? errorMessage + mapString + Results.Message : errorMessage + mapString + Description + "\n" + Results.Message;
            // Posts when enabled or whenever the run ended in warn or error, so errors-only
            // trackers still report problems.
            if (PostToDataDog || DataDogStatus != LogStatus.Info)
            {
                DataDogLogEvent = new LogEvent(this);
                DataDogResponse = DataDogClient.PostAsync(DataDogLogEvent);
            }

            if (PostToChurn)
            {
                ChurnResponse = ChurnZeroClient.PostEvent(Command, Results, CommandStack.ActionChain);
            }

            // Undoes the registration made in the constructor.
            CommandStack.Remove(CommandId);
        }

        /// <summary>
        /// Both overloads replace any existing getter for that status.
        /// </summary>
        public void AddMessageHandling(Results.Status status, string message) => StatusMesssageGetters[status] = _ => message;
        public void AddMessageHandling(Results.Status status, Func<Results, string> messageGetter) => StatusMesssageGetters[status] = messageGetter;
    }

}
