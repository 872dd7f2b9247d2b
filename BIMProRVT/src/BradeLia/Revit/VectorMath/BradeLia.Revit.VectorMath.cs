/*
 * Converts between Revit geometry (Line, Plane, PlanarFace) and the project's numeric geometry
 * types, and builds Revit lines and planes with guards for degenerate input. Conversions return
 * null, or a default plane, when the input is null, zero-length, zero-normal or below a minimum
 * length, instead of calling into Revit. The Draw helpers create model curves on a sketch plane
 * they build themselves, optionally inside their own transaction, and log any exception and return
 * null. Plane creation can move an origin that lies beyond a set distance from zero and can refuse
 * to when the distance must be kept.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;
using BradeLia.Revit.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Maths.Geometry;
using ElementId = Autodesk.Revit.DB.ElementId;
using BradeLia.Maths.Vectors;


namespace BradeLia.Revit.VectorMath
{
    internal static class LineExtensions
    {
        /// <summary>
        /// Returns null for null input or when the in-plane direction comes out as zero; a bound
        /// result keeps the original origin and length, and an unbound one keeps the origin with
        /// the new direction.
        /// </summary>
        internal static Line ProjectIntoPlane_DoublePrecision(this Line line, Plane plane)
        {
            if (line == null || plane == null) return null;

            XYZ inPlane = line.Direction.DirectionInPlane_DoublePrecision(plane);
            if (inPlane.IsAlmostEqualTo(XYZ.Zero)) return null;
            // A bound result starts at the original origin and ends there plus the projected
            // direction scaled by the original length.
            return line.IsBound ? Line.CreateBound(line.Origin, line.Origin + inPlane * line.Length) : Line.CreateUnbound(line.Origin, inPlane);
        }

        internal static LineSegment ToLineSegment(this Line line)
        {
            // Unbound lines have no endpoints to convert, so null is returned for them.
            if (!line.IsBound) return null;
            return new LineSegment(line.GetEndPoint(0).AsVector3(), line.GetEndPoint(1).AsVector3());
        }

        public static GroupingLine ToGroupingLine(this Line line, GroupingLine.Check checks,
            GroupingLineOptions options = null, double length = 1)
        {
            // Bound lines pass both endpoints; unbound lines pass origin and direction, with the
            // length argument narrowed to float.
            return line.IsBound ? 
                line.GetEndPoint(0).AsVector3().ToGroupingLineBound(line.GetEndPoint(1).AsVector3(), checks, options) : 
                line.Origin.AsVector3().ToGroupingLineUnbound(line.Direction.AsVector3(), checks, (float)length, options);
        }

        public static Line ToLineUnbound(this GroupingLine line) => line.Direction.AsXYZ().ToLineUnbound(line.Origin.AsXYZ());

        public static Line ToLineUnbound(this XYZ direction, XYZ origin) 
        {
            // A zero direction returns null instead of asking Revit to build a line from it.
            if (direction.IsAlmostEqualTo(XYZ.Zero)) return null;
            return Line.CreateUnbound(origin, direction);
        }
        
        public static Line ToLineBound(this GroupingLine line) => line.Origin.AsXYZ().ToLineBound(line.End.AsXYZ());
        public static Line ToLineBound(this GroupingLine line, double offset) => 
            line.Origin.AsXYZ().ToLineBound(line.Origin.AsXYZ() + (line.Direction.AsXYZ() * offset));
        /// <summary>
        /// Endpoints closer than this threshold return null rather than a bound line.
        /// </summary>
        public static Line ToLineBound(this XYZ start, XYZ end) =>
            start.DistanceTo(end) > 0.0026041666666666665 ? Line.CreateBound(start, end) : null;

        public static CurveIntersectionResult IntersectLine(this Curve firstCurve, Curve secondCurve)
        {
            SetComparisonResult comparisonResult = firstCurve.Intersect(secondCurve, out IntersectionResultArray intersections);
            // When Revit gives no intersection array the list is empty; null entries in the array
            // are skipped.
            return new CurveIntersectionResult(comparisonResult, intersections == null ? new List<XYZ>() :
                intersections.Cast<IntersectionResult>().Where(r => r != null).Select(r => r.XYZPoint).ToList());
        }

        public static ModelCurve Draw(this Arc curve, Document doc, bool wrapInTransaction = true)
        {
            ModelCurve _draw()
            {
                XYZ normal = curve.Normal;
                // The sketch plane uses the arc's own normal and centre, so the arc lies in it.
                SketchPlane sp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, curve.Center));
                return doc.Create.NewModelCurve(curve, sp);
            }

            try
            {
                // Callers already inside an open transaction pass false so no nested transaction
                // is started here.
                if (wrapInTransaction)
                {
                    using (Transaction t = new Transaction(doc, "t"))
                    {
                        t.Start();
                        ModelCurve model = _draw();
                        t.Commit();
                        return model;
                    }
                }

                return _draw();
            }
            catch (Exception e)
            {
                // Exceptions are logged and swallowed; the method then returns null.
                Log.Instance.Error(e);
            }

            return null;
        }

        public static ModelCurve Draw(this Line line, Document doc, bool wrapInTransaction = true)
        {
            ModelCurve _draw()
            {
                // An unbound line becomes a 200-unit segment centred on its origin, running from
                // origin plus 100 times the direction to origin minus 100 times it.
                Line l = line.IsBound ? line : Line.CreateBound(line.Origin + line.Direction * 100,
                    line.Origin - line.Direction * 100);

                // find any normal that isn't parallel to the pipe
                XYZ normal = l.Direction.IsParallelTo(XYZ.BasisZ) ? l.Direction.CrossProduct(XYZ.BasisY) : l.Direction.CrossProduct(XYZ.BasisZ);
                // The cross product lies perpendicular to the line, so the line lies in this
                // plane; for direction (1,0,0) the cross with BasisZ gives (0,-1,0).
                SketchPlane sp = SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, l.Origin));
                return doc.Create.NewModelCurve(l, sp);
            }

            try
            {
                if (wrapInTransaction)
                {
                    using (Transaction t = new Transaction(doc, "t"))
                    {
                        t.Start();
                        ModelCurve model = _draw();
                        t.Commit();
                        return model;
                    }
                    
                }
                return _draw(); 
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }

            return null;
        }
    }

    internal static class PlaneExtensions
    {
        internal static Plane CreateByNormalAndOrigin_Safe(XYZ normal, XYZ origin, bool preserveDistanceToOrigin = false)
        {
            Plane plane = null;

            XYZ closestOrigin = XYZ.Zero;
            try
            {
                // The distance is measured with the DistanceTo overload that also takes the
                // normal.
                double distance = origin.DistanceTo(XYZ.Zero, normal); 

                int maxValue = 47520;
                // An origin closer to zero than maxValue is used unchanged; otherwise the origin
                // is replaced by the unit normal scaled to the smaller of maxValue and the
                // measured distance.
                closestOrigin = XYZ.Zero.DistanceTo(origin) < maxValue ? origin : normal.Normalize() * Math.Min(maxValue, distance);

                // When the caller needs the distance kept and the substitute origin changes it by
                // more than 0.001, the error is logged and null is returned instead of a moved
                // plane.
                if (preserveDistanceToOrigin && Math.Abs(closestOrigin.DistanceTo(XYZ.Zero, normal) - distance) > 0.001)
                {

                    var errorString = "Unable to create plane and preserve its distance to the origin due to Revit's Design Limits" +
                                string.Format("\n provided origin: {0}' to XYZ.Zero <{1}, {2}, {3}>", distance, origin.X, origin.Y, origin.Z) +
                                string.Format("\n closest origin: {0}' to XYZ.Zero <{1}, {2}, {3}>", Math.Abs(closestOrigin.DistanceTo(XYZ.Zero, normal)), closestOrigin.X, closestOrigin.Y, closestOrigin.Z);
                     
                    Log.Instance.Error(errorString);
                  
                    return null;
                }
                
                plane = Plane.CreateByNormalAndOrigin(normal, closestOrigin);
            }
            catch (Exception e)
            {
                // The message lists only the inputs that are not null, followed by the preserve
                // flag.
                string errorString = normal == null ? string.Empty : $"Normal: {normal}; ";
                errorString += origin == null ? string.Empty : $"Origin: {origin}; ";
                errorString += $"{preserveDistanceToOrigin}; ";

                Log.Instance.Error(e, errorString);
            }

            return plane;
        }

        internal static System.Numerics.Plane AsNumericsPlane(this Plane plane)
        {
            // A null plane or zero normal yields a default System.Numerics.Plane rather than a
            // built one.
            if (plane == null || plane.Normal == XYZ.Zero) return new System.Numerics.Plane();
            return PlaneFunctions.CreatePlane_ByNormalAndOrigin(plane.Normal.AsVector3(), plane.Origin.AsVector3());
        }

        internal static Plane AsRevitPlane(this System.Numerics.Plane plane)
        {
            // A zero normal returns null rather than asking Revit to build a plane from it.
            if (plane.Normal == System.Numerics.Vector3.Zero) return null;
            return Plane.CreateByNormalAndOrigin(plane.Normal.AsXYZ(), PlaneFunctions.Origin(plane).AsXYZ());
        }

        internal static BradeLia.Maths.Geometry.Face AsFace(this PlanarFace planarFace)
        {
            System.Numerics.Vector3 normal = planarFace.FaceNormal.AsVector3();
            System.Numerics.Vector3 origin = planarFace.Origin.AsVector3();
            System.Numerics.Plane plane = PlaneFunctions.CreatePlane_ByNormalAndOrigin(normal, origin);

            // All edge loops are flattened into one list, and only straight Line edges are kept,
            // so curved edges are not among the face borders.
            var lines = planarFace.GetEdgesAsCurveLoops()
                .SelectMany(x => x)
                .OfType<Line>()
                .ToList();

            var faceBorders =  lines.Select(x => new LineSegment(x.GetEndPoint(0).AsVector3(), x.GetEndPoint(1).AsVector3())).ToList();

            return new BradeLia.Maths.Geometry.Face(plane, faceBorders);
        }
    }
}
