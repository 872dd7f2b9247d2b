/*
 * Limits Revit picks to non-vertical elements of a beam category, either in the host model or
 * inside linked models.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;


namespace DirectShapeControl.Utils.Filters;

internal class BeamFilter : ISelectionFilter
{
    private Document doc;

    public BeamFilter(Document revitDoc)
    {
        this.doc = revitDoc;
    }

    public bool AllowElement(Element elem)
    {
        var IsAllowedBeamCategory = !elem.IsVertical() && elem.IsBeamCategory();
        // Link instances pass here so the cursor can reach beams inside links; the element inside
        // the link is tested in AllowReference.
        return elem is RevitLinkInstance || IsAllowedBeamCategory;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element elem = doc.GetElement(reference.ElementId);

        // The host element is rejected early, before any link lookup, when it is neither a beam
        // nor a link.
        if (!elem.IsBeamCategory() && !(elem is RevitLinkInstance))
            return false;

        var inst = elem as RevitLinkInstance;
        if (inst is not null)
        {
            elem = inst.GetLinkDocument().GetElement(reference.LinkedElementId);
            if (elem is null)
                return false;
        }
        return AllowElement(elem);
    }
}
