/*
 * Allows picks only on family instances, in the host model or a linked model, whose straight
 * location line is parallel in plan to a given line.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

namespace DirectShapeControl.Utils.Filters;

internal class ParallelBeamFilter : ISelectionFilter
{

    private XYZ baseDiraction;
    private Document doc;

    public ParallelBeamFilter(Document revitDoc, Line line)
    {
        doc = revitDoc;
        var dir = line.Direction;
        // The reference direction is normalised and projected once, so later tests compare
        // projected directions only.
        baseDiraction = dir.Normalize().ProjectOntoXYPlane();
    }
    public bool AllowElement(Element elem)
    {
        // Link instances pass here so the cursor can enter links; the parallel test runs in
        // AllowReference.
        return elem is RevitLinkInstance || elem is FamilyInstance;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element elem = doc.GetElement(reference.ElementId);

        if (elem is null || (!(elem is FamilyInstance) && !(elem is RevitLinkInstance)))
            return false;

        var inst = elem as RevitLinkInstance;
        if (inst is not null)
        {
            elem = inst.GetLinkDocument().GetElement(reference.LinkedElementId);
        }
        if (elem is null) return false;
        return isParallel(elem);

    }
    private bool isParallel(Element elem)
    {
        //ignore link instance
        if (elem is RevitLinkInstance)
        {
            return true;
        }

        var elemLine = elem.GetLocationCurveLine();
        // Elements without a straight location line cannot be compared, so they are rejected.
        if (elemLine == null) return false;

        return baseDiraction.IsParallelTo(elemLine.Direction.Normalize().ProjectOntoXYPlane(), 0.017453292519943295);
    }

}
