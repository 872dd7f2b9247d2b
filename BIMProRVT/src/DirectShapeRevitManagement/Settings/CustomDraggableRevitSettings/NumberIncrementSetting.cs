/*
 * Produces the number at the end of a new hanger name. It loads the hangers that share the given
 * prefix and reads the trailing number from each of their names. If grouping by dimensions is on,
 * it reuses the lowest number held by a matching hanger. Otherwise it returns the first number,
 * counting up from the configured start, that no custom-named hanger already uses.
 */
using DirectShapeManagement.Models.NamingConfigurations;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeParameters;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    internal class NumberIncrementSetting : DraggableRevitSetting
    {
        public NumberIncrementSetting() :
            base(DraggableSettings.NumberIncrement)
        {
        }

        public NumberIncrementSetting(NumberIncrementSetting example) :
            base(example)
        {
        }



        public string GetValue(HangerParameter_ViewModel hangerViewModel, string hangerNamePrefix, HangerNamingRevitConfiguration namingSettings)
        {
            return GetLastIndex(hangerViewModel, hangerNamePrefix, namingSettings).ToString();
        }

        private static int GetLastIndex(HangerParameter_ViewModel hangerViewModel, string hangerNamePrefix,
            HangerNamingRevitConfiguration namingSettings)
        {
            var hangers = HangerNamesCreator.ReceiveHangers(hangerNamePrefix);

            // With no hangers under this prefix there is nothing to compare against, so the
            // configured start value is returned as is.
            if (hangers == null || !hangers.Any())
            {
                return namingSettings.NumberIncrementStarting.Value;
            }

            // Passing false means only hangers whose IsDefaultName is false count as holding a
            // number.
            return GetLastVacantIndex(hangers, hangerViewModel, false, namingSettings);
        }

        private static int GetLastVacantIndex(List<HangerParameter_ViewModel> viewModels, HangerParameter_ViewModel hangerViewModel, bool useDefaultName, HangerNamingRevitConfiguration namingSettings)
        {
            var hasSimilarHanger = namingSettings.GroupSimilarByDimensions.Value;
            var lastIndex = namingSettings.NumberIncrementStarting.Value;
            var hangerIndexes = GetHangerIndexes(viewModels, useDefaultName);

            // When grouping is on, a hanger that matches this one lends its number, the lowest
            // among all matches, so similar hangers share a number. If nothing matches, the
            // vacancy search below runs instead.
            if (hasSimilarHanger)
            {
                var similarHangerIndexes = GetGroupedHangerIndexes(viewModels, useDefaultName, hangerViewModel);

                if (similarHangerIndexes.Any())
                {
                    return similarHangerIndexes.Min();
                }
            }

            // Counts upward past numbers already taken. With start 1 and taken {1, 2, 4}, the
            // result is 3.
            while (hangerIndexes.Contains(lastIndex))
            {
                lastIndex++;
            }

            return lastIndex;
        }

        private static HashSet<int> GetHangerIndexes(List<HangerParameter_ViewModel> viewModels, bool useDefaultName)
        {
            return viewModels.Where(h => h.IsDefaultName == useDefaultName).Select(h => GetIncrementIndexFromName(h.Name)).ToHashSet();
        }

        private static HashSet<int> GetGroupedHangerIndexes(List<HangerParameter_ViewModel> viewModels, bool useDefaultName, HangerParameter_ViewModel hangerViewModel)
        {
            return viewModels.Where(h => h.Equals(hangerViewModel, false)).Select(h => GetIncrementIndexFromName(h.Name)).ToHashSet();
        }

        private static int GetIncrementIndexFromName(string name)
        {
            // For "H-12" the last symbol is '-' at position 1, so the tail starts at 2 and parses
            // to 12. "H12" has no symbol, so the whole name is tried, fails to parse, and gives 0,
            // which then counts as a taken number.
            var lastIndex = GetLastIndexOfAnySymbol(name);
            var numberValue = GetIncrementNumberFromName(name, lastIndex);

            if (int.TryParse(numberValue, out int result))
            {
                return result;
            }

            return 0;
        }

        /// <summary>
        /// Returns the position just after the last character that is not an ASCII letter or digit,
        /// or 0 if there is none. A name ending in a symbol gives its own length, so the tail is
        /// empty and parses to 0.
        /// </summary>
        private static int GetLastIndexOfAnySymbol(string str)
        {
            var matches = Regex.Matches(str, "[^a-zA-Z0-9]");

            if (matches.Count == 0)
            {
                return 0;
            }

            return matches[matches.Count - 1].Index + 1;
        }

        private static string GetIncrementNumberFromName(string name, int lastIndex)
        {
            var lenght = name.Length - lastIndex;

            return name.Substring(lastIndex, lenght);
        }

    }
}
