/*
 * Record for a command line, split by a regex into the call name, command name, description and an
 * upper-case identifier.
 */
using System;
using System.Text.RegularExpressions;

namespace BradeLia.RevitJournaling
{
    public class JrnCommand : JournalLine
    {
        //Fields
        private static string _pattern = @"(?<mainCall>Jrn\.Command) ""(?<commandName>.+?)""\s*,\s*""(?<commandDesc>.+?)\s*,\s*(?<revitID>[A-Z0-9_]+?)""$";
        private static Regex _regex = new Regex(_pattern);

        private string _type;
        private string _commandName;
        private string _revitID;
        private string _commandDescription;

        //Properties
        public string Type { get { return _type; } }
        public string CommandName { get { return _commandName; } }
        public string RevitID { get { return _revitID; } }
        public string CommandDescription { get { return _commandDescription; } }

        //Constructors
        internal JrnCommand(string dateTime, int lineNo, string value)
            : base(dateTime, lineNo)
        {
            Parse(value);
        }

        //Methods (internal)
        internal override void Parse(string value)
        {
            // Non-command text throws. Command text that fails the pattern leaves all four
            // properties null.
            if (!IsValid(value)) throw new Exception("Invalid Value: " + GetType().Name);

            var match = _regex.Match(value);
            if (!match.Success) return;

            _type = match.Groups["mainCall"].Value;
            _commandName = match.Groups["commandName"].Value;
            _revitID = match.Groups["revitID"].Value;
            _commandDescription = match.Groups["commandDesc"].Value;
        }

        //Methods (internal & override); (like as Checks)
        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Command && GetCommandType(value) == CommandType.Command)
            {
                return true;
            }
            return false;
        }
    }
}
