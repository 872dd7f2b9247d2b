/*
 * Limits interactive element picking to a fixed set of element ids captured at construction. Only
 * those elements can be picked, and references such as faces or edges are always rejected.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace ProductivityTools_Revit.BulkConnect
{
    internal class SelectedElementsFilter : ISelectionFilter
    {
        public HashSet<ElementId> _allowedIds;
        public SelectedElementsFilter(IEnumerable<ElementId> allowedIds)
        {
            // The ids are copied into a hash set, so each pick check is a constant-time lookup.
            _allowedIds = new HashSet<ElementId>(allowedIds);
        }

        public bool AllowElement(Element elem)
        {
            return _allowedIds.Contains(elem.Id);
        }
        public bool AllowReference(Reference reference, XYZ position)
        {
            return false;
        }
    }
}
