/*
 * Turns a journal line holding a Jrn.Directive call into a typed record, using the same steps as
 * the Data line type. The constructor prepares an empty argument list and calls Parse. Parse
 * rejects, with an exception, any line the base class does not classify as a Directive command. It
 * then extracts the call name, a command name and up to three further fields, stripping quotes and
 * trimming each.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace BradeLia.RevitJournaling
{
    public class JrnDirective : JournalLine
    {
        /// <summary>
        /// Fields are split at every comma, with the command name ending at the first one. Forms
        /// are tried longest first, so with five or more fields only the first four after the call
        /// are kept. A bare Jrn.Directive Name matches the last form and yields no arguments.
        /// </summary>
        private static string _pattern = @"(((?<mainCall>Jrn\.Directive) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?),(?<arg4>.*?),)|((?<mainCall>Jrn\.Directive) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?),(?<arg4>.*?)$)|((?<mainCall>Jrn\.Directive) (?<commandName>.+?),(?<arg2>.*?),(?<arg3>.*?)$)|((?<mainCall>Jrn\.Directive) (?<commandName>.+?),(?<arg2>.*?)$)|((?<mainCall>Jrn\.Directive) (?<commandName>.+?)$))";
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

        internal JrnDirective(string dateTime, int lineNo, string value) : base(dateTime, lineNo)
        {
            // Set up before Parse because Parse appends to it. It remains empty, with null Type
            // and CommandName, when the cleaned line fits none of the forms.
            _args = new List<string>();
            Parse(value);
        }

        internal override void Parse(string value)
        {
            if (!IsValid(value))
            {
                throw new Exception("Invalid Value: " + GetType().Name);
            }

            Match match = _regex.Match(value.Replace(" _ ", ""));
            if (!match.Success)
            {
                return;
            }

            _type = match.Groups["mainCall"].Value.Replace("\"", "").Trim();
            _commandName = match.Groups["commandName"].Value.Replace("\"", "").Trim();
            
            String arg = match.Groups["arg2"].Value.Replace("\"", "").Trim();
            // Empty or whitespace-only fields are dropped rather than kept as placeholders, so
            // Args.Count can be anywhere from zero to three.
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
            if (GetLineType(value) == LineType.Command && GetCommandType(value) == CommandType.Directive)
            {
                return true;
            }
            return false;
        }
    }
}
