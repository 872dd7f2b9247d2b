/*
 * Parses an INFO line carrying a "Selection Changed:" message. Description is fixed to "Selection
 * Changed", and Data keeps the text after the colon and space. Either regex failing makes Create
 * return null.
 */
using System.Text.RegularExpressions;

namespace BradeLia.LogReader
{
    public class LogInfoSelectionChanged : LogLine
    {
        #region Properties

        public override string DateTime { get; set; }

        public override int LineNo { get; set; }

        public override string Namespace { get; set; }

        public override string CommandName { get; set; }

        public string Data { get; set; }

        public override string Description { get; set; }

        #endregion

        #region Constructor

        private LogInfoSelectionChanged() { }

        #endregion

        #region Functions

        public static LogInfoSelectionChanged Create(int lineNo, string line)
        {

            var match = _logLineRegex.Match(line);

            if (!match.Success) { return null; }

            var result = new LogInfoSelectionChanged()
            {
                LineNo = lineNo,
                DateTime = match.Groups["dateTime"].Value,
                Description = "Selection Changed",
                Namespace = match.Groups["namespace"].Value
            };

            // Example: description "Selection Changed: 3 elements" gives Data "3 elements".
            // Because of the start anchor, a prefix before "Selection Changed" makes the match
            // fail.
            var descriptionMatch = _descriptionRegex.Match(match.Groups["description"].Value);

            // On failure the result built above is dropped, and the caller skips the line after
            // counting it.
            if (!descriptionMatch.Success) { return null; }

            result.Data = descriptionMatch.Groups["data"].Value;

            return result;
        }

        #endregion

        #region Static

        /// <summary>
        /// At least one character must follow the colon and space for a match.
        /// </summary>
        private static string _descriptionPattern = @"^Selection Changed: (?<data>.+?)$";
        private static Regex _descriptionRegex = new Regex(_descriptionPattern);

        #endregion

    }
}
