/*
 * Process-wide logger built on NLog and reached through the single Log.Instance, with a command
 * model for analytics below it. The static instance is created on first use of the type, and its
 * constructor points NLog at a new timestamped file in the temp folder that records Info to Fatal
 * only. Initialize must then be called to set LogsFolder, because ShutDown hands the temp file to
 * an encryption step targeting that folder before deleting it and shutting NLog down. Error calls,
 * and Info with postDetails, also post analytics events, and the toggle methods switch Debug and
 * Trace output on every rule at run time.
 */
using BradeLia.Common.Log.Analytics.Models;
using BradeLia.Logging.Commands;
using BradeLia.Logging.Templates;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.Logging
{
	public partial class Log : ILogTemplate
	{
		/// <summary>
		/// Static NLog objects shared by every caller; the private constructor sets them.
		/// </summary>
		static NLog.Logger _nLogger;
		static NLog.Config.LoggingConfiguration _logConfig;
		static NLog.Targets.FileTarget _logFile;
		public static string LogsFolder;
		public static string ActiveLogFilePathName;

		public bool IsInitialized { get; private set; }

		public static string ApplicationYear { get; private set; } = "Unset";

		/// <summary>
		/// An exception is ignored if its type's full name contains "Cancel" in any case, such as
		/// OperationCanceledException or TaskCanceledException; a null exception matches nothing.
		/// Only the overloads taking an Exception consult this list.
		/// </summary>
		IReadOnlyList<Predicate<Exception>> IgnoredExceptions = new List<Predicate<Exception>>
		{
			ex => ex?.GetType().FullName.Contains("Cancel",StringComparison.InvariantCultureIgnoreCase)??false,
		};
		
		/// <summary>
		/// The folder path is the roaming AppData path, addinSubPath and the year concatenated with
		/// no separators added, so any separators have to come from addinSubPath. A missing folder
		/// is created.
		/// </summary>
		public void Initialize(string addinSubPath, string applicationYear)
		{
			ApplicationYear = applicationYear;
			LogsFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
				+ addinSubPath
				+ applicationYear
				+ @"\Logs\";

			if(!Directory.Exists(LogsFolder))
			{
				Directory.CreateDirectory(LogsFolder);
			}

			IsInitialized = true;
		}

		private Log()
		{
			// Sets NLog's timestamp source globally to the fast UTC clock.
			NLog.Time.TimeSource.Current = new NLog.Time.FastUtcTimeSource();

			_nLogger = NLog.LogManager.GetCurrentClassLogger();
			// DateTime.ToString follows the current culture, so slashes and colons are replaced
			// with hyphens to keep the result usable as a file name.
			var timeStamp = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
			ActiveLogFilePathName = Path.GetTempPath()
				+ timeStamp
				+ "_LogFile.txt";

			_logFile = new NLog.Targets.FileTarget("logfile")
				{
					FileName = ActiveLogFilePathName,
					KeepFileOpen = true,
					OpenFileCacheTimeout = 30,
					ConcurrentWrites = false,
					CleanupFileName = false,
				};

			_logConfig = new NLog.Config.LoggingConfiguration();

			// Only Info through Fatal reach the file at first; Debug and Trace calls are dropped
			// until the toggles enable those levels.
			_logConfig.AddRule(NLog.LogLevel.Info, NLog.LogLevel.Fatal, _logFile);

			NLog.LogManager.Configuration = _logConfig;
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
			Info(message, false,null);
		}

		/// <summary>
		/// Adds the message to the last tracker if there is one, optionally posts an analytics
		/// event, then writes it to the file.
		/// </summary>
		public void Info(string message, bool postDetails, string settings = null)
		{
			Analytics.CommandStack.LastTracker?.AddLog("info", message);

			if(postDetails)
			{
				var @event = new Analytics.DataDog.LogEvent(message, type: "info");
				@event.Post();
			}
			

			_nLogger.Info(message);
		}

		private bool IsIgnored(Exception ex) => IgnoredExceptions.Any(x => x(ex));

		/// <summary>
		/// Writes the message, the exception message and the stack trace on separate lines; no
		/// analytics event is posted for warnings.
		/// </summary>
		public void Warn(Exception exception, string message)
		{
			if(IsIgnored(exception))
			{
				return;
			}
			string formatedMessage = $"{message}{Environment.NewLine}{exception.Message}";
			_nLogger.Warn(formatedMessage + Environment.NewLine + exception.StackTrace);
		}

		public void Warn(string message)
		{
			_nLogger.Warn(message);
		}

		/// <summary>
		/// Posts the analytics event before writing to the file.
		/// </summary>
		public void Error(Exception exception, string message)
		{
			if(IsIgnored(exception))
			{
				return;
			}
			string formatedMessage = $"{message}{Environment.NewLine}{exception.Message}";
			var @event = new Analytics.DataDog.LogErrorEvent(exception, message);
			@event.Post();
			_nLogger.Error(formatedMessage + Environment.NewLine + exception.StackTrace);
		}

		public void Error(Exception exception)
		{
			if(IsIgnored(exception))
			{
				return;
			}
			var @event = new Analytics.DataDog.LogErrorEvent(exception);
			@event.Post();
			_nLogger.Error(exception.Message + Environment.NewLine + exception.StackTrace);
		}

		/// <summary>
		/// The string overloads skip the ignore filter and always post an event.
		/// </summary>
		public void Error(string message)
		{
			var @event = new Analytics.DataDog.LogErrorEvent(message);
			@event.Post();
			_nLogger.Error(message);
		}

		public void Error(string message, System.Diagnostics.StackTrace stackTrace)
		{
			var @event = new Analytics.DataDog.LogErrorEvent(message, stackTrace);
			@event.Post();
			_nLogger.Error($"{message}\nStackTrace: {stackTrace}");
		}

		/// <summary>
		/// Order matters: the encryption step reads the temp file before it is deleted, and NLog is
		/// shut down last.
		/// </summary>
		public void ShutDown()
		{
			var location = GetEncryptedFile();
			File.Delete(ActiveLogFilePathName);

			NLog.LogManager.Shutdown();
		}

		#region Toggle Extras

		public static bool DebugModeEnabled => _debugModeEnabled;

		public static bool TraceModeEnabled => _traceModeEnabled;

		/// <summary>
		/// Logs the toggle at Info so it is recorded either way, flips the flag, then enables or
		/// disables Debug on every rule. ReconfigExistingLoggers makes already-created loggers pick
		/// up the change.
		/// </summary>
		public static void ToggleDebugMode()
		{
			_nLogger.Info(nameof(ToggleDebugMode));

			_debugModeEnabled = !_debugModeEnabled;
			if(_debugModeEnabled)
			{
				foreach(var rule in NLog.LogManager.Configuration.LoggingRules)
				{
					rule.EnableLoggingForLevel(NLog.LogLevel.Debug);
				}
			}
			else
			{
				foreach(var rule in NLog.LogManager.Configuration.LoggingRules)
				{
					rule.DisableLoggingForLevel(NLog.LogLevel.Debug);
				}
			}
			NLog.LogManager.ReconfigExistingLoggers();
		}

		/// <summary>
		/// Same pattern as ToggleDebugMode, applied to the Trace level.
		/// </summary>
		public static void ToggleTraceMode()
		{
			_nLogger.Info(nameof(ToggleTraceMode));

			_traceModeEnabled = !_traceModeEnabled;
			if(_traceModeEnabled)
			{
				foreach(var rule in NLog.LogManager.Configuration.LoggingRules)
				{
					rule.EnableLoggingForLevel(NLog.LogLevel.Trace);
				}
			}
			else
			{
				foreach(var rule in NLog.LogManager.Configuration.LoggingRules)
				{
					rule.DisableLoggingForLevel(NLog.LogLevel.Trace);
				}
			}
			NLog.LogManager.ReconfigExistingLoggers();
		}

		#endregion Toggle Extras
	}

	public partial class Log
	{
		private static bool _debugModeEnabled = false;
		private static bool _traceModeEnabled = false;

		internal static string GetEncryptedFile()
		{
			var logs = new FileInfo(ActiveLogFilePathName);			
			return logs.EncryptFile(LogsFolder);
		}

		/// <summary>
		/// The static initializer runs the private constructor once, so NLog is configured on the
		/// first access to Log.
		/// </summary>
		private static readonly Log instance = new Log();

		public static Log Instance
		{
			get
			{
				return instance;
			}
		}
	}
}

namespace BradeLia.Logging.Commands
{
	/// <summary>
	/// Analytics description of one command run. ProductPrefix and Product read through
	/// BradeLiaProduct, so they throw NullReferenceException if it was constructed with null.
	/// </summary>
	public class BradeLiaCommand: IMSuiteCommand
	{
		public Common.Products.BradeLiaProduct BradeLiaProduct { get; }

		public string ProductPrefix => BradeLiaProduct.Prefix;

		public string Product => BradeLiaProduct.Name;

		public string SubGroup { get; set; }

		public string Name { get; set; }

		public string ModelName { get; set; }

		public string ModelYear { get; set; }

		public Analytics.ModelInfo ModelInfo { get; set; }

		public Analytics.NetworkInfo NetworkInfo { get; set; }

		public BradeLiaCommand(Common.Products.BradeLiaProduct product) : this()
		{
			BradeLiaProduct = product;
		}

		/// <summary>
		/// Chained to by the public constructor. Every settable property, AdditionalProperties
		/// included, starts as null.
		/// </summary>
		private BradeLiaCommand()
		{
		}

		public Dictionary<string, object> AdditionalProperties { get; set; }
	}
}
