/*
 * Supplies category lists for element filters: a concrete group, a structural steel group, and
 * their union for elements above.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Hangers_Revit.LegacyCode
{
    internal static class BuiltInCategoryGroupings
    {
        internal static List<BuiltInCategory> GetFilterCategoriesForElementAbove()
        {
            // Concrete categories come first in the union, and each call builds new lists.
            return GetFilterCategoriesForConcrete().Concat(GetFilterCategoriesForStructuralSteel()).ToList();
        }

        internal static List<BuiltInCategory> GetFilterCategoriesForStructuralSteel()
        {
            return new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_StructuralFraming,
                BuiltInCategory.OST_StructuralTruss
            };
        }

        internal static List<BuiltInCategory> GetFilterCategoriesForConcrete()
        {
            // Two entries are raw numeric category values cast to BuiltInCategory rather than
            // named members.
            return new List<BuiltInCategory>()
            {
                BuiltInCategory.OST_Floors,
                BuiltInCategory.OST_Roofs,
                (BuiltInCategory)(-2000601),
                (BuiltInCategory)(-2000591),
                BuiltInCategory.OST_StructuralFoundation,
            };
        }
    }
}
