/*
 * Extension helpers for Revit XYZ points and vectors. They measure distances: straight, along a
 * direction or line, within a plane, or signed. They sort and pick points by those distances,
 * project onto planes, and match directions to basis axes. Along-direction distances project both
 * points onto an unbound line through the calling point. The sort helpers order by such a
 * distance, and the fetch helpers take First or Last of that order, so empty input throws from
 * LINQ. Everything is stateless apart from the shared MinLength tolerance, and the three comparers
 * at the end plug the tolerant tests into LINQ set operations.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.Tests
{
    [Obsolete("Use Helpers.Extensions.XyzExtensions. This class is just here for extracting data.")]
    internal static class XyzExtensions_OLD
    {
        /// <summary>
        /// Absolute tolerance for distance differences, dot products and on-plane checks, in Revit
        /// internal length units.
        /// </summary>
        const double MinLength = 1.0e-9;

        public static bool IsSameDistanceTo(this XYZ xyz, XYZ pointToMeasurFrom, XYZ other)
            => Math.Abs(xyz.DistanceTo(pointToMeasurFrom) - other.DistanceTo(pointToMeasurFrom)) < MinLength;

        /// <summary>
        /// Compares distances measured only along direction, so offsets perpendicular to it are
        /// ignored.
        /// </summary>
        public static bool IsSameDistanceTo(this XYZ xyz, XYZ pointToMeasurFrom, XYZ other, XYZ direction)
            => Math.Abs(DistanceTo(xyz, pointToMeasurFrom, direction) - DistanceTo(other, pointToMeasurFrom, direction)) < MinLength;

        public static double DistanceTo(this XYZ xyz, XYZ other, Line line)
            => line.Project(xyz).XYZPoint.DistanceTo(line.Project(other).XYZPoint);

        /// <summary>
        /// Projects both points onto an unbound line through this point; e.g. (0,0,0) to (3,4,0)
        /// along BasisX gives 3.
        /// </summary>
        public static double DistanceTo(this XYZ xyz, XYZ other, XYZ direction)
            => DistanceTo(xyz, other, Line.CreateUnbound(xyz, direction));

        public static double DistanceTo(this XYZ xyz, XYZ other, Plane projectionPlane)
            => xyz.ProjectPointOnto(projectionPlane).DistanceTo(other.ProjectPointOnto(projectionPlane));

        /// <summary>
        /// Positive on the side the normal points to; equals the true distance only when Normal has
        /// unit length.
        /// </summary>
        public static double DistanceTo_Signed(this XYZ xyz, Plane plane)
            => plane.Normal.DotProduct(xyz - plane.Origin);

        public static double DistanceTo_Signed(this XYZ xyz, XYZ other, XYZ direction)
        {
            // The axis passes through xyz, so xyz projects onto itself and the sign depends only
            // on where other lands.
            var axis = Line.CreateUnbound(xyz, direction);

            var directionByPoints = axis.Project(xyz).XYZPoint.DirectionTo(axis.Project(other).XYZPoint);
            // E.g. xyz (0,0,0), other (-3,1,0), direction (2,0,0): projections are (0,0,0) and
            // (-3,0,0), directionByPoints is (-1,0,0) against (1,0,0), so sign is -1 and the
            // result is -3.
            var sign = direction.Normalize().IsAlmostEqualTo(directionByPoints) ? 1.0 : -1.0;

            return sign * xyz.DistanceTo(other, axis);
        }

        // SORTING EXTENSION
        internal static List<XYZ> SortPointsByDistanceTo(this XYZ xyz, IEnumerable<XYZ> others)
            => others.OrderBy(x => xyz.DistanceTo(x)).ToList();
        /// <summary>
        /// Distances are unsigned, so points on either side of xyz at equal offsets sort together;
        /// use the _Signed variants to get line order.
        /// </summary>
        internal static List<XYZ> SortPointsByDistanceTo(this XYZ xyz, Line line, IEnumerable<XYZ> others)
            => others.OrderBy(x => xyz.DistanceTo(x, line.Direction)).ToList();
        internal static List<XYZ> SortPointsByDistanceTo(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others)
            => others.OrderBy(x => xyz.DistanceTo(x, direction)).ToList();

        /// <summary>
        /// Orders from the most negative to the most positive offset along direction, which is the
        /// points' order along the line.
        /// </summary>
        internal static List<XYZ> SortPointsByDistanceTo_Signed(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others)
            => others.OrderBy(x => xyz.DistanceTo_Signed(x, direction)).ToList();
        internal static List<XYZ> SortPointsByDistanceTo_Signed(this XYZ xyz, Line line, IEnumerable<XYZ> others)
            => xyz.SortPointsByDistanceTo_Signed(line.Direction, others);

        internal static List<XYZ> SortPointsByDistanceTo_Projected(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others)
            => others.OrderBy(x => xyz.DistanceTo(x, direction)).ToList();

        /// <summary>
        /// Uses the first point as reference, so with unsigned distances it comes out first while
        /// points behind it interleave with points ahead.
        /// </summary>
        internal static List<XYZ> SortPointsOnLine(this IEnumerable<XYZ> xyzs, Line line) => xyzs.First().SortPointsByDistanceTo(line, xyzs);
        internal static List<XYZ> SortPointsOnLine_Signed(this IEnumerable<XYZ> xyzs, Line line) => xyzs.First().SortPointsByDistanceTo_Signed(line, xyzs);

        // FETCHING EXTENSION
        internal static XYZ GetFurthestPointFrom(this XYZ xyz, IEnumerable<XYZ> others) => xyz.SortPointsByDistanceTo(others).Last();
        /// <summary>
        /// Furthest means largest offset measured along direction, not straight-line distance.
        /// </summary>
        internal static XYZ GetFurthestPointFrom(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others) => xyz.SortPointsByDistanceTo(direction, others).Last();
        internal static XYZ GetFurthestPointFrom(this XYZ xyz, Line line, IEnumerable<XYZ> others) => xyz.GetFurthestPointFrom(line.Direction, others);

        /// <summary>
        /// Returns the point furthest ahead along direction; points behind the reference count as
        /// negative and sort first.
        /// </summary>
        internal static XYZ GetFurthestPointFrom_Signed(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others) => xyz.SortPointsByDistanceTo_Signed(direction, others).Last();
        internal static XYZ GetFurthestPointFrom_Signed(this XYZ xyz, Line line, IEnumerable<XYZ> others) => xyz.GetFurthestPointFrom_Signed(line.Direction, others);

        internal static double GetFurthestDistanceTo(this XYZ xyz, IEnumerable<XYZ> others) => xyz.DistanceTo(xyz.GetFurthestPointFrom(others));
        internal static double GetFurthestDistanceTo(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others) => xyz.DistanceTo(xyz.GetFurthestPointFrom(direction, others), direction);
        internal static double GetFurthestDistanceTo(this XYZ xyz, Line line, IEnumerable<XYZ> others) => xyz.GetFurthestDistanceTo(line.Direction, others);

        /// <summary>
        /// Can be negative when every point lies behind xyz along direction.
        /// </summary>
        internal static double GetFurthestDistanceTo_Signed(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others) => xyz.DistanceTo_Signed(xyz.GetFurthestPointFrom_Signed(direction, others), direction);
        internal static double GetFurthestDistanceTo_Signed(this XYZ xyz, Line line, IEnumerable<XYZ> others) => xyz.GetFurthestDistanceTo_Signed(line.Direction, others);

        internal static XYZ GetClosestPointFrom(this XYZ xyz, XYZ direction, IEnumerable<XYZ> others) => xyz.SortPointsByDistanceTo(direction, others).First();

        internal static double GetFurthestDistanceBetween(this IEnumerable<XYZ> xyzs, Line line)
        {
            // After the signed sort, First and Last are the two extremes along the line, so their
            // projected distance is the full span; e.g. offsets 2, -1, 5 on BasisX give 6.
            var points = xyzs.SortPointsOnLine_Signed(line);
            return points.First().DistanceTo(points.Last(), line);
        }

        internal static double GetFurthestDistanceBetween(this IEnumerable<XYZ> xyzs, XYZ direction)
        {
            // The line only supplies a direction for projection, so anchoring it at the first
            // point does not change the span.
            var line = Line.CreateUnbound(xyzs.First(), direction);
            var points = xyzs.SortPointsOnLine_Signed(line);
            return points.First().DistanceTo(points.Last(), line);
        }

        /// <summary>
        /// Project this point onto the provided plane.
        /// </summary>
        public static XYZ ProjectPointOnto(this XYZ xyz, Plane plane)
            => xyz - xyz.DistanceTo_Signed(plane) * plane.Normal;

        /// <summary>
        /// Same signed-distance test as DistanceTo_Signed with MinLength as the band; a non-unit
        /// normal scales the band.
        /// </summary>
        public static bool IsOnPlane(this XYZ xyz, Plane plane) => Math.Abs((plane.Origin - xyz).DotProduct(plane.Normal)) <= MinLength;

        /// <summary>
        /// Return the direction from this point to other
        /// </summary>
        public static XYZ DirectionTo(this XYZ xyz, XYZ other) => (other - xyz).Normalize();

        /// <summary>
        /// Return the direction from this point to other
        /// </summary>
        public static XYZ DirectionTo(this XYZ xyz, XYZ other, Plane plane) => (other.ProjectPointOnto(plane) - xyz.ProjectPointOnto(plane)).Normalize();

        /// <summary>
        /// Project the direction onto a plane to get the direction that would aim at the correct depth in the plane.
        /// </summary>
        public static XYZ DirectionInPlane(this XYZ direction, Plane plane) => XYZ.Zero.DirectionTo(direction, plane);

        /// <summary>
        /// Project the direction onto the closest basis' that goes in the positive direction.
        /// </summary>
        public static XYZ GetPositiveDirectionByProjectBasis(this XYZ direction) => direction.GetNearestBasis().GetNearestParallelDirection(direction);

        /// <summary>
        /// Returns the Tait-bryan angles (aka extrinsic euler angles) to make the x vector parallel to the given xDirection
        /// </summary>
        public static XYZ GetTaitBryanAngles(this XYZ xDirection)
        {
            // Components are read as unit-vector coordinates; when x[2] is ±1 the square-root
            // denominators become zero.
            XYZ rotation = new XYZ();
            XYZ x = xDirection;
            XYZ y0 = XYZ.BasisY;
            XYZ z0 = XYZ.BasisZ;

            var yRotation = Math.Atan2(x[1] / Math.Sqrt(1 - Math.Pow(x[2], 2)), x[0] / Math.Sqrt(1 - Math.Pow(x[2], 2)));
            var zRotation = Math.Asin(-x[2]);
            var xRotation = Math.Asin(y0[2] / Math.Sqrt(1 - Math.Pow(x[2], 2)));

            // Components are stored in the order xRotation, zRotation, yRotation.
            rotation = new XYZ(xRotation, zRotation, yRotation);
            return rotation;
        }

        /// <summary>
        /// Shortcut to check if the direction is parallel to the other one
        /// </summary>
        public static bool IsParallelTo(this XYZ xyz, XYZ other) => IsParallelTo(xyz, other, 0.1 * ((Math.PI * 2) / 360)); // 0.1 Deg in rad
        /// <summary>
        /// For unit vectors the cross product's length is the sine of the angle, close to the angle
        /// itself for small angles, so the default 0.1° tolerance works as an angle limit.
        /// </summary>
        public static bool IsParallelTo(this XYZ xyz, XYZ other, double tolerance) => xyz.CrossProduct(other).IsAlmostEqualTo(XYZ.Zero, tolerance);

        /// <summary>
        /// Shortcut to check if the direction is orthogonal to the other one
        /// </summary>
        /// <param name="xyz">Direction 1</param>
        /// <param name="other">Direction 2</param>
        public static bool IsOrthogonalTo(this XYZ xyz, XYZ other) => IsOrthogonalTo(xyz, other, MinLength);
        /// <summary>
        /// Absolute dot-product test; for non-unit vectors the tolerance scales with their lengths.
        /// </summary>
        public static bool IsOrthogonalTo(this XYZ xyz, XYZ other, double tolerance) => Math.Abs(xyz.DotProduct(other)) < tolerance;

        public static XYZ GetNearestBasis(this XYZ xyz, XYZ elementDirection)
        {
            var vectorBasis = new VectorBasis(elementDirection);
            return xyz.GetNearestBasis(vectorBasis.X, vectorBasis.Y, vectorBasis.Z);
        }
        public static XYZ GetNearestBasis(this XYZ xyz, VectorBasis vectorBasis) => xyz.GetNearestBasis(vectorBasis.X, vectorBasis.Y, vectorBasis.Z);
        public static XYZ GetNearestBasis(this XYZ xyz) => xyz.GetNearestBasis(XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
        /// <summary>
        /// Each basis is scored by the smaller angle to xyz or its negation, so opposite directions
        /// count as aligned; on ties the first matching entry in enumeration wins.
        /// </summary>
        public static XYZ GetNearestBasis(this XYZ xyz, XYZ basis1, XYZ basis2, XYZ basis3)
        {
            var allBases = new Dictionary<XYZ, double>() {
                {basis1, Math.Min(Math.Abs(xyz.AngleTo(basis1)), Math.Abs(xyz.Negate().AngleTo(basis1)))},
                {basis2, Math.Min(Math.Abs(xyz.AngleTo(basis2)), Math.Abs(xyz.Negate().AngleTo(basis2)))},
                {basis3, Math.Min(Math.Abs(xyz.AngleTo(basis3)), Math.Abs(xyz.Negate().AngleTo(basis3)))},
            };
            var minimalAngle = allBases.Min(x => x.Value);
            return allBases.Where(x => x.Value == minimalAngle).Select(x => x.Key).FirstOrDefault();
        }
        public static XYZ GetNearestDirection(this XYZ xyz, List<XYZ> vectors)
        {
            // Aggregate seeds with the first vector, so an empty list throws; the null check only
            // guards against null entries.
            return vectors.Aggregate((curentClosest, x) =>
            {
                if (curentClosest == null || Math.Abs(x.AngleTo(xyz)) < Math.Abs(curentClosest.AngleTo(xyz)))
                    return x;
                return curentClosest;
            });
        }
        /// <summary>
        /// Candidates are other and its negation; the one with the smaller angle to xyz is
        /// returned.
        /// </summary>
        public static XYZ GetNearestParallelDirection(this XYZ xyz, XYZ other) => xyz.GetNearestDirection(new List<XYZ>() { other, other.Negate() });

        /// <summary>
        /// Generate a line from a direction
        /// </summary>
        /// <returns>Return null when the given direction is the Zero XYZ</returns>
        public static Line ToLine(this XYZ direction, XYZ origin) => direction.IsAlmostEqualTo(XYZ.Zero) ? null : Line.CreateUnbound(origin, direction);
    }

    /// <summary>
    /// All comparers hash to 0, so hash-based operations put every item in one bucket and decide by
    /// Equals alone; tolerant equality has no consistent hash, since nearly equal vectors can
    /// differ in any coordinate hash.
    /// </summary>
    class XYZComparer_IsParallel : IEqualityComparer<XYZ>
    {
        /// <summary>
        /// Also treats opposite directions as equal, since their cross product is zero.
        /// </summary>
        public bool Equals(XYZ x, XYZ y) => x.IsParallelTo(y);

        public int GetHashCode(XYZ obj) => 0;
    }

    class XYZComparer_IsAlmostEqualTo : IEqualityComparer<XYZ>
    {
        public bool Equals(XYZ x, XYZ y) => x.IsAlmostEqualTo(y);

        public int GetHashCode(XYZ obj) => 0;
    }

    class XYZComparer_IsSameDirection : IEqualityComparer<XYZ>
    {
        /// <summary>
        /// Normalising first makes vectors of different lengths but the same sense equal; opposite
        /// senses stay distinct.
        /// </summary>
        public bool Equals(XYZ x, XYZ y) => x.Normalize().IsAlmostEqualTo(y.Normalize());

        public int GetHashCode(XYZ obj) => 0;
    }
}
