/*
 * Selection filter that lets the user pick only fabrication parts, while letting every reference
 * through unchecked.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Spooling_Revit
{
    internal class FabricationPartElementFilter : ISelectionFilter
    {
        internal FabricationPartElementFilter()
        {
        }

        public bool AllowElement(Element elem)
        {
            return elem is FabricationPart;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return true;
        }
    }
}
