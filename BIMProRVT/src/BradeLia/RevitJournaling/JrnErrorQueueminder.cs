/*
 * Marks a comment line that the base class classifies as a stopped queue minder. It holds no data
 * beyond the base fields, and its error type is constant.
 */
using System;

namespace BradeLia.RevitJournaling
{
    public class JrnErrorQueueminder : JournalLine
    {
        public ErrorType JournalErrorType
        {
            get
            {
                return ErrorType.QueueMinderStopped;
            }
        }

        internal JrnErrorQueueminder(string datetTime, int lineNo, string value) : base(datetTime, lineNo)
        {
            Parse(value);
        }

        internal override void Parse(string value)
        {
            // Parse only validates here. A non-matching line throws from the constructor, so each
            // instance stands for a line that passed IsValid.
            if (!IsValid(value))
            {
                throw new Exception("Invalid Value: " + GetType().Name);
            }
        }

        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Comment && GetErrorType(value) == ErrorType.QueueMinderStopped)
            {
                return true;
            }
            return false;
        }
    }
}
