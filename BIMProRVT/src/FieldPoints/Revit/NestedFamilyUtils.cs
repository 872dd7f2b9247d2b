using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FieldPoints.Revit
{
    internal static class NestedFamilyUtils
    {
        /// <summary>
        /// The instances placed in a family document whose family and type have the given names.
        /// Names are compared ignoring case unless matchCase is set.
        /// </summary>
        internal static List<FamilyInstance> GetFilteredNestedFamilyInstances(string familyName, string typeName, Document familyDocument, bool matchCase)
        {
            if (familyDocument == null)
            {
                return new List<FamilyInstance>();
            }

            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;

            return new FilteredElementCollector(familyDocument)
                .OfClass(typeof(FamilyInstance))
                .Cast<FamilyInstance>()
                .Where(i => i.Symbol != null
                    && string.Equals(i.Symbol.FamilyName, familyName, comparison)
                    && string.Equals(i.Symbol.Name, typeName, comparison))
                .ToList();
        }
    }
}
