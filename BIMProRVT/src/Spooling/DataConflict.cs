/*
 * Holds conflict records that pair a FabPro drawing with Revit drawings and element IDs, along
 * with spool-name helpers that share one regex. GetPrefixSuffix and GetPrefixSuffixAsString split
 * a name into its leading text and trailing digits. IsSpoolNameInUse checks a candidate against
 * existing names after dropping any name that contains an ignorable substring.
 */
using BradeLia.Common.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace Spooling
{
    public class DataConflict
    {
        public ConflictType ConflictType { get; set; }
        public string FabProDrawing { get; set; }
        public List<string> RevitDrawings = new List<string>();
        public List<string> UniqueIDs = new List<string>();
    }

    internal static class SpoolHelpers
    {
        /// <summary>
        /// The lazy prefix and lazy digit group are anchored at the end, so the digit group takes
        /// the whole trailing run of digits. For example, "SP-012" gives prefix "SP-" and suffix
        /// "012", "ABC" gives an empty suffix, and "12" gives prefix "1" and suffix "2".
        /// </summary>
        private static string _spoolNamePattern =
            @"^(?<prefix>.+?)(?<suffix>[0-9]*?)$";

        internal static System.Text.RegularExpressions.Regex SpoolNameRegex = new System.Text.RegularExpressions.Regex(_spoolNamePattern);

        internal static void GetPrefixSuffix(string spoolName, out string prefix, out int spoolNum)
        {
            string suffix = string.Empty;
            var name = SpoolNameRegex.Match(spoolName);

            // Only a name with no characters fails to match, because the prefix needs at least one
            // character.
            if (!name.Success)
            {
                prefix = string.Empty;
                spoolNum = 1;
                return;
            }

            prefix = name.Groups["prefix"].Value;

            if (string.IsNullOrWhiteSpace(suffix))
            {
                suffix = name.Groups["suffix"].Value;
            }

            // A failed parse, such as an empty or overflowing suffix, yields 0, while a failed
            // match above yields 1.
            int.TryParse(suffix, out var suffixNum);

            spoolNum = suffixNum;
        }

        internal static void GetPrefixSuffixAsString(string spoolName, out string _prefix, out string _suffix)
        {
            _suffix = string.Empty;
            var name = SpoolNameRegex.Match(spoolName);

            if (!name.Success)
            {
                _prefix = string.Empty;
                _suffix = string.Empty;
                return;
            }

            _prefix = name.Groups["prefix"].Value;
            _suffix = name.Groups["suffix"].Value;
        }

        public static bool IsSpoolNameInUse(List<string> existingNames, List<string> ignorableNames, string spoolName)
        {
            var containsName = false;
            // The match is by substring and is case-sensitive, so any existing name containing an
            // ignorable entry is never counted, even when it equals spoolName.
            foreach (var name in existingNames.Distinct().Where(p => !ignorableNames.Any(prop => p.Contains(prop))).ToList())
            {
                if (name == spoolName)
                {
                    containsName = true;
                    break;
                }
            }
            return containsName;
        }
    }
}
