/*
 * Handles 2D vectors: converting 3D vectors and double pairs to Vector2, comparing them with a
 * tolerance, and testing collections of LineSegment2D values for a closed outline and for
 * containing a point. IsInsideOf counts how many segments cross a ray segment that ends at the
 * point, and reads inside or outside from whether that count is odd.
 */
using BradeLia.Maths.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// builder for handling 2d vector
    /// </summary>
    internal static class Vector2Math
    {
        /// <summary>
        /// Convert 3d vectors into 2d vectors by removing z component
        /// </summary>
        /// <param name="vector3">3d vector</param>
        internal static Vector2 AsVector2(this Vector3 vector3)
        {
            // Z is dropped without any projection, so (1,2,9) and (1,2,-4) give the same 2D
            // vector.
            return new Vector2(vector3.X, vector3.Y);
        }
        /// <summary>
        /// Convert ValueTuple (double, double) into 2d vectors 
        /// </summary>
        /// <param name="coordinate">By Default (double, double) refer to (x, y)</param>
        internal static Vector2 AsVector2(this (double, double) coordinate)
        {
            // Each double is narrowed to float, so any precision beyond float is lost.
            return new Vector2((float)coordinate.Item1, (float)coordinate.Item2);
        }
        /// <summary>
        /// Check whether two 2d vectors are almost equal
        /// </summary>
        /// <param name="vector">First vector to compare</param>
        /// <param name="other">Second vector to compare</param>
        /// <param name="tolerance">Tolerance default setting is 1e-6</param>
        internal static bool IsAlmostEqualTo(this Vector2 vector, Vector2 other, double tolerance = 1e-6)
        {
            // Each axis is compared on its own against the tolerance, as a box rather than a
            // circle.
            return vector.X.IsAlmostEqualTo(other.X, tolerance) && vector.Y.IsAlmostEqualTo(other.Y, tolerance);
        }
        /// <summary>
        /// Check whether a collection of lines are connected to each other. Meaning there is no open line (one end is not connected) and no overlap line.
        /// </summary>
        /// <param name="lines">lines</param>
        internal static bool IsConnectedPolygon(this IEnumerable<LineSegment2D> lines)
        {
            var verticies = lines.SelectMany(x => x.Verticies);
            // Every entry of Verticies must match exactly two entries of the whole sequence,
            // itself included, within the default tolerance; an empty collection passes because
            // All is true over no elements, and the sequence is re-enumerated for every vertex, so
            // cost grows with the square of the vertex count.
            return verticies.All(x => verticies.Count(v => v.IsAlmostEqualTo(x)) == 2);
        }

        /// <summary>
        /// Check Whether a point is inside of Collection of lines using Ray Tracing Algorithm https://en.wikipedia.org/wiki/Point_in_polygon
        /// </summary>
        /// <param name="point">The point to check</param>
        /// <param name="lines">Collection of lines</param>
        internal static bool IsInsideOf(this Vector2 point, IEnumerable<LineSegment2D> lines)
        {
            if(lines == null || !lines.Any())
            {
                return false;
            }
            // The minimum is taken over both X and Y of every endpoint, so the start point below
            // lies below and to the left of all segments.
            var leftMostX = lines.SelectMany(line => new[] { line.Start.X, line.Start.Y, line.End.X, line.End.Y }).Min();
            // The single-value Vector2 constructor sets both X and Y to this value.
            var rayTracingPoint = new Vector2(leftMostX - 10); // left most point subtract 10 to make sure it's outside of polygon
            var rayTracingLine = new LineSegment2D(rayTracingPoint, point);
            var isIntersecting = lines.Count(x => rayTracingLine.IsIntersecting(x));
            // An odd crossing count means inside and an even one, zero included, means outside:
            // one crossing gives true and two give false.
            return !isIntersecting.IsEven();
        }
    }
}
