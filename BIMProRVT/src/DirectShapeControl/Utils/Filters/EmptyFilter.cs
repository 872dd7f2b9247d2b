/*
 * Selection filter that rejects every element and every reference, so a pick using it cannot
 * select anything.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace DirectShapeControl.Utils.Filters
{
    class EmptyFilter : ISelectionFilter
    {
        public bool AllowElement(Element elem)
        {
            return false;
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
