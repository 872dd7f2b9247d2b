using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// A collection of (static) helper methods for the PointManager.
    /// </summary>
    internal static class PointManagerHelper
    {
        /// <summary>Regex for point naming pattern.</summary>
        private static readonly Regex _pointNameRegex = new Regex(PointNamePattern);

        /// <summary>Pattern to match the format of Point Names.</summary>
        private const string PointNamePattern = @"^(?<prefix>\w+?)(?<separator>[\W_]?)(?<suffix>[0-9]*?)$";

        /// <summary>Default # of digits to use when numbering point names.</summary>
        private const int DefaultNameDigitsCount = 3;

        /// <summary>
        /// Parses and generates a unique ID using the baseGuid.
        /// </summary>
        /// 
        /// <param name="baseGuid">The base guid for the project.</param>
        /// <param name="itemId">The point or nested instance id.</param>
        /// 
        /// <returns>A system-generated unique id for the point or nested instance.</returns>
        internal static string GenerateItemGuid(string baseGuid, int itemId)
        {
            // Hashing the same baseGuid and itemId always gives the same id, so regenerating ids
            // is repeatable.
            using (SHA256 hash = SHA256.Create())
            {
                // Only the first 16 of the 32 hash bytes are used to fill the Guid. The input
                // looks like "base:42".
                var guid = new Guid(hash.ComputeHash(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", baseGuid, itemId))).Take(16).ToArray());

                return guid.ToString();
            }
        }

        /// <summary>
        /// Gets the non-numeric prefix portion of the point name.
        /// </summary>
        /// 
        /// <param name="pointName">The original point name.</param>
        /// 
        /// <returns>The non-numeric prefix of the pointname, or string.Empty if there is no match.</returns>
        internal static string GetNamePrefix(string pointName)
        {
            if (string.IsNullOrEmpty(pointName))
            {
                return string.Empty;
            }

            Match match = _pointNameRegex.Match(pointName);

            if (!match.Success)
            {
                return string.Empty;
            }

            // The lazy prefix leaves digits for the suffix. For example, "FP-012" gives prefix
            // "FP", separator "-" and suffix "012".
            return match.Groups["prefix"].Value;
        }

        /// <summary>
        /// Gets the non-numeric prefix and separator portion of the point name.
        /// </summary>
        /// 
        /// <param name="pointName">The original point name.</param>
        /// 
        /// <returns>The non-numeric prefix of the pointname including the separator, or string.Empty if there is no match.</returns>
        internal static string GetNamePrefixWithSeparator(this string pointName)
        {
            if (string.IsNullOrEmpty(pointName))
            {                
                return string.Empty;
            }

            Match match = _pointNameRegex.Match(pointName);

            if (!match.Success)
            {
                return string.Empty;
            }

            return match.Groups["prefix"].Value + match.Groups["separator"].Value;
        }

        /// <summary>
        /// Parses the point name and gets its prefix and suffix values.
        /// </summary>
        /// 
        /// <param name="pointName">The point name.</param>
        /// <param name="prefix">The (non-numeric) prefix portion of the point name.</param>
        /// <param name="suffixNum">The numeric suffix.</param>
        internal static void GetNamePrefixSuffix(this string pointName, out string prefix, out int suffixNum)
        {
            if (string.IsNullOrEmpty(pointName))
            {
                prefix = string.Empty;
                suffixNum = 0;
                return;
            }

            Match match = _pointNameRegex.Match(pointName);
            if (!match.Success)
            {
                prefix = string.Empty;
                suffixNum = 0;
                return;
            }

            prefix = match.Groups["prefix"].Value;

            // An empty or overflowing suffix leaves suffixNum at 0.
            int.TryParse(match.Groups["suffix"].Value, out suffixNum);
        }

        /// <summary>
        /// Checks if the name matches the pattern PrefixSeparatorSuffix.
        /// </summary>
        /// 
        /// <param name="pointName">The point name to check.</param>
        /// 
        /// <returns>True for a match; otherwise false.</returns>
        internal static bool HasMatch(string pointName)
        {
            if (string.IsNullOrEmpty(pointName))
            {
                return false;
            }

            var match = _pointNameRegex.Match(pointName);

            // Regex.Match never returns null; this only guards the call.
            if (match == null)
            {
                return false;
            }

            return match.Success;
        }

        /// <summary>
        /// Gets the number of preceding zeros when showing the point name suffix.
        /// </summary>
        /// 
        /// <param name="pointName">The point name.</param>
        /// 
        /// <returns>The number of precedign zeros when showing the point name suffix.</returns>
        internal static int GetSuffixPrecedingZeros(string pointName)
        {
            int pointNameDigits = DefaultNameDigitsCount;

            if (string.IsNullOrEmpty(pointName))
            {
                return pointNameDigits;
            }

            Match match = _pointNameRegex.Match(pointName);

            if (!match.Success)
            {
                return pointNameDigits;
            }

            string suffixText = match.Groups["suffix"].Value;

            int i;
            if (int.TryParse(suffixText, out i))
            {
                // The width of the existing suffix is kept, so "FP-0007" gives 4. When there is no
                // suffix, the default of 3 is used.
                pointNameDigits = suffixText.Length;
            }

            return pointNameDigits;
        }
    }
}
