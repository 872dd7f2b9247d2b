/*
 * Produces unused names in a numbered series made of a base, a delimiter and padded digits, and
 * learns any part the caller leaves unset from a list of existing names. The first call fills the
 * baseName, delimiter, trailingDigitsFormat and currentIteration fields. It uses defaults when
 * every name is blank, and otherwise calls computeBaseName, computeDelimiter,
 * computeTrailingDigitsFormat and computeNextIteration in that order. Later calls on the same
 * instance reuse those fields and raise the number by one, so a builder must be kept to get a
 * series.
 */
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BradeLia.Net.Utilities
{
    public class NextNameBuilder
    {
        public NextNameBuilder()
        {
        }

        public NextNameBuilder(IEnumerable<string> names)
        {
            // The names are copied once, so later changes to the caller's sequence are not seen.
            this.names = names.ToList();
        }

        public string BaseName
        {
            get => baseName;
            set { baseName = value; }
        }
        public string Delimiter
        {
            get => delimiter;
            set { delimiter = value; }
        }
        public bool AlwaysAppendTrailingNumber { get; set; } = false;
        public List<string> NamesGenerated { get; private set; } = new List<string>();
        public bool AddTrailingDigits { get; set; } = true;
        /// <summary>
        /// A value above 0 fixes the padding width. Otherwise the width is inferred, except for an
        /// all-blank list, where a negative value means width 1 and 0 means no padding.
        /// </summary>
        public int TrailingDigitLength { get; set; } = -1;
        List<string> names = new List<string>();
        private string baseName;
        private string delimiter;
        private string trailingDigitsFormat;
        private int currentIteration = -1;

        public string GetNextAvailableName(bool useSkippedNumbers = false)
        {
            var result = generateNextName(useSkippedNumbers);
            NamesGenerated.Add(result);
            return result;
        }

        /// <summary>
        /// Collects every integer that follows baseNamePart plus the delimiter (the prefix is
        /// compared ignoring case) and returns the smallest number at or above startIndex that none
        /// of them uses. For example, Wall_1 and Wall_3 with base Wall, delimiter _ and start 1
        /// give the set {1, 3}, so the result is 2.
        /// </summary>
        public static int GetFirstFreeIndex(IEnumerable<string> names, string baseNamePart, string delimeter = "_", int startIndex = 1)
        {
            string prefix = baseNamePart + delimeter;
            HashSet<int> usedIndices = new HashSet<int>(
                names
                    .Where(n => !string.IsNullOrEmpty(n) && n.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    .Select(n => n.Substring(prefix.Length))
                    .Where(suffix => int.TryParse(suffix, out _))
                    .Select(suffix => int.Parse(suffix))
            );

            int i = startIndex;
            while (usedIndices.Contains(i))
                i++;

            return i;
        }

        private string generateNextName(bool useSkippedNumbers)
        {
            if (!AddTrailingDigits)
                TrailingDigitLength = 0;

            // The properties read the fields that the first call fills, so once a name has been
            // produced this branch only counts up and nothing is recomputed.
            if (BaseName is not null && Delimiter is not null && trailingDigitsFormat is not null && currentIteration > 0)
            {
                currentIteration++;
            }
            else
            {
                // When every name is blank, nothing can be learned from them. Numbering then
                // starts at 1, with a space as the default delimiter after a base name, and a width of 1.
                if (names.All(x => string.IsNullOrWhiteSpace(x)))
                {

                    baseName = BaseName ?? "";
                    delimiter = Delimiter ?? (string.IsNullOrEmpty(baseName) ? "" : " ");
                    var trailingDigitsLength = TrailingDigitLength < 0 ? 1 : TrailingDigitLength;
                    trailingDigitsFormat = new string('0', trailingDigitsLength);

                    currentIteration = 1;
                    if (!string.IsNullOrEmpty(BaseName))
                        return getReturnName(currentIteration);
                    else
                        return 1.ToString(trailingDigitsFormat) ?? "";
                }

                // Order matters: computeDelimiter and computeTrailingDigitsFormat read the
                // baseName and delimiter fields assigned just before them.
                baseName = BaseName ?? computeBaseName();
                delimiter = Delimiter ?? computeDelimiter(baseName);
                trailingDigitsFormat = TrailingDigitLength > 0 ? new string('0', TrailingDigitLength) : computeTrailingDigitsFormat(baseName);
                currentIteration = computeNextIteration(baseName, delimiter, trailingDigitsFormat);
            }

            var nextIteration = currentIteration;
            if (useSkippedNumbers)
            {
                var usedNames = names.Concat(NamesGenerated).ToList();
                // The bare base name stands for number 1, so when it already exists and numbering
                // is not forced, the search for a free number starts at 2. Names handed out
                // earlier, kept in NamesGenerated, also count as taken.
                var firstIndex = !AlwaysAppendTrailingNumber && usedNames.Any(n => string.Equals(n, baseName, StringComparison.OrdinalIgnoreCase)) ? 2 : 1;
                nextIteration = GetFirstFreeIndex(usedNames, baseName, Delimiter, firstIndex);
            }

            return getReturnName(nextIteration);
        }

        private string getReturnName(int nextIteration)
        {
            currentIteration = nextIteration;
            // Example: base Wall, delimiter _, format 00 and number 3 give Wall_03, or Wall_3 when
            // AddTrailingDigits is false. Number 1 gives the bare base unless
            // AlwaysAppendTrailingNumber is set.
            if (currentIteration <= 1 && !AlwaysAppendTrailingNumber)
                return baseName;

            if (AddTrailingDigits)
                return baseName + delimiter + currentIteration.ToString(trailingDigitsFormat);
            else
                return $"{baseName}{delimiter}{currentIteration}";
        }

        private string computeBaseName()
        {
            var trimmedNames = names?.Where(x => x != null).Select(x => x.TrimSymbolsAndNumbers());

            // A base is learned only when every trimmed name matches the first one ignoring case;
            // otherwise the base is empty.
            if (trimmedNames?.Any() == true && trimmedNames.All(x => x.ToLower() == trimmedNames.FirstOrDefault().ToLower()))
            {
                return trimmedNames.FirstOrDefault();
            }
            return "";
        }

        private string computeDelimiter(string baseName)
        {
            var (matchingValues, valuesMatch) = getMatchingItems(true);
            if (!valuesMatch || String.IsNullOrEmpty(matchingValues))
                return "";

            // The delimiter is the comparison string with the base removed, so Wall_ with base
            // Wall gives _. If the names disagree, no delimiter is used.
            return matchingValues.Replace(baseName, "");
        }

        private string computeTrailingDigitsFormat(string baseName)
        {
            int trailingDigitsLength;
            var (matchingValues, valuesMatch) = getMatchingItems();
            if (valuesMatch)
            {
                // The width is the length of the highest-numbered matching name minus the base and
                // the delimiter. For Wall_007, base Wall and delimiter _, that is 8 - 5 = 3,
                // giving 000. Widths below 1 fall back to 1.
                trailingDigitsLength = matchingValues.TrimEnd().Length - (baseName.Length + delimiter.Length);
            }
            else
            {
                trailingDigitsLength = 1;
            }
            return trailingDigitsLength >= 1 ? new string('0', trailingDigitsLength) : new string('0', 1);
        }

        /// <summary>
        /// Returns the cleaned up and accurate versions of Basename and Delimiter, to then again determine TrailingDigites and the nextName
        /// </summary>
        private (string matchingValuesString, bool valuesMatch) getMatchingItems(bool returnComparisonStringWithTrimmedNumbers = false)
        {
            // Takes the names that start with the base, passed through TrimNumbers. The comparison
            // string is the first of them when numbering is forced; otherwise it is the first that
            // differs from the bare base, or the base itself. valuesMatch tells whether every
            // collected name equals it (or the bare base). If no names start with the base, the
            // result is (null, false).
            var matchedNames = names.Where(x => x != null && x.ToLower().StartsWith(this.baseName.ToLower())).Select(x => x.TrimNumbers(false));
            if (matchedNames is not null && matchedNames.Any())
            {
                var matchComparisonString = AlwaysAppendTrailingNumber ? matchedNames.FirstOrDefault() : matchedNames.FirstOrDefault(s => s.ToLower() != this.baseName.ToLower()) ?? this.baseName;
                var allNamesMatch = AlwaysAppendTrailingNumber ? matchedNames.All(s => s.ToLower() == matchComparisonString.ToLower()) : matchedNames.All(s => s.ToLower() == this.baseName.ToLower() || s.ToLower() == matchComparisonString.ToLower());
                return (returnComparisonStringWithTrimmedNumbers ? matchComparisonString : GetStringWithMaxNumber(names.Where(x => x != null && x.ToLower().StartsWith(matchComparisonString.ToLower()))), allNamesMatch);
            }
            return (null, false);
        }

        private static string GetStringWithMaxNumber(IEnumerable<string> strings)
        {
            return strings.OrderByDescending(name =>
            {
                int value;
                // Names are ranked by their first run of digits, not necessarily the trailing one,
                // so Level2_05 ranks as 2. Names without digits sort last.
                return int.TryParse(Regex.Match(name, @"(\d+)").Value, out value) ? value : int.MinValue;
            }).FirstOrDefault();
        }

        private int computeNextIteration(string baseName, string delimiter, string trailingDigitFormat)
        {
            var minTrailingDigitsLength = trailingDigitFormat.Length;
            // The pattern demands exactly the format's digit count, so with 00 the name Wall_07
            // matches but Wall_7 does not.
            var regExp = new Regex($@"^({Regex.Escape(baseName + delimiter)})\d{{{minTrailingDigitsLength},{minTrailingDigitsLength}}}$");

            IEnumerable<string> matchedNames;
            if (!AlwaysAppendTrailingNumber)
                matchedNames = names?.Where(x => x != null && (regExp.IsMatch(x.TrimEnd()) || x?.ToLower() == this.baseName.ToLower()));
            else
                matchedNames = names?.Where(x => x != null && (regExp.IsMatch(x.TrimEnd())));

            // No matches start the series at 1. If only names without a trailing number matched,
            // such as the bare base, the next number is 2. Otherwise it is the largest trailing
            // number plus one, so 2 leads to 3.
            if (matchedNames is null || !matchedNames.Any())
                return 1;

            var maxTrailingDigit = matchedNames.Select(x => x.GetTrailingNumber() ?? -1).Max();
            if (maxTrailingDigit < 0)
                return 2;

            return maxTrailingDigit + 1;
        }
    }
}
