/*
 * Holds one error's message, stack text, time and optional exception. Implicit conversions let an
 * Exception or an (Exception, message) tuple be used wherever a LogError is expected.
 */
using System;
using System.Collections.Generic;

namespace BradeLia.Logging.Analytics
{
    public class LogError
    {
        public string Message { get; set; }
        public string Stack { get; set; }
        public string Exception => _ex?.GetType().FullName;
        public Exception _ex { get; set; }

        public DateTime DateTime { get; set; } = DateTime.Now;
        
        public LogError()
        {
        }

        /// <summary>
        /// Prefixes the caller's message to the exception's, so "Export" and "Timeout" give
        /// "Export|Timeout"; ex must not be null.
        /// </summary>
        public LogError(Exception ex, string message) : this($"{message}|{ex.Message}", ex.StackTrace)
        {
            this._ex = ex;
        }

        public LogError(Exception ex) : this(ex.Message, ex.StackTrace)
        {
            this._ex = ex;
        }

        public LogError(string message, string stack)
        {
            this.Message = message;
            this.Stack = stack;
        }

        public static implicit operator LogError(Exception ex) => new LogError(ex);
        public static implicit operator LogError((Exception ex, string message) tuple) => new LogError(tuple.ex, tuple.message);
    }
}
