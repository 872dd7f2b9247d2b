/*
 * Checks strings against sets of forbidden characters. Each validator merges the sets given to its
 * constructor and rejects null, empty or whitespace-only strings and any string containing a
 * member of the merged set. BradeLiaFabClient_NameValidator also rejects strings that fail
 * IsUTF8Encodable(true). StringValidators holds the sets and one shared instance of each
 * validator.
 */
using BradeLia.Net.Extensions.Primitives;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Utilities
{
    public class BradeLiaFabClient_NameValidator : IStringValidator
    {
        /// <summary>
        /// The constructor fills this set once. Overlapping input sets, such as the two that both
        /// hold &amp;, collapse to one entry.
        /// </summary>
        private protected override HashSet<char> InvalidCharacters { get; } = new HashSet<char>();

        public BradeLiaFabClient_NameValidator(List<HashSet<char>> invalidChars)
        {
            foreach (var invalidChar in invalidChars)
                InvalidCharacters.UnionWith(invalidChar);
        }

        public override bool IsInvalid(string value)
        {
            return string.IsNullOrWhiteSpace(value)
            || value.Any(c => InvalidCharacters.Contains(c))
            || !value.IsUTF8Encodable(true);
        }

        /// <summary>
        /// Unlike IsInvalid, this method enumerates value, so value must not be null. Characters
        /// from GetNonEncodableChars are added and duplicates removed.
        /// </summary>
        public override char[] GetInvalidChars(string value)
        {
            var resultSet = new List<char>();
            resultSet.AddRange(StringValidators.GetInvalidCharacters(InvalidCharacters, value));
            if (!value.IsUTF8Encodable(true))
            {
                resultSet.AddRange(value.GetNonEncodableChars());
            }
            return resultSet.Distinct().ToArray();
        }
    }

    public class Revit_StringValidator : IStringValidator
    {
        private protected override HashSet<char> InvalidCharacters { get; } = new HashSet<char>();

        public Revit_StringValidator(List<HashSet<char>> invalidChars)
        {
            foreach (var invalidChar in invalidChars)
                InvalidCharacters.UnionWith(invalidChar);
        }

        public override bool IsInvalid(string value)
        {
            return string.IsNullOrWhiteSpace(value)
            || value.Any(c => InvalidCharacters.Contains(c));
        }

        public override char[] GetInvalidChars(string value)
        {
            var resultSet = new List<char>();
            resultSet.AddRange(StringValidators.GetInvalidCharacters(InvalidCharacters, value));
            return resultSet.Distinct().ToArray();
        }
    }

    /// <summary>
    /// Invalid characters and character groups for validation. 
    /// For UTF-8 validation use <see cref="StringExtensions.IsUTF8Encodable"/>
    /// </summary>
    public static class StringValidators
    {
        /// <summary>
        /// From https://help.autodesk.com/view/RVT/2022/ENU/?guid=GUID-F94C2445-51AF-4EDA-A4C7-3562CC631960
        /// </summary>
        public static HashSet<char> ProhibittedRevitChars => new HashSet<char>(
            new char[] { '\\', ':', '{', '}', '[', ']', '|', ';', '<', '>', '?', '\'', '~'}
            );

        /// <summary>
        /// Within DB names. Note actual variations can be found from https://www.npgsql.org/doc/plugins/principals.html, i.e. the SetName methods
        /// </summary>
        private static HashSet<char> ProhibittedDbChars => new HashSet<char>(
                    new char[] { '&' }
                    );


        /// <summary>
        /// Like the other sets here, this property builds a new HashSet on every access, so changes
        /// a caller makes to a returned set never reach the validators.
        /// </summary>
        private static HashSet<char> PunctucationCharacters => new HashSet<char>(
            new char[] { '!', '"', '#', '$', '%', '&', '\'', '*', ')', '(', '+', ',', '/', ':', ';', '<', '=', '>', '?', '@', '[', ']', '^', '`', '{', '|', '}', '~' }
            );

        /// <summary>
        /// Example: A:B|C: checked against ProhibittedRevitChars gives ':' and '|', each once.
        /// </summary>
        public static HashSet<char> GetInvalidCharacters(HashSet<char> invalidSet, string inputString)
        {
            HashSet<char> invalidCharsInString = new HashSet<char>();
            foreach (char c in inputString)
            {
                if (invalidSet.Contains(c))
                    invalidCharsInString.Add(c);
            }


            return invalidCharsInString;
        }

        /// <summary>
        /// These initializers call the set properties, which build their sets on demand, so the
        /// order of the static members does not matter.
        /// </summary>
        public static IStringValidator Revit_StringValidator { get; } = new Revit_StringValidator(new List<HashSet<char>>() { ProhibittedRevitChars });
        public static IStringValidator BradeLiaFabClient_NameValidator { get; } = new BradeLiaFabClient_NameValidator(new List<HashSet<char>>() { ProhibittedRevitChars, ProhibittedDbChars, PunctucationCharacters });
    }
}
