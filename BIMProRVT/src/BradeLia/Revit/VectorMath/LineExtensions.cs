using Autodesk.Revit.DB;
using BradeLia.Maths.Geometry;
using BradeLia.Revit.Data;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Logging;
using System;

namespace BradeLia.Revit.VectorMath
{
    internal static class LineExtensions
    {
        #region Projections

        internal static Line ProjectIntoPlane_DoublePrecision(this Line line, Plane plane)
        {
            if (line == (Line)null) return null;
            if (plane == null) return null;

            XYZ directionInPlane = line.Direction.DirectionInPlane_DoublePrecision(plane);
            // A line perpendicular to the plane has no direction within it, so null is returned.
            if (directionInPlane.IsAlmostEqualTo(XYZ.Zero)) return null;
            if (!line.IsBound) return Line.CreateUnbound(line.Origin, directionInPlane);
            // The second point is the origin offset by the in-plane direction scaled by the length.
            return (Line.CreateBound(line.Origin, line.Origin + directionInPlane * line.Length));
        }


        #endregion

        #region Formats

        internal static LineSegment ToLineSegment(this Line line)
        {
            if (!line.IsBound) return null;
            // The start point is converted with an argument of 9 and the end point with none.
            return new LineSegment(line.GetEndPoint(0).AsVector3(9), line.GetEndPoint(1).AsVector3());
        }

        /// <summary>
        /// An unbound line becomes an unbound grouping line from its origin, direction and the
        /// given length. A bound line keeps its two endpoints and ignores length.
        /// </summary>
        public static GroupingLine ToGroupingLine(this Line line, GroupingLine.Check checks, GroupingLineOptions options = null, double length = 1)
        {
            if (!line.IsBound) return line.Origin.AsVector3(9).ToGroupingLineUnbound(line.Direction.AsVector3(), checks, (float)length, options);
            return line.GetEndPoint(0).AsVector3().ToGroupingLineBound(line.GetEndPoint(1).AsVector3(), checks, options);
        }

        #endregion

        #region unbound

        /// <summary>
        /// Converts a GroupingLine defined by Origin and unit Direction into Revit Line (UnBound)
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Line ToLineUnbound(this GroupingLine line)
        {
            return line.Direction.AsXYZ().ToLineUnbound(line.Origin.AsXYZ());
        }

        /// <summary>
        /// Creates a Revit Line (UnBound) from an Origin and a Direction
        /// </summary>
        /// <param name="direction"></param>
        /// <param name="origin"></param>
        /// <returns></returns>
        public static Line ToLineUnbound(this XYZ direction, XYZ origin)
        {
            // Revit cannot create a line with a zero direction, so null is returned instead.
            if (direction.IsAlmostEqualTo(XYZ.Zero)) return null;
            return Line.CreateUnbound(origin, direction);
        }

        #endregion

        #region bound

        /// <summary>
        /// Converts a GroupingLine defined by Origin and End into Revit Line (Bound)
        /// </summary>
        /// <param name="line"></param>
        /// <returns></returns>
        public static Line ToLineBound(this GroupingLine line)
        {
            return line.Origin.AsXYZ().ToLineBound(line.End.AsXYZ());
        }

        /// <summary>
        /// The end is placed offset units along the direction from the origin, for example an
        /// offset of 2 gives a line 2 feet long when the direction is a unit vector.
        /// </summary>
        public static Line ToLineBound(this GroupingLine line, double offset)
        {
             var start = line.Origin.AsXYZ();
            return start.ToLineBound(start + (line.Direction.AsXYZ() * offset));
        }

        /// <summary>
        /// Creates a Revit Line (Bound) from a Start and an End point
        /// </summary>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static Line ToLineBound(this XYZ start, XYZ end)
        {
            // Endpoints closer than 0.0026041666666666665 feet (1/384 ft, 1/32 inch) give null
            // rather than a Revit exception for a line that is too short.
            if (start.DistanceTo(end) <= GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch) return null;
            return Line.CreateBound(start, end);
        }

        #endregion

        #region public methods

        /// <summary>
        /// Intersects this CURVE with another and returns the Intersection Result including
        /// both the result and the list of intersection points. May or may not be bound and may intersect in other planes
        /// </summary>
        /// <param name="firstCurve">The curve to test.</param>
        /// <param name="secondCurve">The curve to test against.</param>
        /// <returns>The comparison result with the list of intersection points</returns>
        public static CurveIntersectionResult IntersectLine(this Curve firstCurve, Curve secondCurve)
        {
            var result = firstCurve.Intersect(secondCurve, out IntersectionResultArray results);
            // Points come only from the intersection array. When Revit returns no array the list
            // is empty, while the comparison result is still passed on.
            List<XYZ> intersections = results == null ? new List<XYZ>() : results.Cast<IntersectionResult>().Where(r => r != null).Select(r => r.XYZPoint).ToList();

            return new CurveIntersectionResult(result, intersections);
        }
        #endregion

        /// <summary>
        /// Draw curve in the document. Must be in a valid transaction for the document if wrapInTransaction is false
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="doc"></param>
        /// <param name="wrapInTransaction"></param>
        /// <returns></returns>
        public static ModelCurve Draw(this Arc curve, Document doc, bool wrapInTransaction = true)
        {
            // Any failure is logged and gives null, so a caller cannot tell an error from a
            // missing curve.
            try//Health and Safety exceptions to log
            {
                ModelCurve _draw()
                {
                    XYZ normal = curve.Normal;
                    return doc.Create.NewModelCurve(curve, SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, curve.Center)));
                }

                if (wrapInTransaction)
                {
                    // Starting a transaction while another is already open on the document throws;
                    // pass false from inside an open transaction.
                    using (Transaction t = new Transaction(doc, $"t"))
                    {
                        t.Start();

                        ModelCurve modelCurve = _draw();

                        t.Commit();

                        return modelCurve;
                    }
                }
                else
                {
                    return _draw();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return null;
        }

        /// <summary>
        /// Draw curve in the document. Must be in a valid transaction for the document if wrapInTransaction is false
        /// </summary>
        /// <param name="line"></param>
        /// <param name="doc"></param>
        /// <param name="wrapInTransaction"></param>
        /// <returns></returns>
        public static ModelCurve Draw(this Line line, Document doc, bool wrapInTransaction = true)
        {
            try//Health and Safety exceptions to log
            {
                ModelCurve _draw()
                {
                    // An unbound line cannot be drawn, so a 200-unit segment centred on its origin
                    // is drawn in its place.
                    var lineToDraw = line.IsBound ? line : Line.CreateBound(line.Origin + line.Direction * 100, line.Origin - line.Direction * 100);
                    // The sketch plane normal must be perpendicular to the line. Crossing with Z
                    // fails for vertical lines, so Y is used for those.
                    XYZ normal = lineToDraw.Direction.IsParallelTo(XYZ.BasisZ, 0.001) ? lineToDraw.Direction.CrossProduct(XYZ.BasisY) : lineToDraw.Direction.CrossProduct(XYZ.BasisZ);
                    return doc.Create.NewModelCurve(lineToDraw, SketchPlane.Create(doc, Plane.CreateByNormalAndOrigin(normal, lineToDraw.Origin)));
                }

                if (wrapInTransaction)
                {
                    using (Transaction t = new Transaction(doc, $"t"))
                    {
                        t.Start();

                        ModelCurve modelCurve = _draw();

                        t.Commit();

                        return modelCurve;
                    }
                }
                else
                {
                    return _draw();
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return null;
        }
    }
}
