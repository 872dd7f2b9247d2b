/*
 * Base for parsed journal records, holding a timestamp string and a source line number. Its static
 * classifiers sort raw text into line, comment and command kinds using simple text tests.
 */
using System;

namespace BradeLia.RevitJournaling
{
    public abstract class JournalLine
    {
        //Fields
        private string _dateTime;
        private int _lineNo;

        //Abstract Methods 
        internal abstract void Parse(string sValue);
        internal abstract bool IsValid(string sValue);

        //Properties
        public string DateTime
        {
            get { return _dateTime; }
            set { _dateTime = value; }
        }

        public int LineNo
        {
            get { return _lineNo; }
        }

        //Statics
        #region Private Statics
        internal static ErrorType GetErrorType(string value)
        {
            var sValue = value.Trim();
            // Checks run in order and the first hit wins, so a line holding both "DBG_INFO" and "
            // exception" is DBG_INFO.
            if (sValue.Contains("DBG_INFO"))
                return ErrorType.DBG_INFO;

            // The search text includes a trailing space and the value is trimmed, so this marker
            // must be followed by more text on the line.
            if (sValue.Contains("DBG_WARN "))
                return ErrorType.DBG_WARN;

            if (sValue.Contains("DBG_ERROR"))
                return ErrorType.DBG_ERROR;

            if (sValue.Contains("Exception occurred"))
                return ErrorType.Exception;

            if (sValue.Contains(" exception"))
                return ErrorType.Exception;

            if (sValue.Contains("QueueMinder stopped"))
                return ErrorType.QueueMinderStopped;

            return ErrorType.None;
        }

        internal static LineType GetLineType(string value)
        {
            // The comment test comes first, so any line whose first non-space character is an
            // apostrophe is a comment. Anything that is neither blank nor a comment is treated as
            // a command.
            if (value.Trim().StartsWith("'")) //comment
                return LineType.Comment;

            if (value.Trim().Equals(string.Empty))
                return LineType.Blank;

            return LineType.Command;
        }

        internal static CommandType GetCommandType(string value)
        {
            var sValue = value.Trim();
            // These are prefix tests on the trimmed text; any other text yields CommandType.None.
            if (sValue.StartsWith("Jrn.Command"))
                return CommandType.Command;

            if (sValue.StartsWith("Jrn.Directive"))
                return CommandType.Directive;

            if (sValue.StartsWith("Jrn.Data"))
                return CommandType.Data;

            if (sValue.StartsWith("Jrn.Close"))
                return CommandType.Close;

            return CommandType.None;
        }
        #endregion Private Statics

        //Constructors
        internal JournalLine(string dateTime, int lineNo)
        {
            _dateTime = dateTime;
            _lineNo = lineNo;
        }
    }
}
