/*
 * Parses one pipe-separated log line into a plain info entry, keeping time, namespace, description
 * and the given line number.
 */
using System.Text.RegularExpressions;

namespace BradeLia.LogReader
{
    public class LogInfo : LogLine
    {
        #region Properties

        public override string DateTime { get; set; }

        public override int LineNo { get; set; }

        public override string Namespace { get; set; }

        public override string CommandName { get; set; }

        public override string Description { get; set; }

        #endregion

        #region Constructor

        private LogInfo() { }

        #endregion

        #region Functions

        public static LogInfo Create(int lineNo, string line)
        {
            var match = _logLineRegex.Match(line);

            // A line that fails the shared pattern yields null, which readLines counts and skips.
            if (!match.Success) { return null; }

            // CommandName is filled in later by readLines if this entry lies inside an open
            // command.
            return new LogInfo()
            {
                LineNo = lineNo,
                DateTime = match.Groups["dateTime"].Value,
                Description = match.Groups["description"].Value,
                Namespace = match.Groups["namespace"].Value
            };
        }

        #endregion

    }
}
