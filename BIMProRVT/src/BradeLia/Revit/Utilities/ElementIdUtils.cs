/*
 * Builds Revit ElementIds through one overloaded New method from an int, a long, a built-in
 * parameter or a built-in category; the long overload narrows its value to int first.
 */
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    internal static class ElementIdUtils
    {
        public static ElementId New(int value)
        {
            return new ElementId(value);
        }

        public static ElementId New(long value)
        {
            return new ElementId((int)value);
        }

        public static ElementId New(BuiltInParameter parameterId)
        {
            return new ElementId(parameterId);
        }

        public static ElementId New(BuiltInCategory categoryId)
        {
            return new ElementId(categoryId);
        }
    }
}
