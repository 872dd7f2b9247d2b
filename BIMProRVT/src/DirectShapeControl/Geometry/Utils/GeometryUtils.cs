/*
 * Static, stateless Revit geometry helpers. Element geometry is read with one fixed set of
 * Options, and family symbol lines and curves are taken from the first GeometryInstance by their
 * distance to a point. Solids are built from curve loops drawn in local coordinates, moved by a
 * Transform, and extruded along the transformed local axis, so the profile and the direction stay
 * consistent. Structural framing hit by a vertical cylinder is collected from the host and from
 * each loaded link, and the nearest candidate is then chosen. Linked elements are detected by a
 * differing Document.Title and mapped into host coordinates through the matching
 * RevitLinkInstance. The remaining methods are vector, projection, bounding box and rotation
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using HangerUtils = DirectShapeControl.Utils.HangerUtils;
using DirectShapeModel;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace DirectShapeControl.Geometry.Utils
{
    internal static partial class GeometryUtils
    {
        /// <summary>
        /// Shorthand for the overload below, with references off and Fine detail.
        /// </summary>
        internal static GeometryElement ExtractGeometry(Element element)
        {
            return ExtractGeometry(element, false);
        }

        internal static GeometryElement ExtractGeometry(
            Element element, 
            bool computeReferences,
            ViewDetailLevel detailLevel = ViewDetailLevel.Fine)
        {
            // IncludeNonVisibleObjects makes Revit return objects that views would not draw, so
            // the line and curve lookups below search those too; ComputeReferences only matters to
            // callers that need references on the returned geometry.
            Options geometryOptions = new Options();
            geometryOptions.IncludeNonVisibleObjects = true;
            geometryOptions.ComputeReferences = computeReferences;
            geometryOptions.DetailLevel = detailLevel;

            return element.get_Geometry(geometryOptions);
        }
        
        /// <summary>
        /// Only solids at the top level of the geometry are measured; solids nested inside a
        /// GeometryInstance are not visited. Each solid's box goes through ToGlobal to get
        /// world-aligned extents before MergeBBoxes combines them, so boxes with different local
        /// transforms can be merged.
        /// </summary>
        internal static BoundingBoxXYZ GetSolidsBoundingBox(Element element)
        {
            var geometryElement = ExtractGeometry(element);
            var bboxes = new List<BoundingBoxXYZ>();

            foreach (var geometryObject in geometryElement) {
                if (geometryObject is Solid solid) {
                    bboxes.Add(solid.GetBoundingBox().ToGlobal());
                }
            }

            return ObroLix.HELPERS.GeometryUtils_4_4_2_2.MergeBBoxes(bboxes);
        }

        /// <summary>
        /// A null line or point gives false. Otherwise the point is projected with ProjectOnto, and
        /// IsBetweenEndPoints decides whether that foot lies within the bounded line.
        /// </summary>
        internal static bool IsPointInsideLineScope(XYZ point, Line line)
        {
            if (line == null || point == null) {
                return false;
            }

            var projectedPoint = point.ProjectOnto(line);

            return projectedPoint.IsBetweenEndPoints(line);
        }

        /// <summary>
        /// True as soon as one endpoint of line projects inside otherLine, so a partial overlap is
        /// enough. The endpoints of otherLine are never tested, and null on either side gives
        /// false.
        /// </summary>
        internal static bool IsLineInsideLineScope(Line line, Line otherLine)
        {
            if (otherLine == null || line == null) {
                return false;
            }

            return IsPointInsideLineScope(line.GetEndPoint(0), otherLine) ||
                   IsPointInsideLineScope(line.GetEndPoint(1), otherLine);
        }

        /// <summary>
        /// Both overloads read the element geometry and return its first top-level
        /// GeometryInstance, or null when there is none.
        /// </summary>
        internal static GeometryInstance ExtractGeometryInstance(this Element element)
        {
            return ExtractGeometryInstance(ExtractGeometry(element));
        }

        internal static GeometryInstance ExtractGeometryInstance(this Element element, bool computeReferences)
        {
            return ExtractGeometryInstance(ExtractGeometry(element, computeReferences));
        }

        internal static GeometryInstance ExtractGeometryInstance(GeometryElement geometryElement)
        {
            return extractFirst<GeometryInstance>(geometryElement);
        }

        /// <summary>
        /// Only the complex case is tested; in every other case the answer is false. Each symbol
        /// line is moved by the instance transform and measured against point. The result is true
        /// when every line passes within 1/48 of a unit of the point. With no lines, zero matches
        /// equals zero lines, so the result is true.
        /// </summary>
        internal static bool IsPointByCenterIntersection(
            GeometryInstance geometryInstance,
            XYZ point,
            bool isComplex)
        {
            if (isComplex) {
                var lines = geometryInstance.SymbolGeometry
                    .Where(sg => sg is Line)
                    .Cast<Line>();

                var distancesToLine = lines
                    .ToDictionary(
                        line => line,
                        line => line.CreateTransformed(geometryInstance.Transform).Distance(point));

                return distancesToLine.Where(d => ScalarMath.IsAlmostEqualTo(d.Value, 0, 1.0 / 48)).Count() == lines.Count();
            }

            return false;
        }

        /// <summary>
        /// Works in two modes. With no rotation, each symbol line is moved by the link transform
        /// times the instance transform (instance first, then link), and the line nearest to point
        /// is returned. With a rotation, point and the link transform are not used: the first and
        /// last symbol lines are intersected in symbol coordinates, and a new line is built through
        /// that crossing along the first line's direction turned ±45° about Z.
        /// </summary>
        internal static Line ExtractNearestLine(
            this GeometryInstance geometryInstance,
            XYZ point,
            Transform revitLinkTransform,
            HangerFittingRotation rotation = HangerFittingRotation.NONE)
        {
            Line resultLine = null;
            var geometries = geometryInstance.SymbolGeometry
                .Where(sg => sg is Line)
                .Cast<Line>();

            if (rotation != HangerFittingRotation.NONE) {
                // First throws when the symbol holds no lines. With a single line, first and last
                // are the same line, Intersect reports Equal and null is returned below.
                var firstLine = geometries.First();
                var lastLine= geometries.Last();
                // DEFAULT turns by +π/4 and any other non-NONE value by −π/4. Line.Direction is a
                // unit vector, so the built line runs one unit either side of the crossing.
                // Example: a first line along X with DEFAULT gives direction (0.707, 0.707, 0).
                var rotationTransform = Transform.CreateRotation(
                    XYZ.BasisZ, 
                    rotation == HangerFittingRotation.DEFAULT 
                        ? Math.PI / 4
                        : -Math.PI / 4);
                var direction = rotationTransform.OfVector(firstLine.Direction);
                var setComparisonResult = firstLine.Intersect(lastLine, out var intersectionResult);

                // Lines that do not meet, or that coincide, give no single crossing point, so null
                // is returned.
                if (setComparisonResult == SetComparisonResult.Disjoint ||
                    setComparisonResult == SetComparisonResult.Equal) {
                    return resultLine;
                }

                var center = intersectionResult[0].XYZPoint;

                resultLine = Line.CreateBound(center - direction, center + direction);
            } else {
                // Distances are measured after the transforms, but the returned key is the
                // untransformed symbol line. No lines gives a default pair whose Key is null, and
                // ties keep the first line because OrderBy is stable.
                resultLine = geometries
                    .ToDictionary(
                        line => line,
                        line => line.CreateTransformed(revitLinkTransform.Multiply(geometryInstance.Transform))
                            .Distance(point))
                    .OrderBy(d => d.Value)
                    .FirstOrDefault()
                    .Key;
            }
            

            return resultLine;
        }

        /// <summary>
        /// Runs the same search as the non-rotated ExtractNearestLine, but over any Curve type and
        /// with only the instance transform applied, so no link transform is involved. The returned
        /// curve stays in symbol coordinates, and an empty symbol gives null.
        /// </summary>
        internal static Curve ExtractNearestCurve(
            this GeometryInstance geometryInstance,
            XYZ point)
        {
            return geometryInstance.SymbolGeometry
                .Where(sg => sg is Curve)
                .Cast<Curve>()
                .ToDictionary(
                    curve => curve,
                    curve => curve.CreateTransformed(geometryInstance.Transform).Distance(point))
                .OrderBy(d => d.Value)
                .FirstOrDefault()
                .Key;
        }

        /// <summary>
        /// Returns the first non-null geometry of type T in the symbol geometry, or default(T) when
        /// there is none; ExtractLastGeometry takes the last one instead.
        /// </summary>
        internal static T ExtractFirstGeometry<T>(this GeometryInstance geometryInstance)
        {
            return ExtractGeometry<T>(geometryInstance).FirstOrDefault(g => g != null);
        }

        internal static T ExtractLastGeometry<T>(GeometryInstance geometryInstance)
        {
            return ExtractGeometry<T>(geometryInstance).LastOrDefault(g => g != null);
        }

        /// <summary>
        /// Builds the rotation that turns start onto end: the axis is their cross product and the
        /// angle is the arc cosine of their normalized dot product. Example: (1,0,0) to (0,1,0)
        /// gives axis (0,0,1) and angle π/2. Parallel or opposite vectors fall back to the Z axis.
        /// </summary>
        internal static Transform GetRotationTransformByTwoVectors(XYZ start, XYZ end)
        {
            return Transform.CreateRotation(getRotationAxisByTwoVectors(start, end), getRotationAngleByTwoVectors(start, end));
        }

        /// <summary>
        /// Uses the same axis and angle as above, but the rotation pivots about point instead of
        /// the origin.
        /// </summary>
        internal static Transform GetRotationTransformByTwoVectorsAtPoint(XYZ start, XYZ end, XYZ point)
        {
            return Transform.CreateRotationAtPoint(
                getRotationAxisByTwoVectors(start, end), 
                getRotationAngleByTwoVectors(start, end), 
                point);
        }

        /// <summary>
        /// Inclusive on all four sides. Z and the box's own Transform are ignored, so Min and Max
        /// are compared as raw coordinates.
        /// </summary>
        internal static bool PointIsInsideBBoxOfXYPlane(this XYZ point, BoundingBoxXYZ bb)
        {
            return (bb.Min.X <= point.X) && (bb.Min.Y <= point.Y) && (bb.Max.X >= point.X) && (bb.Max.Y >= point.Y);
        }

        internal static XYZ CenterByTwoPoints(this XYZ point1, XYZ point2)
        {
            return (point1 + point2).Multiply(0.5);
        }

        /// <summary>
        /// Zero-length directions give null, and both inputs become infinite lines. When Intersect
        /// reports Overlap, the answer is the foot of point2 on line1, or point1 if that projection
        /// yields nothing. Otherwise a single intersection result is returned, and any other
        /// outcome gives null.
        /// </summary>
        public static XYZ IntersectUnboundedLines(XYZ point1, XYZ direction1, XYZ point2, XYZ direction2)
        {
            if (direction1.IsZeroLength() || direction2.IsZeroLength()) {
                return null;
            }

            var line1 = Line.CreateUnbound(point1, direction1);
            var line2 = Line.CreateUnbound(point2, direction2);

            var setComparisonResult = line1.Intersect(line2, out var intersectionResult);

            if (setComparisonResult == SetComparisonResult.Overlap) {
                var projection = line1.Project(point2);
                return projection?.XYZPoint ?? point1;
            }

            if (intersectionResult != null && intersectionResult.Size == 1) {
                return intersectionResult[0].XYZPoint;
            }

            return null;
        }

        internal static XYZ ProjectOntoXYPlane(this XYZ point)
        {
            return new XYZ(point.X, point.Y, 0);
        }

        internal static XYZ GetCenter(this Line line)
        {
            return CenterByTwoPoints(
                line.GetEndPoint(0),
                line.GetEndPoint(1)
                );
        }

        /// <summary>
        /// Compares all four endpoint pairs with the default tolerance of IsAlmostEqualTo, so lines
        /// that merely cross mid-span do not count.
        /// </summary>
        internal static bool HasSharedVertex(this Line lineA, Line lineB)
        {
            var pointsA = new[] { lineA.GetEndPoint(0), lineA.GetEndPoint(1) };
            var pointsB = new[] { lineB.GetEndPoint(0), lineB.GetEndPoint(1) };
            return pointsA.Any(pA => pointsB.Any(pB => pA.IsAlmostEqualTo(pB)));
        }

        /// <summary>
        /// Returns the centre of the axis-aligned box around the points, not their average:
        /// (0,0,0), (1,0,0) and (4,2,6) give (2,1,3). An empty sequence leaves each min at MaxValue
        /// and each max at MinValue; their sums are exactly zero, so the origin comes back.
        /// </summary>
        internal static XYZ GetCenter(this IEnumerable<XYZ> points)
        {
            double minX = double.MaxValue, minY = double.MaxValue, minZ = double.MaxValue;
            double maxX = double.MinValue, maxY = double.MinValue, maxZ = double.MinValue;

            foreach (var p in points) {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                minZ = Math.Min(minZ, p.Z);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
                maxZ = Math.Max(maxZ, p.Z);
            }

            return new XYZ(minX + maxX, minY + maxY, minZ + maxZ).Divide(2);
        }

        /// <summary>
        /// Works like the overload above, but the box is aligned with direction. The points are
        /// measured along an orthonormal frame built from direction, the midpoint of each extent is
        /// taken, and the frame combination maps the centre back to world coordinates. A zero
        /// direction throws.
        /// </summary>
        internal static XYZ GetCenter(this IEnumerable<XYZ> points, XYZ direction)
        {
            points.ThrowIfNullOrEmpty("points");

            if (direction.IsZeroLength()) {
                throw new ArgumentException("Direction vector cannot be zero.");
            }

            var normalizedDirection = direction.Normalize();
            // The helper axis must not be parallel to direction, or the cross product would
            // vanish. Y is used unless direction is within 1e-6 of ±Y, in which case Z is used.
            var referenceVector = ScalarMath.IsLessThan(Math.Abs(normalizedDirection.DotProduct(XYZ.BasisY)), 1, 1e-6)
                ? XYZ.BasisY
                : XYZ.BasisZ;
            // orthogonalX is perpendicular to both direction and the helper axis, and trueY is
            // perpendicular to both of those. The three dot products below are therefore
            // coordinates in an orthonormal frame, and the final sum rebuilds a world point.
            var orthogonalX = normalizedDirection.CrossProduct(referenceVector).Normalize();
            var trueY = orthogonalX.CrossProduct(normalizedDirection).Normalize();

            double minProjX = double.MaxValue, minProjY = double.MaxValue, minProjZ = double.MaxValue;
            double maxProjX = double.MinValue, maxProjY = double.MinValue, maxProjZ = double.MinValue;

            foreach (var point in points) {
                var projX = point.DotProduct(normalizedDirection);
                var projY = point.DotProduct(trueY);
                var projZ = point.DotProduct(orthogonalX);

                minProjX = Math.Min(minProjX, projX);
                minProjY = Math.Min(minProjY, projY);
                minProjZ = Math.Min(minProjZ, projZ);

                maxProjX = Math.Max(maxProjX, projX);
                maxProjY = Math.Max(maxProjY, projY);
                maxProjZ = Math.Max(maxProjZ, projZ);
            }

            // Example with direction along X: the frame is X, Y, Z, and the points (0,0,0) and
            // (4,2,0) give extents 0..4, 0..2 and 0..0, so the centre is (2,1,0).
            var centerProjX = (minProjX + maxProjX) / 2;
            var centerProjY = (minProjY + maxProjY) / 2;
            var centerProjZ = (minProjZ + maxProjZ) / 2;

            return (normalizedDirection.Multiply(centerProjX)
                    + trueY.Multiply(centerProjY)
                    + orthogonalX.Multiply(centerProjZ));
        }

        /// <summary>
        /// A linear scan keeps a point only when its distance is strictly smaller, so ties keep the
        /// earlier point. First throws on an empty sequence, and the sequence is enumerated twice.
        /// </summary>
        internal static XYZ GetNearestPoint(
            this XYZ point,
            IEnumerable<XYZ> pointsToCheck)
        {
            var closestPoint = pointsToCheck.First();
            var minDistance = double.MaxValue;

            foreach (var pointToCheck in pointsToCheck) {
                var distance = pointToCheck.DistanceTo(point);

                if (distance < minDistance) {
                    minDistance = distance;
                    closestPoint = pointToCheck;
                }
            }

            return closestPoint;
        }

        /// <summary>
        /// Extrudes a circular profile of cylinderRadius around center by height along the
        /// transformed direction. direction must be exactly +X, +Y or +Z (see
        /// CreateCircleExtrusionProfile). The default SolidOptions carry InvalidElementId for both
        /// material and graphics style.
        /// </summary>
        internal static Solid CreateCylinder(
            XYZ center,
            XYZ direction,
            double height,
            double cylinderRadius,
            Transform transform,
            SolidOptions solidOptions = null)
        {
            CurveLoop circleProfile = CreateCircleExtrusionProfile(center, direction, cylinderRadius, transform);

            solidOptions ??= new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { circleProfile }, transform.OfVector(direction), height, solidOptions);
        }

        /// <summary>
        /// Lofts between two circles: one of radius1 at center, and one of radius2 at center moved
        /// height along the untransformed direction. Example: center at the origin, direction Z,
        /// height 3 and radii 1 and 0.5 give a frustum from z = 0 to z = 3 before the transform.
        /// </summary>
        internal static Solid CreateCircleLoft(
            XYZ center,
            XYZ direction,
            double height,
            double radius1,
            double radius2,
            Transform transform,
            SolidOptions solidOptions = null)
        {
            CurveLoop circleProfile_1 = CreateCircleExtrusionProfile(center, direction, radius1, transform);
            CurveLoop circleProfile_2 = CreateCircleExtrusionProfile(center + direction.Multiply(height), direction, radius2, transform);

            solidOptions ??= new SolidOptions(ElementId.InvalidElementId, ElementId.InvalidElementId);

            return GeometryCreationUtilities.CreateLoftGeometry(
                new[] { circleProfile_1, circleProfile_2 }, 
                solidOptions
             );
        }

        /// <summary>
        /// Builds two concentric circles, of radius internalRadius and internalRadius +
        /// ringThickness, and extrudes them together by extrusionThickness, so the area between
        /// them becomes a tube wall. Example: 1 and 0.25 give a wall between radius 1 and radius
        /// 1.25.
        /// </summary>
        internal static Solid CreateRing(
            XYZ center,
            XYZ extrusionDirection,
            double internalRadius,
            double ringThickness,
            double extrusionThickness,
            Transform transform,
            SolidOptions solidOptions = null)
        {
            CurveLoop externalProfile = CreateCircleExtrusionProfile(
                center,
                extrusionDirection,
                internalRadius,
                transform);
            CurveLoop internalProfile = CreateCircleExtrusionProfile(
                center,
                extrusionDirection,
                internalRadius + ringThickness,
                transform);

            solidOptions ??= new SolidOptions(
                ElementId.InvalidElementId,
                ElementId.InvalidElementId);

            return GeometryCreationUtilities.CreateExtrusionGeometry(
                new[] { externalProfile, internalProfile },
                transform.OfVector(extrusionDirection),
                extrusionThickness,
                solidOptions);
        }

        /// <summary>
        /// Only the exact positive basis axes are accepted, matched component by component with ==.
        /// Anything else, including negative axes or tiny rounding, leaves FirstOrDefault null,
        /// Remove fails and an ArgumentException is thrown.
        /// </summary>
        internal static CurveLoop CreateCircleExtrusionProfile(
            XYZ center,
            XYZ extractDirection,
            double radius,
            Transform transform)
        {
            var directions = new List<XYZ>() { XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ };
            var currentDirection = directions.FirstOrDefault(p => p.X == extractDirection.X && p.Y == extractDirection.Y && p.Z == extractDirection.Z);

            if (!directions.Remove(currentDirection)) {
                throw new ArgumentException("Direction should be basis of XYZ and normalized");
            }

            // The two remaining axes, in X, Y, Z order, span the circle plane. Example for +Z,
            // radius 2 and center at the origin: the first arc runs from (-2,0,0) to (2,0,0)
            // through (0,2,0), and the second returns through (0,-2,0).
            var circleRadius1 = directions.FirstOrDefault().Multiply(radius);
            directions.RemoveAt(0);
            var circleRadius2 = directions.FirstOrDefault().Multiply(radius);
            directions.RemoveAt(0);

            XYZ point1 = center + circleRadius1;
            XYZ point2 = center - circleRadius1;

            var curves = new List<Curve> {
                Arc.Create(point2, point1, center + circleRadius2),
                Arc.Create(point1, point2, center - circleRadius2)
            };

            // The loop is drawn in local coordinates and then moved by transform, so callers
            // extrude along the transformed axis to match.
            var curveLoop = CurveLoop.Create(curves);
            curveLoop.Transform(transform);

            return curveLoop;
        }

        /// <summary>
        /// Builds a rectangle of width along widthDir and height along heightDir, centred on
        /// center. Both directions are normalized, so only their direction matters. Example: center
        /// at the origin, widthDir X, heightDir Y, width 4 and height 2 give the corners (2,1),
        /// (-2,1), (-2,-1), (2,-1) in that order.
        /// </summary>
        internal static CurveLoop CreateRectangleExtrusionProfile(
            XYZ center,
            XYZ widthDir,
            XYZ heightDir, 
            double width,
            double height,
            Transform transform)
        {
            XYZ firstDirection = heightDir.Normalize();
            XYZ secondDirection = widthDir.Normalize();

            double halfLen = (height * 0.5);
            double halfWid = (width * 0.5);

            XYZ a = center + firstDirection * halfLen + secondDirection * halfWid;
            XYZ b = center + firstDirection * halfLen - secondDirection * halfWid;
            XYZ c = center - firstDirection * halfLen - secondDirection * halfWid;
            XYZ d = center - firstDirection * halfLen + secondDirection * halfWid;

            var curves = new List<Curve>
            {
                Line.CreateBound(a, b),
                Line.CreateBound(b, c),
                Line.CreateBound(c, d),
                Line.CreateBound(d, a)
            };
            
            var curveLoop = CurveLoop.Create(curves);
            // A null or identity transform leaves the loop in place, whereas the circle profile
            // always applies its transform.
            if (transform != null && !transform.IsIdentity) {
                curveLoop.Transform(transform);
            }

            return curveLoop;
        }

        /// <summary>
        /// profileLength is passed as the rectangle height. The extrusion runs along widthDir ×
        /// heightDir pushed through transform, so transform is dereferenced here even though the
        /// profile step accepts null. Example: widthDir X and heightDir Y extrude along +Z.
        /// </summary>
        internal static GeometryObject CreateRectangularExtrude(
            XYZ center,
            XYZ profileWidthDir,
            XYZ profileHeightDir,
            double profileWidth,
            double profileLength,
            double extrusionLength,
            Transform transform)
        {
            var profile = CreateRectangleExtrusionProfile(center, profileWidthDir, profileHeightDir, profileWidth, profileLength, transform);
            var vec = profileWidthDir.CrossProduct(profileHeightDir);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] { profile }, transform.OfVector(vec), extrusionLength);
        }

        /// <summary>
        /// Builds only the head: the profile is drawn in local XY around center, moved by
        /// transform, and extruded by boltSize along the transformed +Z.
        /// </summary>
        internal static GeometryObject CreateBolt(Transform transform, XYZ center, double boltSize)
        {
            // The six points are ±boltSize on X and (±boltSize/2, ±boltSize), so the shape spans
            // 2·boltSize along both X and Y.
            var p1 = center - XYZ.BasisX.Multiply(boltSize);
            var p2 = center - XYZ.BasisX.Multiply(boltSize / 2) + (XYZ.BasisY.Multiply(boltSize));
            var p3 = center + XYZ.BasisX.Multiply(boltSize / 2) + (XYZ.BasisY.Multiply(boltSize));
            var p4 = center + XYZ.BasisX.Multiply(boltSize);
            var p5 = center + XYZ.BasisX.Multiply(boltSize / 2) - (XYZ.BasisY.Multiply(boltSize));
            var p6 = center - XYZ.BasisX.Multiply(boltSize / 2) - (XYZ.BasisY.Multiply(boltSize));

            // Hexagon profile (top face)
            var hexCurveLoop = CurveLoop.Create(
                new[]
                    {
                        Line.CreateBound(p1, p2),
                        Line.CreateBound(p2, p3),
                        Line.CreateBound(p3, p4),
                        Line.CreateBound(p4, p5),
                        Line.CreateBound(p5, p6),
                        Line.CreateBound(p6, p1)
                    });
            hexCurveLoop.Transform(transform);

            // Extrude the hexagon profile along its normal vector by the extrusion distance
            return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { hexCurveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    boltSize);
        }

        /// <summary>
        /// Builds the same head as CreateBolt plus a shank: a circle of radius two thirds of
        /// boltSize around center, extruded by boltLength along the same transformed +Z. Both
        /// solids start in the same plane, so the shank passes through the head. They are returned
        /// as two separate solids, head first, without being united.
        /// </summary>
        internal static List<GeometryObject> CreateFullBolt(Transform transform, XYZ center, double boltSize, double boltLength)
        {
            var p1 = center - XYZ.BasisX.Multiply(boltSize);
            var p2 = center - XYZ.BasisX.Multiply(boltSize / 2) + (XYZ.BasisY.Multiply(boltSize));
            var p3 = center + XYZ.BasisX.Multiply(boltSize / 2) + (XYZ.BasisY.Multiply(boltSize));
            var p4 = center + XYZ.BasisX.Multiply(boltSize);
            var p5 = center + XYZ.BasisX.Multiply(boltSize / 2) - (XYZ.BasisY.Multiply(boltSize));
            var p6 = center - XYZ.BasisX.Multiply(boltSize / 2) - (XYZ.BasisY.Multiply(boltSize));

            var hexLines = new List<Curve>();
            hexLines.Add(Line.CreateBound(p1, p2));
            hexLines.Add(Line.CreateBound(p2, p3));
            hexLines.Add(Line.CreateBound(p3, p4));
            hexLines.Add(Line.CreateBound(p4, p5));
            hexLines.Add(Line.CreateBound(p5, p6));
            hexLines.Add(Line.CreateBound(p6, p1));

            // Два полукруга для профиля
            var arc1 = Arc.Create(center, boltSize * (2f / 3), 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            // Together with arc1 this covers 0 to 2π in the local XY plane, which closes the
            // circle that CurveLoop.Create needs.
            var arc2 = Arc.Create(center, boltSize * (2f / 3), Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);

            var circleCurveLoop = CurveLoop.Create(
                new[]
                    {
                        arc1 as Curve,
                        arc2 as Curve
                    }
                );

            var hexCurveLoop = CurveLoop.Create(hexLines);

            // Both loops are moved by the same transform that later sets the extrusion direction,
            // so the head and the shank stay coaxial about center.
            hexCurveLoop.Transform(transform);
            circleCurveLoop.Transform(transform);

            var hexSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { hexCurveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    boltSize);

            var cylindricalSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { circleCurveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    boltLength);

            var res = new List<GeometryObject>
            {
                hexSolid,
                cylindricalSolid
            };

            return res;
        }

        /// <summary>
        /// Builds a square of sideLength centred on center in the plane z = center.Z, before the
        /// transform, and extrudes it by height. Example: center at the origin and side 2 give
        /// corners at (±1, ±1, 0).
        /// </summary>
        internal static GeometryObject CreateSquareWasher(Transform transform, XYZ center, double sideLength, double height)
        {
            var p = new XYZ[4];
            p[0] = new XYZ(center.X - sideLength / 2, center.Y - sideLength / 2, center.Z);
            p[1] = new XYZ(center.X + sideLength / 2, center.Y - sideLength / 2, center.Z);
            p[2] = new XYZ(center.X + sideLength / 2, center.Y + sideLength / 2, center.Z);
            p[3] = new XYZ(center.X - sideLength / 2, center.Y + sideLength / 2, center.Z);

            var curveLoop = new CurveLoop();

            // Квадрат профиль
            for (int i = 0; i < 4; i++) {
                // The modulo closes the loop: at i = 3 the line joins p[3] back to p[0].
                var line = Line.CreateBound(p[i], p[(i + 1) % 4]);
                curveLoop.Append(line);
            }

            curveLoop.Transform(transform);

            // The profile and the extrusion direction both go through the transform, so the
            // extrusion stays normal to the profile. The same holds for the hex and rectangular
            // nuts.
            return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { curveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    height);
        }

        /// <summary>
        /// The flat washer is a solid cylinder about local Z, with no hole.
        /// </summary>
        internal static GeometryObject CreateFlatWasher(Transform transform, XYZ center, double outerRadius, double height)
        {
            return CreateCylinder(center, XYZ.BasisZ, height, outerRadius, transform);
        }

        /// <summary>
        /// Extrudes the loop from CreateHexProfile, which is already transformed, by height along
        /// the transformed +Z.
        /// </summary>
        internal static GeometryObject CreateHexNut(Transform transform, XYZ center, double outerRadius, double height)
        {
            var curveLoop = CreateHexProfile(transform, center, outerRadius);

            return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { curveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    height);
        }

        /// <summary>
        /// Builds a regular hexagon with circumradius outerRadius, with the first vertex on local
        /// +X and one every 60° after it. Example: outerRadius 1 at the origin gives (1,0,0),
        /// (0.5,0.866,0), (-0.5,0.866,0), (-1,0,0) and their mirror images below X.
        /// </summary>
        internal static CurveLoop CreateHexProfile(Transform transform, XYZ center, double outerRadius)
        {
            var p = new XYZ[6];

            // Calculation of hexagon vertices
            for (int i = 0; i < 6; i++) {
                double angle = Math.PI / 3.0 * i;
                p[i] = new XYZ(
                    (outerRadius * Math.Cos(angle)) + center.X,
                    (outerRadius * Math.Sin(angle)) + center.Y,
                    center.Z);
            }

            // Create CurveLoop of hexagon lines
            var curveLoop = new CurveLoop();
            for (int i = 0; i < 6; i++) {
                var line = Line.CreateBound(p[i], p[(i + 1) % 6]);
                curveLoop.Append(line);
            }

            curveLoop.Transform(transform);

            return curveLoop;
        }

        /// <summary>
        /// length runs along local X and width along local Y. The corners go +X+Y, +X−Y, −X−Y,
        /// −X+Y, then the loop is transformed and extruded by height along the transformed +Z.
        /// </summary>
        internal static GeometryObject CreateRectangularNut(Transform transform, XYZ center, double length, double width, double height)
        {
            var p1 = new XYZ(center.X + length / 2, center.Y + width / 2, center.Z);
            var p2 = new XYZ(center.X + length / 2, center.Y - width / 2, center.Z);
            var p3 = new XYZ(center.X - length / 2, center.Y - width / 2, center.Z);
            var p4 = new XYZ(center.X - length / 2, center.Y + width / 2, center.Z);

            var curveLoop = new CurveLoop();
            curveLoop.Append(Line.CreateBound(p1, p2));
            curveLoop.Append(Line.CreateBound(p2, p3));
            curveLoop.Append(Line.CreateBound(p3, p4));
            curveLoop.Append(Line.CreateBound(p4, p1));

            curveLoop.Transform(transform);

            return GeometryCreationUtilities.CreateExtrusionGeometry(
                    new[] { curveLoop },
                    transform.OfVector(XYZ.BasisZ),
                    height);
        }
        
        /// <summary>
        /// Slides point along direction until it meets plane. Both point and point + direction are
        /// projected onto the plane and rebuilt in world coordinates from U, V and the plane axes.
        /// Example: plane z = 0, point (0,0,5) and direction (1,0,-1) project to (0,0,0) and
        /// (1,0,0), and the line from point meets that in-plane line at (5,0,0).
        /// </summary>
        internal static XYZ ProjectOntoByDirection(this XYZ point, Plane plane, XYZ direction)
        {
            plane.Project(point, out var pointOnPlane, out var _);
            plane.Project(point + direction, out var pointOnPlanePlusDirection, out var _);

            var planePointWorldCoords = plane.Origin + pointOnPlane.U * plane.XVec + pointOnPlane.V * plane.YVec;
            var planeVectorWorldCoords =
                plane.Origin + pointOnPlanePlusDirection.U * plane.XVec + pointOnPlanePlusDirection.V * plane.YVec;

            // Equal projections mean direction lies along the plane normal, so the plain
            // projection is already the answer.
            if (planePointWorldCoords.IsAlmostEqualTo(planeVectorWorldCoords)) {
                return planePointWorldCoords;
            }

            var unboundedLine = Line.CreateUnbound(
                planePointWorldCoords,
                planeVectorWorldCoords - planePointWorldCoords);

            var temppLine = Line.CreateUnbound(point, direction);

            var setComparisonResult = temppLine.Intersect(unboundedLine, out var intersectionResult);

            // A direction parallel to the plane gives an in-plane line parallel to the line
            // through point; that case is Disjoint and returns null.
            if (setComparisonResult != SetComparisonResult.Disjoint) {
                return intersectionResult[0].XYZPoint;
            }

            return null;
        }
        
        /// <summary>
        /// Candidates are structural framing elements hit by a vertical cylinder from point,
        /// including those in linked models. When checkLinkedModel is set and linkedModelId
        /// resolves to a valid element, only candidates whose document title equals that link's
        /// document title are kept. Each candidate is scored by the distance from point to its
        /// nearest point, and the smallest score wins; null is returned when no candidate
        /// qualifies.
        /// </summary>
        internal static Element GetСlosestIntersectedFamilyInstanceByCylinder(
            Document doc,
            XYZ point,
            double radius,
            double height,
            bool checkLinkedModel,
            string linkedModelId)
        {
            var intersectedFamilyInstances = GetIntersectedElementsByCylinder(doc, point, radius, height, true);
            if (checkLinkedModel && HangerUtils.IsNotEmptyUniqueId(linkedModelId)) {
                var intersectedLinkedModelById = doc.GetElement(linkedModelId);

                if (ElementIdentification.IdIsValid(intersectedLinkedModelById)) {
                    var linkedDocTitle = (intersectedLinkedModelById as RevitLinkInstance)?.GetLinkDocument()?.Title;
                    intersectedFamilyInstances = intersectedFamilyInstances
                        .Where(e => e.Document.Title == linkedDocTitle)
                        .ToList();
                }
            }

            Element closestFamilyInstance = null;
            var minDistance = double.MaxValue;

            foreach (var element in intersectedFamilyInstances) {
                Location location = element.Location;

                XYZ closestPoint = XYZ.Zero;
                if (location is LocationCurve locationCurve) {
                    // Curve-based elements must be non-vertical by bounding box and pass
                    // TopClampUtils.IsBeamCategory; all others are skipped.
                    if (IsVertical(element) || !TopClampUtils.IsBeamCategory(element)) {
                        continue;
                    }

                    var projectedCurve = locationCurve.Curve;

                    // Linked elements are mapped into host coordinates by their link instance
                    // transform. The rebuilt curve is a straight Line between the moved endpoints,
                    // so an arc becomes its chord.
                    if (doc.Title != element.Document.Title) {
                        var transform = GetRevitLinkInstanceForElement(doc, element).GetTransform();
                        var startPoint = transform.OfPoint(projectedCurve.GetEndPoint(0));
                        var endPoint = transform.OfPoint(projectedCurve.GetEndPoint(1));
                        projectedCurve = Line.CreateBound(startPoint, endPoint);
                    }
                    
                    // Curve.Project works on the bound curve, so the point found lies on the beam
                    // and not beyond its ends.
                    closestPoint = projectedCurve.Project(point).XYZPoint;
                } else {
                    // Elements without a location curve are scored on their bounding box diagonal
                    // in host coordinates.
                    closestPoint = GetClosestPointOnBBoxDiagonal(doc, element, point);
                }

                // XYZ.Zero means no point was found because the element has no bounding box, so
                // the candidate is skipped. A real nearest point at the origin is skipped as well.
                if (closestPoint.IsAlmostEqualTo(XYZ.Zero)) {
                    continue;
                }

                var distance = closestPoint.DistanceTo(point);
                if (distance < minDistance) {
                    minDistance = distance;
                    closestFamilyInstance = element;
                }
            }

            return closestFamilyInstance;
        }

        internal static List<Element> GetIntersectedElementsByCylinder(
            this Document doc,
            XYZ point,
            double radius,
            double height, 
            bool allowLinkedModels = false)
        {
            var res = new List<Element>();
            // The cylinder rises from point along +Z, with its height capped at
            // Geometry.REVIT_MAX_DISTANCE. Only structural framing is returned: host results
            // first, then the results of each loaded link in collector order. Linked elements keep
            // their own documents and coordinates.
            var solidCyl = CreateCylinder(
                point,
                XYZ.BasisZ,
                Math.Min(height, DirectShapeControl.Static.Constants.Geometry.REVIT_MAX_DISTANCE),
                radius,
                Transform.Identity);

            var currentDocResult = GetIntersectedFamilyInstanceBySolid(doc, solidCyl);
            res.AddRange(currentDocResult);

            if (allowLinkedModels) {
                var otherDocsResult = GetIntersectedElementsBySolidInLinkedDocuments(solidCyl, doc);
                res.AddRange(otherDocsResult);
            }

            return res;
        }

        /// <summary>
        /// Returns the first link instance whose loaded document equals the element's document, or
        /// null when none matches. Links whose GetLinkDocument is null are passed over.
        /// </summary>
        internal static RevitLinkInstance GetRevitLinkInstanceForElement(
            Document hostDoc,
            Element linkedElement)
        {
            Document linkedDoc = linkedElement.Document;

            return new FilteredElementCollector(hostDoc)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>()
                .FirstOrDefault(link => link.GetLinkDocument() != null && link.GetLinkDocument().Equals(linkedDoc));
        }

        /// <summary>
        /// Uses the model bounding box (null view); an element with no box gives null.
        /// </summary>
        internal static Line GetBBoxDiagonal(this Document hostDocument, Element element)
        {
            BoundingBoxXYZ bb = element.get_BoundingBox(null);
            if (bb == null)
                return null;

            // Get the bounding box corners in the host project coordinates
            XYZ min = bb.Min;
            XYZ max = bb.Max;

            // Check if the element is from a linked document
            if (hostDocument.Title != element.Document.Title) {
                var revitLinkInstance = GetRevitLinkInstanceForElement(hostDocument, element);
                if (revitLinkInstance != null) {
                    // Transform the bounding box to the host project coordinate system
                    Transform transform = revitLinkInstance.GetTransform();
                    // Min and max are moved separately. For a rotated link they remain opposite
                    // corners of the moved box, so the line is still a diagonal, though no longer
                    // aligned with the axes.
                    min = transform.OfPoint(min);
                    max = transform.OfPoint(max);
                }
            }

            return Line.CreateBound(min, max);
        }
        
        /// <summary>
        /// Finds the closest point on the bounded segment by clamping the projection length along
        /// the unit direction to 0..length. Example: segment (0,0,0)–(10,0,0) with point (4,5,0)
        /// gives (4,0,0), while point (12,3,0) gives the end point (10,0,0).
        /// </summary>
        private static XYZ GetClosestPointOnLine(Line line, XYZ point)
        {
            // Get the endpoints of the line
            var lineStart = line.GetEndPoint(0);
            var lineEnd = line.GetEndPoint(1);

            // Calculate the direction vector of the line
            var dir = (lineEnd - lineStart).Normalize();

            // Calculate the projection of the point onto the line direction
            var projection = (point - lineStart).DotProduct(dir);

            // Calculate the closest point on the line
            double lineLength = lineStart.DistanceTo(lineEnd);

            if (projection < 0) return lineStart;
            else if (projection > lineLength) return lineEnd;
            else return lineStart + projection * dir;
        }

        private static XYZ GetClosestPointOnBBoxDiagonal(Document hostDocument, Element element, XYZ point)
        {
            // A missing bounding box yields XYZ.Zero, which is the value the caller tests for.
            var diagLine = GetBBoxDiagonal(hostDocument, element);
            if (diagLine is null)
                return XYZ.Zero;
            return GetClosestPointOnLine(diagLine, point);
        }

        /// <summary>
        /// The category filter runs first, then the quick bounding box filter, then the slow exact
        /// solid filter, so the costly test only runs on framing elements near the solid. The
        /// solid's box is turned into world extents with ToGlobal before it becomes an Outline.
        /// </summary>
        private static List<Element> GetIntersectedFamilyInstanceBySolid(Document doc, Solid solid)
        {
            var res = new List<Element>();

            var bb = solid.GetBoundingBox().ToGlobal();
            var bbFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
            var outlineSolidFilter = new ElementIntersectsSolidFilter(solid);
            var catFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);

            res = new FilteredElementCollector(doc)
                .WherePasses(catFilter)
                .WherePasses(bbFilter)
                .WherePasses(outlineSolidFilter)
                .ToList();

            return res;
        }

        /// <summary>
        /// For each loaded link, the host-space solid is moved into the link's own coordinates with
        /// the inverse of the total transform and filtered the same way as in the host. Links
        /// without a loaded document are skipped.
        /// </summary>
        private static List<Element> GetIntersectedElementsBySolidInLinkedDocuments(Solid solid, Document hosDoc)
        {
            var intersectedElementsResult = new List<Element>();

            var linkedDocuments = new FilteredElementCollector(hosDoc)
                .OfClass(typeof(RevitLinkInstance))
                .Cast<RevitLinkInstance>();

            foreach (var revitLink in linkedDocuments) {
                var doc = revitLink.GetLinkDocument();

                if (doc == null)
                    continue;

                var localSolid = SolidUtils.CreateTransformed(solid, revitLink.GetTotalTransform().Inverse);
                var intersectionSolidFilter = new ElementIntersectsSolidFilter(localSolid);
                var bb = localSolid.GetBoundingBox().ToGlobal();
                var bbFilter = new BoundingBoxIntersectsFilter(new Outline(bb.Min, bb.Max));
                var catFilter = new ElementCategoryFilter(BuiltInCategory.OST_StructuralFraming);

                var filteredElements = new FilteredElementCollector(doc)
                    .WherePasses(catFilter)
                    .WherePasses(bbFilter)
                    .WherePasses(intersectionSolidFilter)
                    .ToList();

                intersectedElementsResult.AddRange(filteredElements);
            }

            return intersectedElementsResult;
        }

        /// <summary>
        /// Parallel or opposite vectors have a zero cross product, which cannot serve as an axis,
        /// so Z is used instead.
        /// </summary>
        private static XYZ getRotationAxisByTwoVectors(XYZ start, XYZ end)
        {
            var rotationAxis = start.CrossProduct(end);
            if (rotationAxis.IsAlmostEqualTo(XYZ.Zero)) {
                rotationAxis = XYZ.BasisZ;
            }
            return rotationAxis;
        }

        /// <summary>
        /// Returns the angle between the vectors, in the range 0..π, regardless of their lengths.
        /// </summary>
        private static double getRotationAngleByTwoVectors(XYZ start, XYZ end)
        {
            return Math.Acos(start.DotProduct(end) / (start.GetLength() * end.GetLength()));
        }

        internal static IEnumerable<T> ExtractGeometry<T>(this GeometryInstance geometryInstance)
        {
            return geometryInstance.SymbolGeometry
                .Where(g => g is T)
                .Cast<T>();
        }

        private static T extractFirst<T>(GeometryElement geometryElement)
        {
            // Only top-level objects are searched, and null geometry gives default.
            return geometryElement == null ? default : geometryElement.OfType<T>().FirstOrDefault();
        }

        /// <summary>
        /// Returns the endpoint with the larger Y: start when start.Y exceeds end.Y, otherwise end,
        /// so equal Y values return end.
        /// </summary>
        public static XYZ GetNonMinYPoint(this Line line)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);

            if (start.Y != Math.Min(start.Y, end.Y))
                return start;

            return end;
        }

        /// <summary>
        /// Returns the endpoint with the smaller Y; equal Y values return start.
        /// </summary>
        public static XYZ GetNonMaxYPoint(this Line line)
        {
            XYZ start = line.GetEndPoint(0);
            XYZ end = line.GetEndPoint(1);

            if (start.Y > end.Y)
                return end;

            return start;
        }

        public static double[] ToArray(this XYZ value)
        {
            return new[] {value.X, value.Y, value.Z};
        }

        public static XYZ ToXYZ(this double[] array)
        {
            // Reads the first three entries, so the array must hold at least three.
            return new XYZ(array[0], array[1], array[2]);
        }

        /// <summary>
        /// Unions the solids, in order, into the first one. Later entries that are null, or whose
        /// volume is within 1e-6 of zero, are skipped, while the first entry is used as it is. Null
        /// or empty input gives null, and a single solid comes back unchanged.
        /// </summary>
        public static Solid MergeSolids(params Solid[] solids)
        {
            if (solids == null || solids.Length == 0)
            {
                return null;
            }
            
            var result = solids[0];
            for (var index = 1; index < solids.Length; index++)
            {
                var currentSolid = solids[index];
                if (currentSolid != null && !ScalarMath.IsAlmostEqualTo(currentSolid.Volume, 0, 1e-6)) {
                    result = BooleanOperationsUtils.ExecuteBooleanOperation(result, currentSolid,
                        BooleanOperationsType.Union);
                }
            }

            return result;
        }

        public static Solid MirrorSolid(
            this Solid solid,
            Plane mirrorPlane = null)
        {
            solid.ThrowIfNull(nameof(solid));

            // The default plane passes through the origin with Y and Z as its axes, so the
            // reflection maps (x, y, z) to (−x, y, z). Example: a solid at x = 3 ends up at x =
            // −3.
            mirrorPlane ??= Plane.CreateByOriginAndBasis(new XYZ(0, 0, 0), new XYZ(0, 1, 0), new XYZ(0, 0, 1));

            var firstReflecionTransform = Transform.CreateReflection(mirrorPlane);
            return SolidUtils.CreateTransformed(solid, firstReflecionTransform);
        }

        /// <summary>
        /// Uses only the first and last rods, swapped when IsInSouthEastDirection holds for
        /// transform. The shift is half the diameter difference plus half the strut difference,
        /// along world X, and it is subtracted from point. Example: diameters 0.5 and 0.3 with
        /// equal struts give delta (0.1,0,0), so point moves by −0.1 in X. A single rod gives no
        /// shift.
        /// </summary>
        public static XYZ ShiftByRodsSettings(this IEnumerable<TrapezeRodModel> rods, XYZ point, Transform transform)
        {
            rods.ThrowIfNullOrEmpty(nameof(rods));
            point.ThrowIfNull(nameof(point));
            transform.ThrowIfNull(nameof(transform));

            var rod1 = rods.First();
            var rod2 = rods.Last();

            if (IsInSouthEastDirection(transform)) {
                (rod1, rod2) = (rod2, rod1);
            }

            var mepDiamDelta = new XYZ((rod1.Diameter - rod2.Diameter) / 2, 0, 0);
            var strDiamDelta = new XYZ((rod1.Strut - rod2.Strut) / 2, 0, 0);
            var delta = mepDiamDelta + strDiamDelta;

            return point - delta;
        }

        /// <summary>
        /// Applies the same rule as ShiftByRodsSettings to the first and last wires.
        /// </summary>
        public static XYZ ShiftByWiresSettings(this IEnumerable<TrapezeWireModel> wires, XYZ point, Transform transform)
        {
            wires.ThrowIfNullOrEmpty(nameof(wires));
            point.ThrowIfNull(nameof(point));
            transform.ThrowIfNull(nameof(transform));

            var wire1 = wires.First();
            var wire2 = wires.Last();

            if (IsInSouthEastDirection(transform)) {
                (wire1, wire2) = (wire2, wire1);
            }

            var mepDiamDelta = new XYZ((wire1.Diameter - wire2.Diameter) / 2, 0, 0);
            var strDiamDelta = new XYZ((wire1.Strut - wire2.Strut) / 2, 0, 0);
            var delta = mepDiamDelta + strDiamDelta;

            return point - delta;
        }

        /// <summary>
        /// Looks only at BasisX. When its Y part is at least as large as its X part (within 1e-6),
        /// the result is whether Y is positive; otherwise it is whether X is negative. Examples:
        /// (0,1,0) and (−1,0,0) give true, (1,0,0) and (0,−1,0) give false, and (0.707,0.707,0)
        /// takes the Y branch and gives true.
        /// </summary>
        public static bool IsInSouthEastDirection(this Transform transform)
        {
            transform.ThrowIfNull(nameof(transform));

            var basisX = transform.BasisX;

            var absX = Math.Abs(basisX.X);
            var absY = Math.Abs(basisX.Y);

            if (ScalarMath.IsGreaterThanEqualTo(absY, absX, 1e-6)) {
                return ScalarMath.IsGreaterThan(basisX.Y, 0);
            }

            return ScalarMath.IsLessThan(basisX.X, 0);
        }

        /// <summary>
        /// Gets the location line from ElementLocation, or null when there is none. Elements from
        /// another document, judged by title, are moved into host coordinates with the link's total
        /// transform.
        /// </summary>
        public static Line GetTransformedLocationLine(this Document document, Element fi)
        {
            var locationLine = ElementLocation.GetLocationCurveLine(fi);

            if (locationLine == null) {
                return null;
            }
            if (document.Title != fi.Document.Title) {
                var revitLinkTransform = GetRevitLinkInstanceForElement(document, fi)
                    .GetTotalTransform();

                locationLine = locationLine.CreateTransformed(revitLinkTransform) as Line;
            }

            return locationLine;
        }

        /// <summary>
        /// Tests whether the three points are collinear using a cross product; point3 may lie
        /// outside the point1–point2 segment. The cross product is not normalized, so the tolerance
        /// scales with the distances: (0,0,0), (1,0,0) and (5,0.0001,0) give (0,0,0.0001), which
        /// counts as on the line.
        /// </summary>
        public static bool IsPointOnLine(XYZ point1, XYZ point2, XYZ point3, double tolerance = 0.001)
        {
            XYZ vector1 = point2 - point1;
            XYZ vector2 = point3 - point1;
            XYZ crossProduct = vector1.CrossProduct(vector2);
            return crossProduct.IsAlmostEqualTo(XYZ.Zero, tolerance);
        }

        public static double[] GetEulerAnglesFromTransform(Transform revitTransformation)
        {
            var reviTransform = revitTransformation;

            // The basis vectors become rows, so index 2 is BasisX.Z, indexes 0 and 1 are BasisX.X
            // and BasisX.Y, indexes 4, 5 and 6 come from BasisY, and index 10 is BasisZ.Z.
            var transform4X4 = new double[]
            {
                reviTransform.BasisX[0], reviTransform.BasisX[1], reviTransform.BasisX[2], 0,
                reviTransform.BasisY[0], reviTransform.BasisY[1], reviTransform.BasisY[2], 0,
                reviTransform.BasisZ[0], reviTransform.BasisZ[1], reviTransform.BasisZ[2], 0,
                reviTransform.Origin[0],reviTransform.Origin[1],reviTransform.Origin[2],reviTransform.Scale
            };

            double psi, theta, phi = 0.0d;
            // When BasisX.Z is near ±1, phi stays 0 and psi comes from the X and Y parts of
            // BasisY. Otherwise psi comes from BasisY.Z and BasisZ.Z. The angles are returned as
            // psi, theta, phi, each passed through NormalizeAngle.
            if (ScalarMath.IsAlmostEqualTo(transform4X4[2], 1.0d, 1e-6)) {
                psi = -Arctg(transform4X4[4], transform4X4[5]);
            } else if (ScalarMath.IsAlmostEqualTo(transform4X4[2], -1.0d, 1e-6)) {
                psi = -Arctg(-transform4X4[4], transform4X4[5]);
            } else {
                psi = -Arctg(-transform4X4[6], transform4X4[10]);
            }

            theta = -Math.Asin(transform4X4[2]);

            if (!ScalarMath.IsAlmostEqualTo(Math.Abs(transform4X4[2]), 1.0d, 1e-6)) {
                // Example: a 90° turn about Z has BasisX (0,1,0) and BasisY (−1,0,0), so theta is
                // 0, psi is 0 and phi is −Arctg(−1, 0) = π/2 before normalization.
                phi = -Arctg(-transform4X4[1], transform4X4[0]);
            }

            return new double[]
            {
                ScalarMath.NormalizeAngle(psi),
                ScalarMath.NormalizeAngle(theta),
                ScalarMath.NormalizeAngle(phi)
            };
        }

        /// <summary>
        /// Projects onto the infinite line through the two endpoints; unlike GetClosestPointOnLine,
        /// the result is not clamped to the segment.
        /// </summary>
        public static XYZ ProjectOntoLine(this XYZ point, Line line)
        {
            point.ThrowIfNull(nameof(point));
            line.ThrowIfNull(nameof(line));
            
            return ProjectOntoLine(
                point, 
                line.GetEndPoint(0), 
                line.GetEndPoint(1));
        }
        
        public static XYZ ProjectOntoLine(
            this XYZ point,
            XYZ start, 
            XYZ end)
        {
            point.ThrowIfNull(nameof(point));
            start.ThrowIfNull(nameof(start));
            end.ThrowIfNull(nameof(end));

            // Example: start (0,0,0), end (2,0,0) and point (5,3,0) give a projection length of 5
            // and the result (5,0,0), which lies beyond end.
            var direction = (end - start).Normalize();

            var projectionLength = (point - start).DotProduct(direction);

            return start + projectionLength * direction;
        }
        
        /// <summary>
        /// Treats an element as vertical when its model bounding box is taller than it is wide and
        /// deep; an element with no box gives false.
        /// </summary>
        public static bool IsVertical(this Element element)
        {
            var boundingBox = element.get_BoundingBox(null);
            if (boundingBox == null) {
                return false;
            }
            var minPoint = boundingBox.Min;
            var maxPoint = boundingBox.Max;
            var width = Math.Abs(maxPoint.X - minPoint.X);
            var depth = Math.Abs(maxPoint.Y - minPoint.Y);
            var height = Math.Abs(maxPoint.Z - minPoint.Z);

            return height > width && height > depth;
        }

        /// <summary>
        /// Checks only the chord from the first endpoint to the last, in either sense, so (0,0,−1)
        /// passes. The X and Y parts must both be below axisTolerance, and |Z| must be above
        /// verticalCosThreshold.
        /// </summary>
        public static bool IsVertical(
            Curve curve,
            double axisTolerance = 1e-6,
            double verticalCosThreshold = 0.99)
        {
            var dir = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();

            return Math.Abs(dir.X) < axisTolerance &&
                   Math.Abs(dir.Y) < axisTolerance &&
                   Math.Abs(dir.Z) > verticalCosThreshold;
        }

        /// <summary>
        /// Behaves like Atan2 but with a 1e-6 dead band around x = 0, where the result is π/2, −π/2
        /// or, when y is also within 1e-6 of zero, 0.
        /// </summary>
        private static double Arctg(double y, double x)
        {
            double epsilon = 1e-6;
            if (Math.Abs(x) < epsilon) {
                if (y > epsilon)
                    return Math.PI / 2;
                if (y < -epsilon)
                    return -Math.PI / 2;
                return 0;
            }

            return Math.Atan2(y, x);
        }

        /// <summary>
        /// Moves all eight corners of the local box through its Transform and takes the per-axis
        /// minima and maxima, so the result is axis-aligned in world coordinates and can be larger
        /// than the rotated box. Example: a box spanning 0..2 in X and 0..1 in Y, turned 90° about
        /// Z, gives X −1..0 and Y 0..2.
        /// </summary>
        public static BoundingBoxXYZ ToGlobal(this BoundingBoxXYZ bbLocal)
        {
            var corners = new List<XYZ> {
                bbLocal.Transform.OfPoint(bbLocal.Min),
                bbLocal.Transform.OfPoint(bbLocal.Max),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Min.X, bbLocal.Min.Y, bbLocal.Max.Z)),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Max.X, bbLocal.Max.Y, bbLocal.Min.Z)),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Min.X, bbLocal.Max.Y, bbLocal.Min.Z)),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Max.X, bbLocal.Min.Y, bbLocal.Min.Z)),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Min.X, bbLocal.Max.Y, bbLocal.Max.Z)),
                bbLocal.Transform.OfPoint(new XYZ(bbLocal.Max.X, bbLocal.Min.Y, bbLocal.Max.Z))
            };

            return new BoundingBoxXYZ {
                Min = new XYZ(
                    corners.Min(p => p.X),
                    corners.Min(p => p.Y),
                    corners.Min(p => p.Z)
                ),
                Max = new XYZ(
                    corners.Max(p => p.X),
                    corners.Max(p => p.Y),
                    corners.Max(p => p.Z)
                )
            };
        }
    }
}
