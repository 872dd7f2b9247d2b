/*
 * Parses the text lines of a journal into typed JournalLine records, keeps them in Lines, and
 * remembers which records came from the most recent parse. The file-path constructor parses the
 * whole file. AppendLines parses a later chunk, drops a leading record that equals the current
 * last one, and appends the rest. readLines walks the text once, carrying forward the latest
 * timestamp it has seen and joining command lines that continue with a trailing underscore.
 * GetLastReadLines then hands out a copy of the newest batch.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

using BradeLia.Net.Extensions.System_Classes;

namespace BradeLia.RevitJournaling
{
    internal class JournalFile
    {
        //Fields
        private ReadOnlyCollection<JournalLine> _lastReadLines;

        //Properties
        public List<JournalLine> Lines { get; private set; }
        public string FilePathName { get; set; }

        //Constructors
        public JournalFile()
        {
            Lines = new List<JournalLine>();
            _lastReadLines = new ReadOnlyCollection<JournalLine>(Lines);
        }

        public JournalFile(string filePath)
            : this()
        {
            // The chained parameterless constructor has already set an empty list, which the
            // parsed records replace here.
            var allLines = new FileInfo(filePath).SafeReadAllLines();
            Lines = readLines(allLines);
            _lastReadLines = new ReadOnlyCollection<JournalLine>(Lines);
        }

        //Methods
        public void AppendLines(string[] textLines)
        {
            var lines = readLines(textLines);
            // The first new record is compared with the current last one through Equals and
            // dropped when they match, so a repeated boundary line is not stored twice. Count is
            // checked first because an empty batch has no first record.
            if(lines.Count > 0 && lines.FirstOrDefault().Equals(Lines.LastOrDefault()))
                lines.RemoveAt(0);

            Lines.AddRange(lines);
            // Only the records actually appended become the last-read batch, not the whole Lines
            // list.
            _lastReadLines = new ReadOnlyCollection<JournalLine>(lines);
        }

        public List<JournalLine> GetLastReadLines()
        {
            if (_lastReadLines == null)
                return new List<JournalLine>();

            // Returns a copy, so callers cannot change the stored batch through the result.
            return _lastReadLines.ToList();
        }

        #region Private Statics

        /// <summary>
        /// Line numbers start at 1 on every call, so records from AppendLines are numbered within
        /// their own chunk. Blank lines fall through the switch, create nothing and only advance
        /// the count.
        /// </summary>
        private static List<JournalLine> readLines(string[] textLines)
        {
            var lineNo = 1;
            var dateTime = string.Empty;
            var commandValue = string.Empty;
            var commandLineNo = 0;
            var lines = new List<JournalLine>();

            foreach (var textLine in textLines)
            {
                JournalLine line = null;

                // A line carrying a timestamp updates dateTime. Lines without one inherit the last
                // timestamp seen earlier in the same call, or an empty string before any.
                var checkDT = readDateTime(textLine);
                if (!checkDT.Equals(string.Empty)) dateTime = checkDT;

                var lineType = JournalLine.GetLineType(textLine);
                switch (lineType)
                {
                    case LineType.Comment:
                        var commentType = JournalLine.GetErrorType(textLine);
                        switch (commentType)
                        {
                            case ErrorType.None:
                                // Plain comments containing any entry of _ignorableComments are
                                // skipped, but they still advance lineNo so later numbers stay
                                // aligned with the text.
                                if (_ignorableComments.Any(p => textLine.Contains(p)))
                                {
                                    lineNo++;
                                    continue;
                                }
                                line = new JrnComment(dateTime, lineNo, textLine);
                                break;
                            case ErrorType.DBG_INFO: case ErrorType.DBG_WARN : case ErrorType.DBG_ERROR:
                                line = new JrnErrorDebug(dateTime, lineNo, textLine);
                                break;
                            case ErrorType.Exception:
                                line = new JrnErrorException(dateTime, lineNo, textLine);
                                break;
                            case ErrorType.QueueMinderStopped:
                                line = new JrnErrorQueueminder(dateTime, lineNo, textLine);
                                break;
                        }
                        lines.Add(line);
                        break;
                    case LineType.Command:
                        // commandLineNo keeps the physical number of the first line of a continued
                        // command; zero means no command is being buffered.
                        if(commandLineNo == 0)
                            commandLineNo = lineNo;
                        // The text is appended as is, so the joined value keeps each trailing
                        // underscore and the leading spaces of continuation lines.
                        commandValue += textLine;
                        if (textLine.EndsWith("_"))
                        {
                            lineNo++;
                            continue;
                        }
                        var commandType = JournalLine.GetCommandType(commandValue);
                        switch (commandType)
                        {
                            case CommandType.Command:
                                line = new JrnCommand(dateTime, commandLineNo, commandValue);
                                break;
                            case CommandType.Directive:
                                line = new JrnDirective(dateTime, commandLineNo, commandValue);
                                break;
                            case CommandType.Data:
                                line = new JrnData(dateTime, commandLineNo, commandValue);
                                break;
                            case CommandType.Close:
                                line = new JrnClose(dateTime, commandLineNo, commandValue);
                                break;
                        }
                        // The buffer is cleared whether or not a record was made, so an
                        // unrecognised command (CommandType.None) is dropped without leaking into
                        // the next one.
                        commandValue = string.Empty;
                        commandLineNo = 0;
                        if (line == null)
                        {
                            lineNo++;
                            continue;
                        }
                        line.DateTime = dateTime;
                        lines.Add(line);
                        break;
                }

                lineNo++;
            }

            return lines;
        }

        private static string readDateTime(string sValue)
        {
            var match = _dateTimeRegex.Match(sValue);
            if (!match.Success) return string.Empty;

            return match.Groups["dateTime"].Value;
        }

        #endregion Private Statics

        #region Statics
        /// <summary>
        /// Matches two digits, three letters and four digits separated by hyphens, then whitespace,
        /// then hours, minutes, seconds and three fractional digits. The named group returns just
        /// that span from anywhere in the line.
        /// </summary>
        private static string _dateTimePattern = @"(?<dateTime>[0-9]{2}\-[A-Za-z]{3}\-[0-9]{4}\s+[0-9]{2}:[0-9]{2}:[0-9]{2}\.[0-9]{3})";

        //24-Nov-2020 10:02:33.573 
        private static Regex _dateTimeRegex = new Regex(_dateTimePattern);

        private static List<string> _ignorableComments = new List<string>
        {
            "VM:",
            "GUI Resource Usage",
            "'C ",
            "'H "
        };
        #endregion Statics
    }
}
