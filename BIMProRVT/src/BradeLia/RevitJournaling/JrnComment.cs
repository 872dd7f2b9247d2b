/*
 * Record for a comment line, storing the raw text unchanged, including leading spaces and the
 * apostrophe.
 */
using System;

namespace BradeLia.RevitJournaling
{
    public class JrnComment : JournalLine
    {
        //Fields
        private string _value;

        //Properties
        public string Value { get { return _value; } }

        //Constructors
        internal JrnComment(string datetTime, int lineNo, string value)
            : base(datetTime, lineNo)
        {
            Parse(value);
        }

        //Methods (internal)
        internal override void Parse(string value)
        {
            // Throws unless the text classifies as a comment, so only comment lines can construct
            // this type.
            if (!IsValid(value)) throw new Exception("Invalid Value: " + GetType().Name);

            _value = value;
        }

        //Methods (internal & override); (like as Checks)
        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Comment)
            {
                return true;
            }
            return false;
        }
    }
}
