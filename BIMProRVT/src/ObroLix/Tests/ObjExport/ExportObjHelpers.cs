using Autodesk.Revit.DB;

namespace ObroLix.Tests.ObjExport
{
    /// <summary>
    /// Text helpers for the OBJ export.
    /// </summary>
    internal static class ExportObjHelpers
    {
        /// <summary>
        /// The element as text: its category, name and id, e.g. "Pipes Pipe 1234".
        /// </summary>
        internal static string ConvertElementToString(Element e)
        {
            return string.Format("{0} {1} {2}", e.Category?.Name, e.Name, e.Id);
        }
    }
}
