/*
 * Reads a log file incrementally through one shared instance. The first Read parses the whole file
 * into a LogFile; each later Read skips the line count already recorded and appends the rest.
 * After each read, the entries just parsed are split into errors, commands, infos and debugs. Each
 * group is written as a tab-separated file into a new time-named folder under the temp path and
 * passed to EncryptFile.
 */
using System.IO;
using System.Linq;
using System;
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;

namespace BradeLia.LogReader
{
    public class LogReader
    {
        #region Instance

        private static readonly LogReader _instance = new LogReader();
        public static LogReader Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion

        internal LogFile LogFile { get; private set; }

        /// <summary>
        /// Count of text lines already consumed, used as the skip count on later reads.
        /// </summary>
        private int _linesRead;

        #region Constructor

        private LogReader() { }
        #endregion

        #region Functions
        public void Read(string filePathName)
        {
            var fileInfo = new FileInfo(filePathName);

            // A missing file returns without parsing or exporting.
            if (!fileInfo.Exists) { return; }

            // Only the first call that finds a file creates the LogFile; later calls, whatever
            // path they get, append into it.
            if (LogFile == null)
            {
                LogFile = new LogFile(filePathName);
                // Set from the LineNo of the last stored entry, or 0 when the file produced no
                // entries.
                _linesRead = LogFile.Lines.LastOrDefault() == null ? 0 : LogFile.Lines.LastOrDefault().LineNo;
            }
            else
            {
                var allLines = fileInfo.SafeReadAllLines();
                // Skips the total count of lines already read by earlier calls.
                var skip = _linesRead;
                var textLines = allLines.Skip(skip).ToArray();
                // Adds the count of newly taken lines so the next call skips them too.
                _linesRead += textLines.Length;
                LogFile.AppendLines(textLines);
            }
            var lastReadLines = LogFile.GetLastReadLines();
            // Slashes and colons from the culture-formatted time are replaced, since they are not
            // allowed in folder names.
            var timeFolder = DateTime.Now.ToString().Replace("/", "-").Replace(":", "-");
            var folderPath = Path.GetTempPath() + timeFolder + "\\";

            #region Errors
            // Each group is exported even when it is empty.
            var logErrors = lastReadLines.OfType<LogError>().ToList();
            var logErrorFilePathName = Path.Combine(folderPath, "LogErrors.csv");
            ExportToEncryptedTSV(logErrorFilePathName, logErrors);
            #endregion

            #region Commands
            var logCommands = lastReadLines.OfType<LogCommand>().ToList();
            var logCommandFilePathName = Path.Combine(folderPath, "LogCommands.csv");
            ExportToEncryptedTSV(logCommandFilePathName, logCommands);
            #endregion

            #region Infos
            // The two changed-event kinds derive from LogLine, not LogInfo, so they are named here
            // along with LogInfo.
            var laInfos = lastReadLines.Where(p => p is LogInfo || p is LogInfoDocumentChanged || p is LogInfoSelectionChanged).ToList();
            var laInfosFilePathName = Path.Combine(folderPath, "LogInfos.csv");
            ExportToEncryptedTSV(laInfosFilePathName, laInfos);
            #endregion

            #region Debugs
            var logDebugs = lastReadLines.OfType<LogDebug>().ToList();
            string debugFilePathName = Path.Combine(folderPath, "LogDebugs.csv");
            ExportToEncryptedTSV(debugFilePathName, logDebugs);
            #endregion
        }

        /// <summary>
        /// Builds a table from the items, writes it as tab-separated text at the path, and returns
        /// what EncryptFile gives for the containing folder; Read ignores that return value.
        /// </summary>
        public string ExportToEncryptedTSV<T>(string filePathName, IEnumerable<T> LogLines)
        {
            FileInfo file = new FileInfo(filePathName);
            string folderPath = Path.GetDirectoryName(file.FullName);
            var data = LogLines.CreateDataTable();
            data.CreateTsv(file.FullName);
            return file.EncryptFile(folderPath);
        }
        #endregion
    }
}
