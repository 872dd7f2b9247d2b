/*
 * Accepts elements whose straight location line is parallel in plan to that of at least one
 * element in a given list. Picks inside linked models resolve to the linked element before the
 * test.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementDistillation;
using MelleVik.MepSystems;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Filters;

internal class ParallelFilter : ISelectionFilter
{
    List<Element> elements;

    public ParallelFilter(List<Element> elems)
    {
        // The list is held by reference, so later changes by the caller change what the filter
        // accepts.
        elements = elems;
    }

    public bool AllowElement(Element elem)
    {
        // An empty list sets no constraint, so every element is accepted.
        if (!elements.Any()) return true;
        //ignore link instance
        if (elem is RevitLinkInstance)
        {
            return true;
        }

        var elemLine = elem.GetLocationCurveLine();
        if (elemLine == null) return false;

        return elements.Any(e => XYZExtensions_Deprecated.IsParallelTo(e.GetLocationCurveLine().Direction.ProjectOntoXYPlane(), elemLine.Direction.ProjectOntoXYPlane(), 0.001));

    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        var doc = RevitRunTime.UiApp?.ActiveUIDocument?.Document;
        var elem = doc?.GetElement(reference);
        var rli = elem as RevitLinkInstance;
        if (rli is not null)
        {
            if (reference.LinkedElementId != null && reference.LinkedElementId != ElementId.InvalidElementId)
            {
                var linkedElem = rli.GetLinkDocument().GetElement(reference.LinkedElementId);

                return AllowElement(linkedElem);
            }

            // A link reference with no linked element id is rejected.
            return false;

        }
        return AllowElement(elem);
    }
}
