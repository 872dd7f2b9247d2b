using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    public static class VectorFunctions
    {
        #region MATH AND MEASURMENT EXTENTIONS - VECTOR3

        /// <summary>
        /// Returns a normalized version of the vector.
        /// </summary>
        public static Vector3 Normalize(this Vector3 vector)
        {
            // A vector within tolerance of zero has no direction, so it maps to zero instead of
            // dividing by its near-zero length.
            return LogicalFunctions.IsAlmostEqualTo_Point(vector, Vector3.Zero)
                ? Vector3.Zero
                : Vector3.Normalize(vector);
        }
        public static Vector3 CrossProduct(this Vector3 vector, Vector3 other)
        { return Vector3.Cross(vector, other); }

        /// <summary>
        /// Calculates the dot product of two vectors
        /// </summary>
        public static double DotProduct(this Vector3 vector, Vector3 other)
        { return Vector3.Dot(vector, other); }
        public static Vector3 Negate(this Vector3 vector)
        { return Vector3.Negate(vector); }

        /// <summary>
        /// Calculates a vector that is orthogonal to the specified vector.
        /// </summary>
        /// <returns></returns>
        public static Vector3 GetRandomOrthagonalVector(this Vector3 vector)
        {
            // A zero vector has no orthogonal direction, so zero is returned as a sentinel.
            if (LogicalFunctions.IsAlmostEqualTo_Point(vector, Vector3.Zero))
            { return Vector3.Zero; }

            // Crossing with a parallel reference would give a zero vector, so UnitY is used when
            // the input lies along X.
            var reference = LogicalFunctions.IsParallelTo(Vector3.UnitX, vector)
                ? Vector3.UnitY
                : Vector3.UnitX;

            // The result is perpendicular to the input but not normalized; its length equals the
            // input length when the reference is perpendicular to it.
            return CrossProduct(vector, reference);
        }

        /// <summary>
        /// Returns the nearest point projected onto a line described by its point and direction. Projects through the infininte line.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="lineDirection"></param>
        /// <param name="lineOrigin"></param>
        /// <returns></returns>
        public static Vector3 ProjectOnto(this Vector3 point, Vector3 lineDirection, Vector3 lineOrigin)
        {
            //https://en.wikipedia.org/wiki/Vector_projection
            //https://stackoverflow.com/questions/9368436/3d-perpendicular-point-on-line-from-3d-point
            var line = new InfiniteLine(lineOrigin, lineDirection);
            return line.Project(point);
        }

        public static Vector3 ProjectOnto(this Vector3 point, InfiniteLine line)
        {
            return line.Project(point);
        }

        /// <summary>
        /// Gets the furthest point towards a list of other points.
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="others"></param>
        /// <returns></returns>
        internal static Vector3 GetFurthestPointFrom(this Vector3 xyz, IEnumerable<Vector3> others)
        {
            // Last() throws when others is empty, since the sort yields nothing to take.
            return xyz.SortPointsByDistanceTo(others).Last();
        }
        /// <summary>
        /// Gets the furthest point along a vector direction from a list of other points;
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="others"></param>
        /// <returns></returns>
        internal static Vector3 GetFurthestPointFrom(this Vector3 xyz, Vector3 direction, IEnumerable<Vector3> others)
        {
            return xyz.SortPointsByDistanceTo(direction, others).Last();
        }
        internal static Vector3 GetFurthestPointFrom(this Vector3 xyz, InfiniteLine line, IEnumerable<Vector3> others)
        {
            return xyz.SortPointsByDistanceTo(line, others).Last();
        }
        internal static Vector3 GetFurthestPointFrom_Signed(this Vector3 xyz, Vector3 direction, IEnumerable<Vector3> others)
        {
            return xyz.SortPointsByDistanceTo_Signed(direction, others).Last();
        }
        internal static Vector3 GetClosestPointFrom(this Vector3 xyz, Vector3 direction, IEnumerable<Vector3> others)
        {
            // Unlike the furthest-point overloads, an empty list gives Vector3.Zero here rather
            // than throwing.
            return xyz.SortPointsByDistanceTo(direction, others).FirstOrDefault();
        }
        public static Vector3 DirectionTo(this Vector3 xyz, Vector3 other)
        {
            return (other - xyz).Normalize();
        }
        /// <summary>
        /// Direction of a projected point toward another projected point
        /// </summary>
        /// <param name="xyz">Original point</param>
        /// <param name="other">point to project the vector toward</param>
        /// <param name="plane">plane to project the input  points on to</param>
        /// <returns></returns>
        public static Vector3 DirectionTo(this Vector3 xyz, Vector3 other, Plane plane)
        {
            // Both points are projected before the direction is taken, so any component along the
            // plane normal is dropped.
            return xyz.ProjectOnto(plane).DirectionTo(other.ProjectOnto(plane));
        }

        internal static IEnumerable<T> SortAlongLine<T>(this IEnumerable<T> elements,
                                                   Vector3 direction,
                                                   Func<T, Vector3> getXyzCooridinate)
        {
            // Null, empty or single-item input is returned as is, so the result can be the same
            // instance as the input or null.
            if (elements is null || elements.Count() <= 1 || getXyzCooridinate is null)
            {
                return elements;
            }
            // The selector is wrapped in a lambda, so callers may pass any coordinate accessor.
            return elements.SortInDirection(direction, x => getXyzCooridinate(x));
        }
        public static Vector3 GetPositiveDirectionByProjectBasis(this Vector3 direction)
        {
            // The nearest world axis is found first, then whichever of the input or its negation
            // lies closer to that axis is returned, giving a sign-stable direction.
            return direction.GetNearestBasis().GetNearestParallelDirection(direction);
        }
        public static Vector3 GetNearestBasis(this Vector3 xyz, VectorBasis vectorBasis)
        {
            return xyz.GetNearestBasis(vectorBasis.X, vectorBasis.Y, vectorBasis.Z);
        }
        public static Vector3 GetNearestBasis(this Vector3 xyz)
        {
            return xyz.GetNearestBasis(Vector3.UnitX, Vector3.UnitY, Vector3.UnitZ);
        }
        public static Vector3 GetNearestBasis(this Vector3 xyz, Vector3 basis1, Vector3 basis2, Vector3 basis3)
        {
            // Each axis scores the smaller of the angles to the vector and to its negation, so
            // opposite directions count as equally near.
            var angles = new Dictionary<Vector3, double>()
            {
                { basis1, Math.Min(Math.Abs(xyz.AngleTo_Nearest(basis1)[AngleUnits.Radians]), Math.Abs(Negate(xyz).AngleTo_Nearest(basis1)[AngleUnits.Radians])) },
                { basis2, Math.Min(Math.Abs(xyz.AngleTo_Nearest(basis2)[AngleUnits.Radians]), Math.Abs(Negate(xyz).AngleTo_Nearest(basis2)[AngleUnits.Radians])) },
               { basis3, Math.Min(Math.Abs(xyz.AngleTo_Nearest(basis3)[AngleUnits.Radians]), Math.Abs(Negate(xyz).AngleTo_Nearest(basis3)[AngleUnits.Radians])) }
            };

            // Ties keep dictionary order, so basis1 wins over basis2 and basis3 on equal angles.
            var _minAngle = angles.Min(x => x.Value);
            // Exact equality is fine here because the minimum is taken from these same stored
            // values.
            return angles.Where(x => x.Value == _minAngle)
                        .Select(x => x.Key)
                        .FirstOrDefault();
        }

        /// <summary>
        /// Uses AngleTo_Nearest(). Returns the first instance where the angle is minimized from the Xyz basis
        /// </summary>
        /// <param name="xyz"></param>
        /// <param name="vectors"></param>
        /// <returns></returns>
        public static Vector3 GetNearestDirection(this Vector3 xyz, List<Vector3> vectors)
        {
            // Aggregate throws on an empty list; on ties the earlier entry is kept because the
            // comparison is strict.
            return vectors.Aggregate((curentClosest, x) => 
            {
                var angleTo = Math.Abs(x.AngleTo_Nearest(xyz)[AngleUnits.Radians]);
                var angleFrom = Math.Abs(curentClosest.AngleTo_Nearest(xyz)[AngleUnits.Radians]);

                return angleTo < angleFrom
                    ? x
                    : curentClosest;
            });
        }

        public static Vector3 GetNearestParallelDirection(this Vector3 xyz, Vector3 other)
        {
            // Passing the vector and its negation lets the caller pick whichever of the pair lies
            // closer to xyz.
            return xyz.GetNearestDirection(new List<Vector3>() { other, other.Negate() });
        }

        #endregion

    }

    public class Vector3ParallelComparer : IEqualityComparer<Vector3>
    {
        private Angle Tolerance { get; }

        public Vector3ParallelComparer(Angle tolerance = null)
        {
            // With no tolerance given, vectors within 0.1 degrees of parallel count as equal.
            Tolerance = tolerance ?? new Angle("0.1 deg");
        }

        public bool Equals(Vector3 x, Vector3 y)
        {
            return LogicalFunctions.IsParallelTo(x, y, Tolerance);
        }

        /// <summary>
        /// Parallel vectors must share a bucket, so equality is left to Equals.
        /// </summary>
        public int GetHashCode(Vector3 obj)
        {
            // A constant hash puts every vector in one bucket, so hashed lookups degrade to linear
            // scans through Equals.
            return 0;
        }
    }
}
