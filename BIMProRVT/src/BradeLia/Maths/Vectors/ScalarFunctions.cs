/*
 * Measures distances and angles between Vector3 values. It covers plain distances, distances
 * between projections onto a line or plane, signed distances along a direction, distances to the
 * furthest of a set of points, and angles in nearest, signed and counter-clockwise forms. The
 * direction-based overloads build an InfiniteLine through the first point and compare projections
 * on it. DistanceTo_Signed adds a sign taken from the order of those projections. VectorSorting
 * sorts by these distances, and LogicalFunctions and PlaneFunctions use them in their tolerance
 * tests and plane offsets.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// Builder for calculating the scalar value of vector
    /// </summary>
    internal static class ScalarFunctions
    {
        /// <summary>
        /// Calculate distance between two vectors
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        public static float DistanceTo(this Vector3 xyz, Vector3 other)
        {
            return Vector3.Distance(xyz, other);
        }
        /// <summary>
        /// Calculate distance between two vectors measured in a line
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="line">infinite line</param>
        public static double DistanceTo(this Vector3 xyz, Vector3 other, InfiniteLine line)
        {
            // Both points are projected onto the line first, so only their separation along it
            // counts and any offset across the line is ignored.
            return line.Project(xyz).DistanceTo(line.Project(other));
        }
        /// <summary>
        /// Calculate distance between two vectors measured along an infinte line constructed by one of the vectors and a direction
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="direction">direction</param>
        public static double DistanceTo(this Vector3 xyz, Vector3 other, Vector3 direction)
        {
            // The line passes through xyz itself, so the result depends only on direction and not
            // on where a line might otherwise be placed.
            return xyz.DistanceTo(other, new InfiniteLine(xyz, direction));
        }
        /// <summary>
        /// Calculate distance between two vectors projected onto a plane
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="plane">plane</param>
        public static double DistanceTo(this Vector3 xyz, Vector3 other, Plane plane)
        {
            // Points that project to the same spot on the plane give zero, however far apart they
            // are along its normal.
            return xyz.ProjectOnto(plane).DistanceTo(other.ProjectOnto(plane));
        }
        /// <summary>
        /// Calculate signed distance between two vectors measured along an infinte line constructed by one of the vectors and a direction
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="other">vector to compare to</param>
        /// <param name="direction">direction</param>
        public static double DistanceTo_Signed(this Vector3 xyz, Vector3 other, Vector3 direction)
        {
            var infLine = new InfiniteLine(xyz, direction);
            // The sign is +1 when the direction from xyz's projection to other's projection
            // matches the normalised direction within tolerance, and -1 otherwise; with xyz at
            // zero, direction (1,0,0) and other (-2,5,0), that direction is (-1,0,0), so the
            // result is -2.
            var directionProjected = infLine.Project(xyz).DirectionTo(infLine.Project(other));
            return (direction.Normalize().IsAlmostEqualTo_Point(directionProjected) ? 1d : -1d) * xyz.DistanceTo(other, direction);
        }

        /// <summary>
        /// Compute the distance between one of the vectors and the vector that is furthest from it using the given direction
        /// </summary>
        /// <param name="xyz">One of the vectors</param>
        /// <param name="direction">direction</param>
        /// <param name="others">other vectors</param>
        internal static double GetFurthestDistanceTo(this Vector3 xyz, Vector3 direction, IEnumerable<Vector3> others)
        {
            // The furthest point is chosen by GetFurthestPointFrom with the same direction, and
            // the distance to it is then measured along that direction.
            return xyz.DistanceTo(xyz.GetFurthestPointFrom(direction, others), direction);
        }

        /// <summary>
        /// Compute the distance between one of the vectors and the vector that is furthest from it along the given line
        /// </summary>
        /// <param name="xyz">One of the vectors</param>
        /// <param name="line">infinte line</param>
        /// <param name="others">other vectors</param>
        internal static double GetFurthestDistanceTo(this Vector3 xyz, InfiniteLine line, IEnumerable<Vector3> others)
        {
            // The given line itself, not one built at xyz, is used both for choosing the furthest
            // point and for measuring the distance to it.
            return xyz.DistanceTo(xyz.GetFurthestPointFrom(line, others), line);
        }

        /// <summary>
        /// Calculate the distance between input vector and another vector that is furthest to it.
        /// </summary>
        /// <param name="xyz">vector</param>
        /// <param name="others">vectors to compare to</param>
        /// <returns>distance in double type</returns>
        internal static double GetFurthestDistanceTo(this Vector3 xyz, IEnumerable<Vector3> others)
        {
            return xyz.DistanceTo(xyz.GetFurthestPointFrom(others));
        }

        /// <summary>
        /// Compute the signed-distance between one of the vectors and the vector that is furthest from it using the given direction
        /// </summary>
        /// <param name="xyz">One of the vectors</param>
        /// <param name="direction">direction</param>
        /// <param name="others">other vectors</param>
        internal static double GetFurthestDistanceTo_Signed(this Vector3 xyz, Vector3 direction, IEnumerable<Vector3> others)
        {
            // The signed distance keeps the chosen point's side of xyz along direction, so a point
            // behind xyz gives a negative result.
            return xyz.DistanceTo_Signed(xyz.GetFurthestPointFrom_Signed(direction, others), direction);
        }

        /// <summary>
        /// Compute distance between the two farmost vectors using the given direction
        /// </summary>
        /// <param name="xyzs">vectors</param>
        /// <param name="direction">direction</param>
        /// <returns>if length of xyzs is equal or greater than 2, return the distance as a double.
        /// if length of xyzs is equal to 1, return 0;
        /// if length of xyzs is 0, return NaN</returns>
        internal static double GetFurthestDistanceBetween(this IEnumerable<Vector3> xyzs, Vector3 direction)
        {
            // An empty input has no pair to measure, so it returns NaN instead of letting First()
            // throw.
            if (!xyzs.Any())
            {
                return double.NaN;
            }

            // Sorting by signed distance from the first point puts the two extreme points along
            // direction at the ends, so their separation is the full extent; a single point gives
            // 0 because First and Last are the same point.
            var sorted = xyzs.SortPointsOnLine(direction);
            return sorted.First().DistanceTo(sorted.Last(), direction);
        }

        /// <summary>
        /// Compute the angle between two input directions in the range 0..180. This means the angle returned will be always the minimal angle between the directions
        /// </summary>
        /// <param name="A">Source direction</param>
        /// <param name="B">Destination direction</param>
        /// <returns>Angle to A from B.</returns>
        public static Angle AngleTo_Nearest(this Vector3 A, Vector3 B)
        {
            // The cosine is rounded to six decimals, so float error such as 1.0000001 becomes 1
            // and stays in the range Math.Acos accepts; the result lies in 0..pi radians, and a
            // zero-length input makes the ratio 0/0 and the angle NaN.
            return new Angle(Math.Acos(Math.Round((A.DotProduct(B) / (A.Length() * B.Length())), 6)), AngleUnits.Radians);
        }

        /// <summary>
        /// Compute the signed angle between two input directions in the range -180..180. The Z-component of the cross product defines the sign.
        /// </summary>
        /// <param name="A">Source direction</param>
        /// <param name="B">Destination direction</param>
        /// <returns>Signed angle to A from B.</returns>
        public static Angle AngleTo_Signed(this Vector3 A, Vector3 B)
        {
            var signVec = A.CrossProduct(B);
            // The cross product is compared with its own GetPositiveDirectionByProjectBasis
            // result, and when they differ the angle is made negative.
            var isCounterClockwise = !signVec.IsAlmostEqualTo_Point(signVec.GetPositiveDirectionByProjectBasis());
            Angle angleToCompute = A.AngleTo_Nearest(B);

            // Only the sign changes; the magnitude from AngleTo_Nearest is kept.
            return isCounterClockwise ? -1 * angleToCompute : angleToCompute;
        }

        /// <summary>
        /// Compute the counter clockwise angle between two input directions in the range 0..360. The Z-component of the cross product defines the sign.
        /// </summary>
        /// <param name="A">Source direction</param>
        /// <param name="B">Destination direction</param>
        /// <returns>CCW Angle to A from B.</returns>
        public static Angle AngleTo_CounterClockwise(this Vector3 A, Vector3 B)
        {
            Angle signedAngle = A.AngleTo_Signed(B);
            // A negative signed angle is moved up by a full turn, so -90 degrees becomes 270 while
            // 0 stays 0.
            return signedAngle.Value.IsGreaterThanEqualTo(0) ? signedAngle : signedAngle + new Angle("360 deg");
        }
    }
}
