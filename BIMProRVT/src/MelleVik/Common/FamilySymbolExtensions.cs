using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    public static class FamilySymbolExtensions
    {
        /// <summary>
        /// Returns the family name of the family symbol.
        /// </summary>
        public static string GetFamilyName(this FamilySymbol familySymbol)
        {
            // Returns "" when the symbol has no Family, so string comparisons on the result never
            // throw.
            string familyName = string.Empty;
            if (familySymbol.Family != null)
            {
                familyName = familySymbol.Family.Name ?? string.Empty;
            }

            return familyName;
        }
    }
}
