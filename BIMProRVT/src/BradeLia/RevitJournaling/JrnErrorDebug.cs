/*
 * Reads a comment line carrying a debug message into its level, its message text and a source
 * location. IsValid accepts only Comment lines whose base-class error type is DBG_INFO, DBG_WARN
 * or DBG_ERROR, and Parse throws for any other line.
 */
using System;
using System.Text.RegularExpressions;

namespace BradeLia.RevitJournaling
{
    public class JrnErrorDebug : JournalLine
    {
        private static string _pattern = @".*?DBG_\w+?\:(?<error>.+?)\:+? *?(?<source>line [0-9]+ of .+?)$";
        private static Regex _regex = new Regex(_pattern);

        private ErrorType _journalErrorType;
        private string _error;
        private string _source;

        public ErrorType JournalErrorType
        {
            get
            {
                return _journalErrorType;
            }
        }

        public string Error
        {
            get
            {
                return _error;
            }
        }

        public string Source
        {
            get
            {
                return _source;
            }
        }

        internal JrnErrorDebug(string datetTime, int lineNo, string value) : base(datetTime, lineNo)
        {
            Parse(value);
        }

        internal override void Parse(string value)
        {
            if (!IsValid(value))
            {
                throw new Exception("Invalid Value: " + GetType().Name);
            }
            // The level is set before matching, so it is known even when the text does not fit the
            // pattern and Error and Source stay null.
            _journalErrorType = GetErrorType(value);
            Match match = _regex.Match(value);

            if (!match.Success)
            {
                return;
            }
            
            _error = match.Groups["error"].Value.Replace("\"", "").Trim();
            _source = match.Groups["source"].Value.Replace("\"", "").Trim();
            
        }

        internal override bool IsValid(string value)
        {
            ErrorType errorType = GetErrorType(value);
            if (GetLineType(value) == LineType.Comment)
            {
                if (errorType == ErrorType.DBG_INFO || errorType == ErrorType.DBG_WARN || errorType == ErrorType.DBG_ERROR)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
