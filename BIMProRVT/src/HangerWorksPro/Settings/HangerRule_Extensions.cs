/*
 * Builds a hanger base name from the rule's naming parts, in ascending Order. Each part adds its
 * value followed by its delimiter. Material and Service parts take the abbreviations passed in,
 * text parts add their literal text, and any other property adds only its delimiter.
 */
namespace HangerWorksPro.Settings
{
    using System.Linq;
    using CydeVio.UserControls.Settings;

    /// <summary>
    /// Extension methods for the Hanger Rule Settings
    /// </summary>
    internal static class HangerRule_Extensions
    {
        #region Internal Methods

        /// <summary>
        /// Gets the hanger base name.
        /// </summary>
        /// <param name="hangerRule">The hanger rule.</param>
        /// <param name="materialAbbreviation">The material Abbreviation.</param>
        /// <param name="serviceAbbreviation">The service abbreviation.</param>
        /// <returns>The hanger base name.</returns>
        internal static string GetHangerBaseName(
            this HangerRule_Settings hangerRule,
            string materialAbbreviation,
            string serviceAbbreviation)
        {
            var namingParts = hangerRule.NameGenerator.NamingParts;
            if (namingParts.Count == 0)
            {
                // A rule with no naming parts yields an empty name.
                return string.Empty;
            }

            var names = namingParts.OrderBy(
                x => x.Order).Select(
                x =>
                {
                    if (!x.IsTextEntry)
                    {
                        switch (x.Property)
                        {
                            case "Material":
                                return materialAbbreviation + x.Delimiter;
                            case "Service":
                                return serviceAbbreviation + x.Delimiter;
                            default:
                                // An unknown property contributes only its delimiter, or nothing
                                // if the delimiter is null.
                                return x.Delimiter ?? "";
                        }
                    }

                    return x.TextEntryValue + x.Delimiter;
                });

            // Parts are joined with no separator, so the delimiters alone space them. A Material
            // part "CU" with delimiter "-" followed by a Service part "HW" gives "CU-HW".
            return string.Join("", names);
        }

        #endregion
    }
}
