using System;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Extensions
{
    public static class ElementValueExtensions
    {
        /// <summary>
        /// The text of the element's shared parameter with this GUID; null when the element has no
        /// such parameter, so callers can fall back to another value.
        /// </summary>
        public static string GetValue_String(this Element element, Guid guid)
        {
            return element?.get_Parameter(guid)?.AsString();
        }
    }
}
