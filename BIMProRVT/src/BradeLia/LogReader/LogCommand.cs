/*
 * Groups a run of parsed log entries into one command entry. Start line, timestamp, description
 * and namespace come from the first entry; end line and timestamp come from the last. The private
 * constructor makes Create the only way to build one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.LogReader
{
    public class LogCommand : LogLine
    {
        #region Overrides

        public override string DateTime { get; set; }

        public override int LineNo { get; set; }

        public override string Namespace { get; set; }

        public override string CommandName { get; set; }

        public override string Description { get; set; }

        #endregion

        /// <summary>
        /// Line number of the last entry in the span, while LineNo holds the first.
        /// </summary>
        public int LastLineNo { get; set; }

        public string LastDateTime { get; set; }

        internal List<LogLine> LogLines { get; set; }

        #region Constructor

        private LogCommand() { }

        #endregion

        #region Functions

        /// <summary>
        /// A null list throws at FirstOrDefault; an empty list is handled below.
        /// </summary>
        public static LogCommand Create(string commandName, List<LogLine> logLines)
        {
            var fistLogLine = logLines.FirstOrDefault();
            var lastLogLine = logLines.LastOrDefault();

            // An empty list gives null, and LogFile.readLines then adds no command entry.
            if (fistLogLine == null || lastLogLine == null) { return null; }

            return new LogCommand()
            {
                CommandName = commandName,
                LineNo = fistLogLine.LineNo,
                DateTime = fistLogLine.DateTime,
                Description = fistLogLine.Description,
                Namespace = fistLogLine.Namespace,
                LastLineNo = lastLogLine.LineNo,
                LastDateTime = lastLogLine.DateTime,
                LogLines = logLines
            };

        }

        #endregion

    }
}
