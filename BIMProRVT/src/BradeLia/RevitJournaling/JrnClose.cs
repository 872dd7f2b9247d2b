/*
 * Record for a close command, using a regex to pull out the call name and the model text that
 * precedes the first " , " separator.
 */
using System;
using System.Text.RegularExpressions;

namespace BradeLia.RevitJournaling
{
    public class JrnClose : JournalLine
    {
        //Fields
        private static string _pattern = @"(?<mainCall>Jrn\.Close)(?<modelName>.+?) , .+?$";
        private static Regex _regex = new Regex(_pattern);

        private string _mainCall;
        private string _modelName;

        //Properties
        public string MainCall { get { return _mainCall; } }
        public string ModelName { get { return _modelName; } }

        //Constructors
        internal JrnClose(string dateTime, int lineNo, string value)
            : base(dateTime, lineNo)
        {
            Parse(value);
        }

        //Methods (internal)
        internal override void Parse(string value)
        {
            // Text that is not a close command throws. Text that is a close command but does not
            // match the pattern leaves both properties null.
            if (!IsValid(value)) throw new Exception("Invalid Value: " + GetType().Name);

            var match = _regex.Match(value);
            if (!match.Success) return;

            _mainCall = match.Groups["mainCall"].Value.Replace("\"", "").Trim();
            // Quotes are stripped and spaces trimmed, so "Jrn.Close "A" , "B"" gives MainCall
            // "Jrn.Close" and ModelName "A".
            _modelName = match.Groups["modelName"].Value.Replace("\"", "").Trim();
        }

        //Methods (internal & override); (like as Checks)
        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Command && GetCommandType(value) == CommandType.Close)
            {
                return true;
            }
            return false;
        }
    }
}
