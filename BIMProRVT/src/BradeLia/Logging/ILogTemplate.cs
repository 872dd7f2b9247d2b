/*
 * Logging contract. Initialize takes an add-in sub-path and an application year, messages go out
 * at Debug, Trace, Info or Error, and ShutDown ends the logger.
 */
using BradeLia.Logging.Analytics;
using NLog;
using NLog.Config;
using NLog.Targets;
using System;
using System.Diagnostics;

namespace BradeLia.Logging
{
    public interface ILogTemplate
    {
        void Initialize(string addinSubPath, string applicationYear);

        void Debug(string message);
        void Trace(string message);
        void Info(string message);
        /// <summary>
        /// This Info overload adds a postDetails flag and an optional settings string that defaults
        /// to null.
        /// </summary>
        void Info(string message, bool postDetails, string settings = null);

        void Error(Exception exception, string message);
        void Error(Exception exception);
        void Error(string message);
        void Error(string message, StackTrace stackTrace);

        void ShutDown();
    }
}
