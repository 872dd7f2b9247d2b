/*
 * Base data shared by log events: command assembly details, sub-group, action chain, login
 * version, token, machine details and collected errors. Initializers read CommandStack and login
 * state once at construction, while the assembly names and ErrorDict are recomputed on each read.
 * LogError holds a message, a stack and a timestamp, plus the exception when there is one.
 */
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging.Commands;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BradeLia.Logging.Analytics
{
    public class LogEnvironmentData
    {
        /// <summary>
        /// Uses the runtime type of Command, so it names the assembly that defines the concrete
        /// command class; it is null when no command is set.
        /// </summary>
        public string AssemblyName => Command?.GetType()?.Assembly?.GetName()?.Name;
        public string AssemblyVersion => Command?.GetType()?.Assembly?.GetName()?.Version?.ToString();
        public string SubGroup { get; set; } = CommandStack.LastCommand?.SubGroup;
        //Command Chain
        public string Action { get; set; } = CommandStack.ActionChain;
        public string Version = LoginData.Instance(LoginApplication.Revit)?.ApplicationVersion;
        public BradeLiaToken Token => BradeLiaFabRestClient.Instance.Token;
        public MachineInfo MachineInfo => MachineInfo.Instance;
        [JsonIgnore]
        public List<LogError> Errors { get; set; } = new List<LogError>();
        /// <summary>
        /// Errors is left out of JSON and exposed here keyed by position instead: errors a and b
        /// become {0: a, 1: b}.
        /// </summary>
        public IReadOnlyDictionary<int, LogError> ErrorDict => Errors.Select((item, index) => (item, index)).ToDictionary(x => x.index, x => x.item);
        public IMSuiteCommand Command { get; set; } = CommandStack.LastCommand;
    }
    public class LogError
    {
        public string Message { get; set; }
        public string Stack { get; set; }
        public DateTime DateTime { get; set; } = DateTime.Now;
        public string Exception => _ex?.GetType().FullName;
        public Exception _ex { get; set; }
        public LogError() { }
        /// <summary>
        /// Joins the two messages with a pipe: message "Saving" and exception message "Disk full"
        /// give "Saving|Disk full".
        /// </summary>
        public LogError(Exception ex, string message) : this(message + "|" + ex.Message, ex.StackTrace)
        {
            _ex = ex;
        }
        public LogError(Exception ex) : this(ex.Message, ex.StackTrace)
        {
            _ex = ex;
        }
        public LogError(string message, string stack)
        {
            Message = message;
            Stack = stack;
        }
        /// <summary>
        /// Lets an Exception, or an (exception, message) tuple, be used wherever a LogError is
        /// expected, as in Errors.Add(ex).
        /// </summary>
        public static implicit operator LogError(Exception ex) => new LogError(ex);
        public static implicit operator LogError((Exception ex, string message) tuple) => new LogError(tuple.ex, tuple.message);
    }
}
