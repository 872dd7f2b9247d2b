/*
 * Converts a built-in parameter enum value into the matching ElementId through ElementIdUtils.New.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;

namespace BradeLia.Revit.Extensions
{
    internal static class BuiltInParameterExtensions
    {
        public static ElementId GetElementId(this BuiltInParameter parameterId)
        {
            return ElementIdUtils.New(parameterId);
        }
    }
}
