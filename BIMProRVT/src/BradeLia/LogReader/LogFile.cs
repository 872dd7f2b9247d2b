/*
 * Turns log text lines into typed entries kept in Lines. Continuation lines are folded into the
 * entry before them, and each start-to-end command span also becomes a LogCommand entry. The
 * file-path constructor parses a whole file, and AppendLines parses and adds a later batch.
 * GetLastReadLines returns what the most recent of those two parsed. LogReader creates one LogFile
 * on its first read and feeds it later batches.
 */
using BradeLia.Net.Extensions.System_Classes;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BradeLia.LogReader
{
    class LogFile
    {
        #region Properties

        public List<LogLine> Lines { get; private set; }

        public string FilePathName { get; set; }

        #endregion

        public LogFile()
        {
            Lines = new List<LogLine>();
            // A read-only view of the empty list, so GetLastReadLines before any parse returns an
            // empty list.
            _lastReadLines = Lines.AsReadOnly();
        }

        #region Constructor

        public LogFile(string filePath) : this()
        {
            var textLines = new FileInfo(filePath).SafeReadAllLines();
            // Lines is replaced by a new list here, so the view is rebuilt on the next line to
            // follow it.
            Lines = readLines(textLines);
            _lastReadLines = Lines.AsReadOnly();
        }

        #endregion

        #region Functions

        public void AppendLines(string[] textLines)
        {
            // readLines numbers from 1 within the batch, so LineNo on appended entries counts
            // within textLines, not within the whole file.
            var newLines = readLines(textLines);
            // The first item of the new batch is dropped when it repeats the last stored item.
            if (newLines.FirstOrDefault()?.Equals(Lines.LastOrDefault()) == true)
            {
                newLines.RemoveAt(0);
            }
            Lines.AddRange(newLines);
            // Only the newly added entries are exposed as the last read, after the possible
            // first-item drop.
            _lastReadLines = newLines.AsReadOnly();
        }
        private System.Collections.ObjectModel.ReadOnlyCollection<LogLine> _lastReadLines;
        public List<LogLine> GetLastReadLines()
        {
            if (_lastReadLines == null) { return new List<LogLine>(); }
            return _lastReadLines.ToList();
        }

        /// <summary>
        /// Walks the text lines once and numbers every line from 1, including blank and unparsed
        /// ones, so LineNo is the position within textLines. commandName and commandBuffer are both
        /// non-null only while a command is open.
        /// </summary>
        private static List<LogLine> readLines(string[] textLines)
        {
            int lineNo = 1;
            var logLines = new List<LogLine>();
            LogLine lastLogLine = null;
            string commandName = null;
            List<LogLine> commandBuffer = null;

            foreach (var textLine in textLines)
            {
                var timeLineType = LogLine.GetLineType(textLine);

                // Blank or whitespace-only lines are counted but produce no entry.
                if (timeLineType == LogLineType.None)
                {
                    lineNo++;
                    continue;
                }

                // Non-blank text without a level marker is appended as " + text" to the last
                // stored entry, or dropped if none exists yet. Example: "   at Foo()" after an
                // error with description "Failed" turns it into "Failed + at Foo()".
                if (timeLineType == LogLineType.ExtraLine)
                {
                    lineNo++;
                    if (lastLogLine != null)
                    {
                        lastLogLine.AppendDescription(" + " + textLine.Trim());
                    }
                    continue;
                }

                LogLine logLine = null;
                switch (timeLineType)
                {
                    case LogLineType.Debug:
                        {
                            logLine = LogDebug.Create(lineNo, textLine);
                            break;
                        }
                    case LogLineType.Info:
                        {
                            logLine = LogInfo.Create(lineNo, textLine);
                            break;
                        }
                    case LogLineType.Error:
                        {
                            logLine = LogError.Create(lineNo, textLine);
                            break;
                        }

                    case LogLineType.InfoDocumentChanged:
                        {
                            logLine = LogInfoDocumentChanged.Create(lineNo, textLine);
                            break;
                        }
                    case LogLineType.InfoSelectionChanged:
                        {
                            logLine = LogInfoSelectionChanged.Create(lineNo, textLine);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                // Unparsed lines never become lastLogLine, so continuation lines after them go to
                // the entry before.
                if (logLine == null) { lineNo++; continue; }

                // The start entry is not tagged here because commandName is set only below; it
                // enters the new buffer directly and keeps no CommandName.
                if (!string.IsNullOrWhiteSpace(commandName))
                {
                    logLine.CommandName = commandName;
                    commandBuffer.Add(logLine);
                }

                // A description such as "RunExport start" opens a command named "RunExport". A
                // second start before an end replaces the open buffer, and its entries then belong
                // to no command.
                if (logLine.Description.StartsWith("Run") && logLine.Description.EndsWith(" start"))
                {
                    commandName = logLine.Description.ToString().Replace(" start", string.Empty);
                    commandBuffer = new List<LogLine>() { logLine };
                }

                // The end entry is already in the buffer from the append above (an entry ending in
                // " end" cannot be a start entry), so it appears once in the command's LogLines.
                if (!string.IsNullOrWhiteSpace(commandName) && logLine.Description.StartsWith(commandName) && logLine.Description.EndsWith(" end"))
                {
                    var logCommand = LogCommand.Create(commandName, commandBuffer);
                    if (logCommand != null)
                    {
                        logLines.Add(logCommand);
                    }
                    // Clearing both stops later entries from being tagged or buffered.
                    commandName = null;
                    commandBuffer = null;
                }


                // Every parsed entry is also stored on its own, so a command's entries appear both
                // here and inside its LogLines.
                logLines.Add(logLine);
                lastLogLine = logLine;

                lineNo++;

            }

            return logLines;
        }

        #endregion
    }
}
