/*
 * Accepts picks on elements whose straight location line is perpendicular in plan to a given line.
 * Curved fabrication parts are accepted only where the pick lands on one of their referenced
 * geometry points. AllowElement passes everything, so all the work happens in AllowReference,
 * which resolves linked elements and keeps the link transform for converting points and
 * directions.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;
using DirectShapeControl.Geometry.Utils;
using BradeLia.Maths;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Linq;

namespace DirectShapeControl.Utils.Filters;

internal class PerpendicularFilter : ISelectionFilter
{

    private XYZ baseDirection;
    private Document doc;

    public PerpendicularFilter(Document document, Line line)
    {
        doc = document;
        baseDirection = line.Direction.Normalize().ProjectOntoXYPlane();
    }
    public bool AllowElement(Element elem)
    {
        return true;
    }

    public bool AllowReference(Reference reference, XYZ position)
    {
        Element elem = doc.GetElement(reference.ElementId);

        if (elem is null)
            return false;

        var inst = elem as RevitLinkInstance;
        Transform linkTransform = null;
        if (inst is not null)
        {
            elem = inst.GetLinkDocument().GetElement(reference.LinkedElementId);
            linkTransform = inst.GetTotalTransform();
        }
        if (elem is null) return false;
        // A linked element's geometry is in the link's coordinates, so the picked point is taken there too.
        if (linkTransform is not null) position = linkTransform.Inverse.OfPoint(position);
        // For a fabrication part where IsStraight returns false, the point test replaces the angle
        // test.
        if (elem.IsStraight() == false && elem is FabricationPart fb) return isFocusOnControlPoint(fb, position);
        return isPerpendicular(elem, linkTransform);

    }
    private bool isPerpendicular(Element elem, Transform linkTransform)
    {

        var elemLine = elem.GetLocationCurveLine();
        if (elemLine == null) return false;

        // A linked element's direction is taken into host coordinates first. Accepts an angle
        // within 1e-6 radians of 90 degrees.
        var direction = linkTransform is null ? elemLine.Direction : linkTransform.OfVector(elemLine.Direction);
        // Example with baseDirection (1,0,0): direction (0,-1,0) gives an angle of π/2 and passes;
        // (1,1,0) gives π/4 and fails.
        return ScalarMath.IsAlmostEqualTo(baseDirection.AngleTo(direction.Normalize().ProjectOntoXYPlane()), Math.PI / 2, 1e-06);
    }

    private bool isFocusOnControlPoint(FabricationPart fb, XYZ point)
    {
        var options = new Options()
        {
            ComputeReferences = true,
            IncludeNonVisibleObjects = true,
        };

        var geo = fb.get_Geometry(options);
        var Points = geo.OfType<Point>();
        var point1 = Points.FirstOrDefault(p => p.Reference is not null && p.Coord.IsAlmostEqualTo(point));
        if (point1?.Reference is not null) return true;

        // Points nested inside geometry instances are searched only when no top-level point
        // matches.
        var point2 = geo.OfType<GeometryInstance>().SelectMany(gi => gi.GetInstanceGeometry().OfType<Point>()).FirstOrDefault(p => p.Reference is not null && p.Coord.IsAlmostEqualTo(point));
        return point2?.Reference is not null;
    }
}
