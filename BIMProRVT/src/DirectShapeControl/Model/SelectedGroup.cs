/*
 * Bundles element IDs with their document and an optional link instance. Values are set only in
 * the constructor, and the list is stored as given, not copied.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class SelectedGroup
    {
        public Document Document { get; private set; }
        public RevitLinkInstance LinkInstance { get; private set; }
        public List<ElementId> ElementIds { get; private set; }

        public SelectedGroup(Document document, RevitLinkInstance revitLinkInstance, List<ElementId> elementIds)
        {
            Document = document;
            LinkInstance = revitLinkInstance;
            ElementIds = elementIds;
        }
    }
}
