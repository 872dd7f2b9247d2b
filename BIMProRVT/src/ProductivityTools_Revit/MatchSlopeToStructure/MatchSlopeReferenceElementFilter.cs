/*
 * Limits picking to floors, roofs and beam-category family instances, whether they sit in the host
 * model or inside a linked model. A link instance passes the element check so that the pick can
 * reach into the link, and the reference check then judges the linked element itself.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;
using Galrinix;
using Galrinix.Revit.Filters;
using BradeLia.Revit.ElementDistillation;

namespace ProductivityTools_Revit.MatchSlopeToStructure
{
    internal class MatchSlopeReferenceElementFilter : ISelectionFilter
    {
        private Document doc;

        public MatchSlopeReferenceElementFilter(Document document)
        {
            doc = document;
        }

        public bool AllowElement(Element elem)
        {
            return elem is RevitLinkInstance || IsAllowedElement(elem);
        }

        public bool AllowReference(Reference reference, XYZ position)
        {
            Element element = doc.GetElement(reference.ElementId);
            if (!IsAllowedElement(element) && !(element is RevitLinkInstance))
            {
                return false;
            }

            RevitLinkInstance revitLinkInstance = element as RevitLinkInstance;
            if (revitLinkInstance != null)
            {
                // For a pick inside a link, the element is swapped for the one the reference names
                // in the link document, so the final AllowElement call tests that element rather
                // than the link instance.
                element = revitLinkInstance.GetLinkDocument().GetElement(reference.LinkedElementId);
            }
            return AllowElement(element);
        }

        private bool IsAllowedElement(Element elem)
        {
            return elem is Floor
                || elem is RoofBase
                || (elem is FamilyInstance && TopClampUtils.IsBeamCategory(elem));
        }
    }
}
