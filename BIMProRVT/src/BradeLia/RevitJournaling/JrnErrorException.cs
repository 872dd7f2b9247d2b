/*
 * Wraps a comment line that the base class classifies as an exception. The whole line is kept as
 * Value and the error type is fixed. Parse throws for any other kind of line.
 */
using System;

namespace BradeLia.RevitJournaling
{
    public class JrnErrorException : JournalLine
    {
        private string _value;

        public ErrorType JournalErrorType
        {
            get
            {
                return ErrorType.Exception;
            }
        }

        public string Value
        {
            get
            {
                return _value;
            }
        }

        internal JrnErrorException(string datetTime, int lineNo, string value) : base(datetTime, lineNo)
        {
            Parse(value);
        }

        internal override void Parse(string value)
        {
            if (!IsValid(value))
            {
                throw new Exception("Invalid Value: " + GetType().Name);
            }
            // The line is kept exactly as given, with no quote removal or trimming, since no
            // pattern is applied.
            _value = value;
        }

        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Comment && GetErrorType(value) == ErrorType.Exception)
            {
                return true;
            }
            return false;
        }
    }
}
