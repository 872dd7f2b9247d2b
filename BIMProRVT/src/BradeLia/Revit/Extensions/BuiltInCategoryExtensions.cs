/*
 * Converts a built-in category enum value into the matching ElementId through ElementIdUtils.New.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;

namespace BradeLia.Revit.Extensions
{
    internal static class BuiltInCategoryExtensions
    {
        public static ElementId GetElementId(this BuiltInCategory categoryId)
        {
            return ElementIdUtils.New(categoryId);
        }
    }
}
