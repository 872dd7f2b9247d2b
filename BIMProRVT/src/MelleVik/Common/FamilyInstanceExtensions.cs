using Autodesk.Revit.DB;
using System;

namespace MelleVik.Common
{
    public static class FamilyInstanceExtensions
    {
        /// <summary>
        /// Returns the Family Name for the instance.
        /// </summary>
        public static string GetFamilyName(this FamilyInstance familyInstance)
        {
            // Returns "" rather than null when the instance has no Symbol, so callers can use
            // Equals on it directly.
            string familyName = string.Empty;
            if (familyInstance.Symbol != null)
            {
                familyName = familyInstance.Symbol.GetFamilyName();
            }
            return familyName;
        }

        /// <summary>
        /// Returns the Family Type Name for the instance.
        /// </summary>
        public static string GetFamilyTypeName(this FamilyInstance familyInstance)
        {
            string typeName = string.Empty;
            if (familyInstance.Symbol != null)
            {
                // Guards against a null Name so the result is never null.
                typeName = familyInstance.Symbol.Name ?? string.Empty;
            }

            return typeName;
        }
    }
}
