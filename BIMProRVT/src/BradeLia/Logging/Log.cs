/*
 * Process-wide logger built on NLog, reached through the single Instance created when the type is
 * first used. The private constructor sets NLog's fast UTC time source, creates a log file target
 * in the temp folder and routes Info through Fatal to it; Initialize later records the application
 * year and creates the logs folder. Error also posts a LogErrorEvent, and Info posts a LogEvent on
 * request. ShutDown relies on LogsFolder having been set by Initialize.
 */
using NLog.Common;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json;
using NLog.Config;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using NLog;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Logging.Analytics.DataDog;

namespace BradeLia.Logging;

public class Log : ILogTemplate
{
    public static string? ApplicationYear { get; private set; } = "Unset";

    private static Logger _nLogger;
    private static LoggingConfiguration _logConfig;
    private static FileTarget _logFile;
    public static string LogsFolder;
    public static string ActiveLogFilePathName;
    public bool IsInitialized { get; private set; }

    /// <summary>
    /// Exceptions whose type full name contains "Cancel" in any letter case are dropped by the
    /// exception-taking Warn and Error overloads; a null exception matches no predicate.
    /// </summary>
    private IReadOnlyList<Predicate<Exception>> IgnoredExceptions = new List<Predicate<Exception>>()
    {
        ex => ex?.GetType().FullName.Contains("Cancel", StringComparison.InvariantCultureIgnoreCase) ?? false,
    };

    private Log()
    {
        // https://github.com/NLog/NLog/wiki/Time-Source
        // Use Timesource optimized for high-performance and reduced GC pressure
        NLog.Time.TimeSource.Current = new NLog.Time.FastUtcTimeSource();

        _nLogger = NLog.LogManager.GetCurrentClassLogger();
        // The timestamp uses the current culture's format, with slashes and colons turned into
        // hyphens so it can sit in a file name; any other separators are kept.
        string currentTime = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
        ActiveLogFilePathName = System.IO.Path.GetTempPath() + currentTime + "_LogFile.txt";

        // Setup the log file name and configuration details
        _logFile = new FileTarget("logfile")
        {
            FileName = ActiveLogFilePathName,

            // Coding advice: Wherever possible, use performance-optimized settings for targets (see Performance Advice)
            KeepFileOpen = true,
            OpenFileCacheTimeout = 30, // Recommended with KeepFileOpen=true
            ConcurrentWrites = false, // Better to not set this too high, since NLog will use many threads here 
            CleanupFileName = false, // Better to set this to false, when logging 10000 / second
        };

        _logConfig = new LoggingConfiguration();
        // Debug and Trace fall below this rule's Info minimum, so those calls write nothing until
        // the toggles below enable their levels.
        _logConfig.AddRule(LogLevel.Info, LogLevel.Fatal, _logFile);
        LogManager.Configuration = _logConfig;
    }

    public void Initialize(string addinSubPath, string applicationYear)
    {
        ApplicationYear = applicationYear;
        // Plain concatenation rather than Path.Combine, so addinSubPath must carry its own
        // backslashes: subPath "\Tools\" with year "Y" gives AppData\Tools\Y\Logs\.
        LogsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + addinSubPath + applicationYear + "\\Logs\\";

        if (!Directory.Exists(LogsFolder))
            Directory.CreateDirectory(LogsFolder);

        IsInitialized = true;
    }

    public void Debug(string message)
    {
        _nLogger.Debug(message);
    }

    public void Trace(string message)
    {
        _nLogger.Trace(message);
    }
    public void Info(string message)
    {
        Info(message, false);
    }
    /// <summary>
    /// The message goes to the last command tracker when one exists, is posted as an info event
    /// only when postDetails is true, and is always written to the file.
    /// </summary>
    public void Info(string message, bool postDetails, string settings = null)
    {
	    Analytics.CommandStack.LastTracker?.AddLog("info", message);

	    if (postDetails)
            new LogEvent(message, "info").Post();

        _nLogger.Info(message);
    }

    private bool IsIgnored(Exception ex) => IgnoredExceptions.Any(x => x(ex));

    public void Warn(Exception exception, string message)
    {
        if (IsIgnored(exception)) return;

        var exceptionMessage = message + Environment.NewLine + exception.Message;
        _nLogger.Warn(exceptionMessage + Environment.NewLine + exception.StackTrace);
    }

    public void Warn(string message)
    {
        _nLogger.Warn(message);
    }

    /// <summary>
    /// Posts the event before writing, and the file entry joins message, exception message and
    /// stack trace on separate lines.
    /// </summary>
    public void Error(Exception exception, string message)
    {
        if (IsIgnored(exception)) return;

        var exceptionMessage = message + Environment.NewLine + exception.Message;
        new LogErrorEvent(exception, message).Post();
        _nLogger.Error(exceptionMessage + Environment.NewLine + exception.StackTrace);
    }

    public void Error(Exception exception)
    {
        if (IsIgnored(exception)) return;

        new LogErrorEvent(exception).Post();
        _nLogger.Error(exception.Message + Environment.NewLine + exception.StackTrace);

    }

    public void Error(string message)
    {
        new LogErrorEvent(message).Post();
        _nLogger.Error(message);
    }

	public void Error(string message, System.Diagnostics.StackTrace stackTrace)
	{
		new LogErrorEvent(message, stackTrace).Post();
		_nLogger.Error($"{message}\nStackTrace: {stackTrace}");
	}

	/// <summary>
	/// The active file is handed to GetEncryptedFile before it is deleted, and NLog is shut down
	/// last; the returned string is not used here.
	/// </summary>
	public void ShutDown()
    {
        GetEncryptedFile();
        File.Delete(ActiveLogFilePathName);
        LogManager.Shutdown();
    }

    internal static string GetEncryptedFile()
    {
        string activeLogFilePathName = ActiveLogFilePathName;
        string logsFolder = LogsFolder;
        return new FileInfo(activeLogFilePathName).EncryptFile(logsFolder);
    }

    //debug mode hotkeys
    private static bool _debugModeEnabled = false;
    public static bool DebugModeEnabled => _debugModeEnabled;

    private static bool _traceModeEnabled = false;
    public static bool TraceModeEnabled => _traceModeEnabled;

    public static void ToggleDebugMode()
    {
        _nLogger.Info("ToggleDebugMode");
        //Toggle debug mode boolean
        _debugModeEnabled = !_debugModeEnabled;

        // Applies to every rule in the live configuration, then ReconfigExistingLoggers makes
        // existing loggers pick up the change; the toggle message itself is written at Info, so it
        // always reaches the file.
        if (_debugModeEnabled)
        {
            //enable logging levels
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                rule.EnableLoggingForLevel(LogLevel.Debug);
            }
        }
        else
        {
            //disable logging levels
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                rule.DisableLoggingForLevel(LogLevel.Debug);
            }
        }

        //Update logger settings
        LogManager.ReconfigExistingLoggers();
    }
    //debug mode hotkeys
    public static void ToggleTraceMode()
    {
        _nLogger.Info("ToggleTraceMode");
        //Toggle Trace mode boolean
        _traceModeEnabled = !_traceModeEnabled;

        // Same pattern for Trace; the two toggles are independent, so Trace can be on while Debug
        // is off.
        if (_traceModeEnabled)
        {
            //enable logging levels
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                rule.EnableLoggingForLevel(LogLevel.Trace);
            }
        }
        else
        {
            //disable logging levels
            foreach (LoggingRule rule in LogManager.Configuration.LoggingRules)
            {
                rule.DisableLoggingForLevel(LogLevel.Trace);
            }
        }

        //Update logger settings
        LogManager.ReconfigExistingLoggers();
    }

    /// <summary>
    /// Built by the static initializer, so the constructor's NLog setup runs once, on first use of
    /// the type.
    /// </summary>
    private static readonly Log instance = new Log();
    public static Log Instance => instance;
}
