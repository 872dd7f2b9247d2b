using Autodesk.Revit.DB;
using Autodesk.Revit.Attributes;

using BradeLia.Data;
using BradeLia.Revit.Extensions;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// Bridges Revit built-in parameters to the key definitions used to read item data sets.
    /// </summary>
    internal static class ItemDataSetExtensions_Revit
    {
        /// <summary>
        /// Gets the conversion of BuiltInParameter to KeyDefinition_BuiltInRevitParam.
        /// </summary>
        public static KeyDefinition_BuiltInRevitParam GetKeyDefinition(this BuiltInParameter builtInParameter)
        {
            // The cast relies on the conversion operator from int defined on KeyDefinition_BuiltInRevitParam.
            return (KeyDefinition_BuiltInRevitParam)(int)builtInParameter;
        }

        internal static ItemProperty GetProperty(this ItemDataSet item, BuiltInParameter builtInParam)
        {
            // The upcast to KeyDefinition selects the base GetProperty overload.
            return item.GetProperty((KeyDefinition)builtInParam.GetKeyDefinition());
        }
    }
}
