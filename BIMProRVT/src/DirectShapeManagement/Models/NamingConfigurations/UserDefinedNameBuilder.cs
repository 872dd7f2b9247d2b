/*
 * Builds names from an ordered token sequence and helps keep the numeric suffix unique. `Build`
 * asks a caller-supplied resolver for each token's text. `FindNextAvailableIncrement` then
 * searches for a free number, and `EndsWithNumberIncrement` tells a caller whether the last token
 * is the number increment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using DirectShapeManagement.Models.SettingsConfiguration;

namespace DirectShapeManagement.Models.NamingConfigurations
{
    public static class UserDefinedNameBuilder
    {
        public static string Build(
            IEnumerable<DraggableSetting> settings,
            Func<DraggableSetting, string, string> tokenResolver)
        {
            // A null or empty sequence yields "" without ever calling the resolver.
            if (settings == null || !settings.Any())
                return string.Empty;

            var nameVersions = new StringBuilder();

            foreach (var setting in settings)
            {
                // The resolver receives the text built so far, so a token's output can depend on
                // the tokens before it. The result is appended in sequence order.
                nameVersions.Append(tokenResolver(setting, nameVersions.ToString()));
            }

            return nameVersions.ToString();
        }

        /// <summary>
        /// Finds the next available increment for a given prefix and starting value.
        /// </summary>
        public static int FindNextAvailableIncrement(
            string prefix,
            int startingValue,
            HashSet<string> existingNames)
        {
            // Example: prefix "CL", start 1001, existing {"CL1001", "CL1002"} gives 1003. The
            // number is appended without padding, so "CL01" never matches a value of 1.
            var incrementValue = startingValue;
            while (existingNames.Contains(prefix + incrementValue))
            {
                incrementValue++;
            }
            return incrementValue;
        }

        /// <summary>
        /// Checks if a setting configuration uses NumberIncrement as the final token.
        /// </summary>
        public static bool EndsWithNumberIncrement(IEnumerable<DraggableSetting> settings)
        {
            if (settings == null || !settings.Any())
                return false;

            // Compares `OriginalName`, not references, because each read of
            // `DraggableSettings.NumberIncrement` builds a new instance. `Last` walks the whole
            // sequence.
            return settings.Last().OriginalName == DraggableSettings.NumberIncrement.OriginalName;
        }
    }
}
