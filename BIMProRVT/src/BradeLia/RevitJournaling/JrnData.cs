/*
 * Builds a typed record from one journal line holding a Jrn.Data call. The constructor creates the
 * argument list and then runs Parse. Parse first calls IsValid, which relies on the base class's
 * line and command classification, and throws if the line is not a Data command. A regular
 * expression then splits the call into the call name, a command name and up to three more
 * comma-separated fields, with quotes and outer spaces removed.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BradeLia.RevitJournaling
{
    public class JrnData : JournalLine
    {
        /// <summary>
        /// The alternatives are tried in order at the match position. A line with four or more
        /// commas takes the first form, and anything past the fourth comma is dropped. Shorter
        /// lines fall through to the end-anchored forms with three, two, one or no commas.
        /// </summary>
        private static string _pattern = @"(((?<mainCall>Jrn\.Data) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?),(?<arg4>.*?),)|((?<mainCall>Jrn\.Data) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?),(?<arg4>.*?)$)|((?<mainCall>Jrn\.Data) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?)$)|((?<mainCall>Jrn\.Data) (?<commandName>.+?),(?<arg2>.*?)$)|((?<mainCall>Jrn\.Data) (?<commandName>.+?)$))";
        private static Regex _regex = new Regex(_pattern);

        private string _type;
        private string _commandName;
        private List<string> _args;

        public string Type
        {
            get
            {
                return _type;
            }
        }

        public string CommandName
        {
            get
            {
                return _commandName;
            }
        }

        public List<string> Args
        {
            get
            {
                return _args;
            }
        }

        internal JrnData(string dateTime, int lineNo, string value) : base(dateTime, lineNo)
        {
            // This list must exist before Parse runs, because Parse only appends to it. If no
            // pattern matches, it stays empty and Type and CommandName stay null.
            _args = new List<string>();
            Parse(value);
        }

        internal override void Parse(string value)
        {
            if (!IsValid(value))
            {
                throw new Exception("Invalid Value: " + GetType().Name);
            }

            // Every " _ " sequence is removed before matching, so those characters never reach any
            // field.
            Match match = _regex.Match(value.Replace(" _ ", ""));
            if (!match.Success)
            {
                return;
            }

            _type = match.Groups["mainCall"].Value.Replace("\"", "").Trim();
            _commandName = match.Groups["commandName"].Value.Replace("\"", "").Trim();
            
            String arg = match.Groups["arg2"].Value.Replace("\"", "").Trim();
            // Blank fields are skipped, so Args indexes do not follow field positions: Jrn.Data
            // "X", "", "B" yields Args holding only B.
            if (!String.IsNullOrWhiteSpace(arg))
            {
                _args.Add(arg);
            }

            arg = match.Groups["arg3"].Value.Replace("\"", "").Trim();
            if (!String.IsNullOrWhiteSpace(arg))
            {
                _args.Add(arg);
            }

            arg = match.Groups["arg4"].Value.Replace("\"", "").Trim();
            if (!String.IsNullOrWhiteSpace(arg))
            {
                _args.Add(arg);
            }
        }

        internal override bool IsValid(string value)
        {
            if (GetLineType(value) == LineType.Command && GetCommandType(value) == CommandType.Data)
            {
                return true;
            }
            return false;
        }
    }
}
