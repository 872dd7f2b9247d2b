/*
 * Base for all parsed log entry kinds. It holds the shared pipe-separated line pattern that each
 * subclass's Create uses, and the fields every entry carries. A classifier picks the entry kind
 * from raw text. An append helper folds continuation lines into an entry's description.
 */
using System.Text.RegularExpressions;
using System;
using System.Linq;

namespace BradeLia.LogReader
{
    public abstract class LogLine
    {
        #region Static

        /// <summary>
        /// Four fields are separated by "|": time, level, namespace, description. The lazy groups
        /// make the first three stop at the first pipe, so later pipes stay in the description;
        /// "T|INFO|App|a|b" gives description "a|b".
        /// </summary>
        private protected static string _logLinePattern = @"^(?<dateTime>.+?)\|(?<logLineType>.+?)\|(?<namespace>.+?)\|(?<description>.+?)$";
        private protected static Regex _logLineRegex = new Regex(_logLinePattern);

        #endregion

        #region Properties

        public abstract string DateTime { get; set; }

        public abstract int LineNo { get; set; }

        public abstract string Namespace { get; set; }

        public abstract string CommandName { get; set; }

        public abstract string Description { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// A blank Description is reset to empty before appending, and blank input adds nothing.
        /// </summary>
        internal void AppendDescription(string description)
        {
            if (string.IsNullOrWhiteSpace(Description))
            {
                Description = string.Empty;
            }
            if (!string.IsNullOrWhiteSpace(description))
            {
                Description += description;
            }
        }

        /// <summary>
        /// Markers are tested in the order DEBUG, INFO, ERROR, so the first found wins. Within
        /// INFO, "Document Changed" is tested before "Selection Changed". Other non-blank text is
        /// an ExtraLine and blank text is None. A null value throws at Trim.
        /// </summary>
        internal static LogLineType GetLineType(string value)
        {
            var layoutRoot = value.Trim();

            if (layoutRoot.Contains("|DEBUG|")) { return LogLineType.Debug; }

            if (layoutRoot.Contains("|INFO|"))
            {
                if (layoutRoot.Contains("Document Changed")) { return LogLineType.InfoDocumentChanged; }

                if (layoutRoot.Contains("Selection Changed")) { return LogLineType.InfoSelectionChanged; }

                return LogLineType.Info;
            }

            if (layoutRoot.Contains("|ERROR|")) { return LogLineType.Error; }

            if (!string.IsNullOrWhiteSpace(layoutRoot)) { return LogLineType.ExtraLine; }

            return LogLineType.None;
        }

        #endregion

    }
}
