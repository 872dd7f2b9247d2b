/*
 * Gives tolerance-based yes or no answers about Vector3 values used as points or directions. It
 * tests validity, point equality, equal distances, lying on a line, on a segment or between two
 * points, parallelism and orthogonality. Most point tests reduce to IsAlmostEqualTo_Point, which
 * checks each coordinate of the difference on its own. The direction tests rest on an angle check
 * in IsParallelTo and a normalised dot product in IsOrthogonalTo. The tests chain together:
 * IsOnLine_Segment needs both IsCollinearTo, which is IsOnLine_Infinite, and IsBetweenPoints.
 * Length tolerances default to GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch, while
 * the IsParallelTo tolerance is in radians.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// Builder for evaluating logical condition of vector 
    /// </summary>
    internal static class LogicalFunctions
    {
        /// <summary>
        /// Check whether vector contains NaN value
        /// </summary>
        internal static bool IsNaN(this Vector3 vector)
        {
            return float.IsNaN(vector.X) || float.IsNaN(vector.Y) || float.IsNaN(vector.Z);
        }
        /// <summary>
        /// Check whether vector contains Infinity value
        /// </summary>
        internal static bool IsInfinity(this Vector3 vector)
        {
            return float.IsInfinity(vector.X) || float.IsInfinity(vector.Y) || float.IsInfinity(vector.Z);
        }
        /// <summary>
        /// Check whether vector is valid
        /// </summary>
        internal static bool IsValid(this Vector3 vector)
        {
            // A vector passes only when all three coordinates are finite numbers, because a NaN or
            // infinity in any single coordinate rejects it.
            return !vector.IsNaN() && !vector.IsInfinity();
        }
        /// <summary>
        /// Check whether a vector is almost equal to another using precision argument.
        /// Notes that both vectors starting at 0-0-0 and this method checks only end points
        /// </summary>
        /// <param name="vector">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="tolerance">absolute tolerance</param>
        internal static bool IsAlmostEqualTo_Point(this Vector3 vector, Vector3 other, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // The difference is tested axis by axis, so this is a box test, not a sphere: with
            // tolerance 0.01, a difference of (0.01, 0.01, 0.01) passes although its length is
            // about 0.017.
            var delta = Vector3.Abs(vector - other);
            return delta.X.IsLessThanEqualTo((float)tolerance, 1e-3)
                && delta.Y.IsLessThanEqualTo((float)tolerance, 1e-3)
                && delta.Z.IsLessThanEqualTo((float)tolerance, 1e-3);
        }
        /// <summary>
        /// Check whether a vector has the same distance to pointToMeasurFrom
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="pointToMeasurFrom">point to measure the distance from</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsSameDistanceTo(this Vector3 xyz, Vector3 pointToMeasurFrom, Vector3 other, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // Only the two straight-line distances to the reference point are compared, so points
            // anywhere on the same sphere around pointToMeasurFrom match; (3,0,0) and (0,3,0)
            // measured from zero both give 3.
            var delta = System.Math.Abs(xyz.DistanceTo(pointToMeasurFrom) - other.DistanceTo(pointToMeasurFrom));
            return delta.IsLessThan((float)tolerance, 1e-3);
        }
        /// <summary>
        /// Check whether a vector has the same distance to pointToMeasurFrom
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="pointToMeasurFrom">point to measure the distance from</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="direction">direction to measure distance in</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsSameDistanceTo(this Vector3 xyz, Vector3 pointToMeasurFrom, Vector3 other, Vector3 direction, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // Here each distance comes from projecting onto a line built with this direction, so
            // offsets across the direction are ignored; from zero along X, (3,5,0) and (3,-2,7)
            // give the same distance.
            var delta = System.Math.Abs(xyz.DistanceTo(pointToMeasurFrom, direction) - other.DistanceTo(pointToMeasurFrom, direction));
            return delta.IsLessThan((float)tolerance);
        }
        /// <summary>
        /// Check wether a vector point is on a line
        /// </summary>
        /// <param name="point">vector</param>
        /// <param name="infiniteLine">infinite line</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsCollinearTo(this Vector3 point, InfiniteLine infiniteLine, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // Collinearity here means the point lies on the infinite line within tolerance; no
            // second direction is compared.
            return point.IsOnLine_Infinite(infiniteLine, tolerance);
        }
        /// <summary>
        /// Check wether a vector point in on infinite line
        /// </summary>
        /// <param name="point">vector</param>
        /// <param name="infiniteLine">infinite line</param>
        /// <param name="tolerance">absolute tolerance</param>
        internal static bool IsOnLine_Infinite(this Vector3 point, InfiniteLine infiniteLine, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // The point minus its projection onto the line, taken from the line's direction and
            // origin, is its offset from the line; the point is on the line when that offset is
            // within tolerance of the zero vector on every axis.
            return new Vector3(0, 0, 0).IsAlmostEqualTo_Point(point - point.ProjectOnto(infiniteLine.Direction, infiniteLine.Origin), tolerance);
        }
        /// <summary>
        /// Check wether a vector point is on a line segment
        /// </summary>
        /// <param name="point">vector</param>
        /// <param name="lineSegment">line segment</param>
        /// <param name="tolerance">absolute tolerance</param>
        internal static bool IsOnLine_Segment(this Vector3 point, LineSegment lineSegment, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // The helper line starts at Start and points to End, so a point beyond either end
            // still passes the collinearity check; only IsBetweenPoints confines it to the
            // segment.
            var dir = new InfiniteLine(lineSegment.Start, lineSegment.Start.DirectionTo(lineSegment.End));
            // && short-circuits, so the between test runs only for points already found on the
            // line.
            return point.IsCollinearTo(dir, tolerance) && point.IsBetweenPoints(lineSegment.Start, lineSegment.End, tolerance);
        }
        /// <summary>
        /// Check whether a point lies between two points
        /// </summary>
        /// <param name="xyz">point to evaluate</param>
        /// <param name="point1">vector 1</param>
        /// <param name="point2">vector 2</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsBetweenPoints(this Vector3 xyz, Vector3 point1, Vector3 point2, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // The measuring direction is taken from point1 toward point2, so distances in the
            // overload below are measured along the segment itself.
            return xyz.IsBetweenPoints(point1, point2, point1.DirectionTo(point2), tolerance);
        }
        /// <summary>
        /// Check whether a point lies between two points, measured along a direction
        /// </summary>
        /// <param name="xyz">point to evaluate</param>
        /// <param name="point1">vector 1</param>
        /// <param name="point2">vector 2</param>
        /// <param name="direction">direction to measure distance in</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsBetweenPoints(this Vector3 xyz, Vector3 point1, Vector3 point2, Vector3 direction, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // A point at either end counts as between before any distance sum is formed; this also
            // covers point1 and point2 coinciding.
            if (xyz.IsAlmostEqualTo_Point(point1, tolerance) || xyz.IsAlmostEqualTo_Point(point2, tolerance))
            {
                return true;
            }

            // The span is the full 3D distance, while the two partial distances below are measured
            // along direction; for a point between the ends they add up to the span, and for a
            // point past an end they exceed it by twice the overshoot.
            var distAB = point1.DistanceTo(point2);
            var toleranceToCompare = System.Math.Abs(xyz.DistanceTo(point1, direction) + xyz.DistanceTo(point2, direction) - distAB);
            // The allowed excess is doubled because an overshoot is counted twice in the sum: with
            // tolerance 0.01, a point 0.01 past point2 gives an excess of 0.02 and still passes.
            var delta = tolerance * 2;
            return toleranceToCompare.IsLessThanEqualTo(delta, 1e-3);
        }
        /// <summary>
        /// Check whether a vector is parallel to other vector using tolerance in degree
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="tolerance">Angle at value: 0.1 degree</param>
        public static bool IsParallelTo(this Vector3 xyz, Vector3 other, Angle tolerance)
        {
            // A null Angle falls back to 0.1 degrees, and it is then converted to radians for the
            // overload below.
            tolerance = tolerance ?? new Angle("0.1 deg");
            return xyz.IsParallelTo(other, tolerance[AngleUnits.Radians]);
        }
        /// <summary>
        /// Check whether a vector is parallel to other vector using tolerance in radian
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="tolerance">radian angle tolerance. Default to 0.0017453292519943296</param>
        public static bool IsParallelTo(this Vector3 xyz, Vector3 other, double tolerance = 0.0017453292519943296)
        {
            // Taking the smaller of the angle and pi minus the angle lets opposite vectors count
            // as parallel: an angle of pi minus 0.001 rad reduces to 0.001, which is under the
            // default tolerance.
            return ScalarMath.IsLessThanEqualTo(
                System.Math.Min(xyz.AngleTo_Nearest(other)[AngleUnits.Radians],
                                System.Math.PI - xyz.AngleTo_Nearest(other)[AngleUnits.Radians]),
                tolerance, 1e-6);
        }
        /// <summary>
        /// Check whether a vector is parallel to other vector. Not check whether two vectors are equal
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="parallelTolerance">radian angle tolerance</param>
        /// <param name="equalityTolerance">absolute tolerance for checking whether two vectors are equal</param>
        public static bool IsParallelAndNotEqualTo(this Vector3 xyz, Vector3 other,
                                                   double parallelTolerance = 0.0017453292519943296,
                                                   double equalityTolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // IsParallelTo accepts opposite vectors and IsAlmostEqualTo_Direction compares
            // normalised vectors, so this is true for (1,0,0) and (-3,0,0) but false for (1,0,0)
            // and (3,0,0).
            return xyz.IsParallelTo(other, parallelTolerance) && !xyz.IsAlmostEqualTo_Direction(other, equalityTolerance);
        }
        /// <summary>
        /// Check the direction is orthogonal to the other using precision argument
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="precision">maxmimum error before the vectors are said to not be equal</param>
        public static bool IsOrthogonalTo(this Vector3 xyz, Vector3 other, double precision = 1e-3)
        {
            // Both vectors are normalised, so the dot product is the cosine of the angle between
            // them and precision bounds that cosine whatever the input lengths.
            return (xyz.Normalize()).DotProduct(other.Normalize()).IsAlmostEqualTo(0, precision);
        }
        /// <summary>
        /// Check whether a direction is almost equal to another. focusing only on direction
        /// </summary>
        /// <param name="direction">direction</param>
        /// <param name="other">direction to compare to</param>
        /// <param name="tolerance">absolute tolerance</param>
        public static bool IsAlmostEqualTo_Direction(this Vector3 direction, Vector3 other, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // Normalising first removes length from the comparison, so (2,0,0) and (5,0,0) are
            // equal directions, while opposite directions differ by 2 on one axis and fail.
            return direction.Normalize().IsAlmostEqualTo_Point(other.Normalize(), tolerance);
        }
        /// <summary>
        /// Count number of orthogonal basis that can project on
        /// </summary>
        /// <param name="direction">input direction</param>
        /// <param name="tolerance">Tolerance</param>
        /// <returns>Number of project basis axes the input direction is orthogonal to</returns>
        public static int OrthogonalProjectBasisCount(this Vector3 direction, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // Each world axis the direction is orthogonal to adds one, and the length tolerance
            // serves as the dot-product precision: (1,0,0) gives 2 (Y and Z), (1,1,0) gives 1 (Z),
            // and (1,1,1) gives 0.
            return (direction.IsOrthogonalTo(Vector3.UnitX, tolerance) ? 1 : 0)
                 + (direction.IsOrthogonalTo(Vector3.UnitY, tolerance) ? 1 : 0)
                 + (direction.IsOrthogonalTo(Vector3.UnitZ, tolerance) ? 1 : 0);
        }

        /// <summary>
        /// Check whether a direction is orthogonal to any axis. if it's true, won't be able to find an orthogonal direction
        /// </summary>
        /// <param name="direction">input direction</param>
        /// <param name="tolerance">Tolerance</param>
        /// <returns>True if direction is orthogonal to any axis, else false
        /// </returns>
        public static bool IsOrthogonalTo_AnyProjectBasis(this Vector3 direction, double tolerance = GeometricTolerances.DecimalFeetTolerance_OneThirtysecondInch)
        {
            // True exactly when OrthogonalProjectBasisCount would be above zero; || stops at the
            // first axis that matches.
            return direction.IsOrthogonalTo(Vector3.UnitX, tolerance)
                 || direction.IsOrthogonalTo(Vector3.UnitY, tolerance)
                 || direction.IsOrthogonalTo(Vector3.UnitZ, tolerance);
        }
    }
}
