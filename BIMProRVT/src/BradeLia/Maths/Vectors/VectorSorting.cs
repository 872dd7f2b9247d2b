/*
 * Orders points, or items that carry a point, along a direction. It sorts either by plain distance
 * from a reference point or by signed distance, which puts points behind the reference first.
 * Every ordering uses ScalarFunctions distances and LINQ OrderBy, which is stable, so equal keys
 * keep their input order. The generic SortInDirection pairs each item with its coordinate, sorts
 * the pairs from the first coordinate, then unwraps the items.
 */
using BradeLia.Maths.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace BradeLia.Maths.Vectors
{
    /// <summary>
    /// Builder for sorting vector by its property
    /// </summary>
    internal static class VectorSorting
    {
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point
        /// </summary>
        /// <param name="xyzs">input collection of vectors</param>
        /// <param name="direction">Direction</param>
        /// <returns>collection of vectors List format, sorted in the direction using signed distance</returns>
        internal static List<Vector3> SortPointsOnLine(this IEnumerable<Vector3> xyzs, Vector3 direction)
        {
            // The first point is the reference, so its key is zero and points behind it along
            // direction get negative keys and come first; an empty input gives the default vector
            // as reference and an empty list.
            return xyzs.FirstOrDefault().SortPointsByDistanceTo_Signed(direction, xyzs);
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point
        /// </summary>
        /// <param name="xyz">input vector</param>
        /// <param name="line">Infinite line</param>
        /// <param name="others">A collection of Input Vectors in Any Direction</param>
        /// <returns>collection of vectors List format, sorted in the direction using distance</returns>
        internal static List<Vector3> SortPointsByDistanceTo(this Vector3 xyz,
                                                             InfiniteLine line,
                                                             IEnumerable<Vector3> others)
        {
            // Only the line's direction is used; its origin plays no part, because distances are
            // measured along a line built at xyz.
            return xyz.SortPointsByDistanceTo(line.Direction, others);
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point (does not include directionxyz)
        /// </summary>
        /// <param name="xyz">input vector</param>
        /// <param name="others">A collection of Input Vectors in All Direction</param>
        /// <returns>collection of vectors List format, sorted in the direction using distance</returns>
        internal static List<Vector3> SortPointsByDistanceTo(this Vector3 xyz,
                                                             IEnumerable<Vector3> others)
        {
            // The key is plain 3D distance from xyz, nearest first, so points on opposite sides of
            // xyz are mixed by how far away they are.
            return others.OrderBy(x => xyz.DistanceTo(x)).ToList();
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point
        /// </summary>
        /// <param name="xyz">input vector</param>
        /// <param name="direction">direction</param>
        /// <param name="others">others</param>
        /// <returns>collection of vectors List format, sorted in the direction using distance</returns>
        internal static List<Vector3> SortPointsByDistanceTo(this Vector3 xyz,
                                                             Vector3 direction,
                                                             IEnumerable<Vector3> others)
        {
            // Unsigned distances along direction mix the two sides: with xyz at 0 and others at
            // -3, 1 and 2 along direction, the order is 1, 2, -3.
            return others.OrderBy(x => xyz.DistanceTo(x, direction)).ToList();
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point using signed distance
        /// </summary>
        /// <param name="xyz">input vector</param>
        /// <param name="line">infinite line</param>
        /// <param name="others">others</param>
        /// <returns>collection of vectors List format, sorted in the direction using signed distance</returns>
        internal static List<Vector3> SortPointsByDistanceTo_Signed(this Vector3 xyz,
                                                                    InfiniteLine line,
                                                                    IEnumerable<Vector3> others)
        {
            return xyz.SortPointsByDistanceTo_Signed(line.Direction, others);
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point using signed distance
        /// </summary>
        /// <param name="xyz">input vector</param>
        /// <param name="direction">direction</param>
        /// <param name="others">others</param>
        /// <returns>collection of vectors List format, sorted in the direction using signed distance</returns>
        internal static List<Vector3> SortPointsByDistanceTo_Signed(this Vector3 xyz,
                                                                    Vector3 direction,
                                                                    IEnumerable<Vector3> others)
        {
            // Signed distances put those same points in order -3, 1, 2, the order in which they
            // lie along the direction.
            return others.OrderBy(x => xyz.DistanceTo_Signed(x, direction)).ToList();
        }

        /// <summary>
        /// Sort a collection of Input Elements In Direction Of Point
        /// </summary>
        /// <param name="elements">A collection of Input Elements in Any Direction</param>
        /// <param name="direction">Direction</param>
        /// <param name="getXyzCooridinate">Function to get the coordinate of an element</param>
        /// <returns>collection of vectors IEnumerable format, sorted in the direction</returns>
        internal static IEnumerable<T> SortInDirection<T>(this IEnumerable<T> elements, Vector3 direction, Func<T, Vector3> getXyzCooridinate)
        {
            // A null collection gives an empty list rather than an exception.
            if (elements == null)
            {
                return new List<T>();
            }
            // A zero direction leaves no axis to sort on, so the input comes back in its own
            // order.
            if (direction == Vector3.Zero)
            {
                return elements;
            }

            // For a reference type, a null item gets Vector3.Zero as its coordinate and the
            // selector is never called for it; the pairs are then sorted by the tuple overload and
            // unwrapped back to items.
            return elements?.Select(x => (item: x, xyzCoord: x == null ? Vector3.Zero : getXyzCooridinate(x)))
                            .SortInDirection(direction)
                            .Select(x => x.item);
        }

        /// <summary>
        /// Sort a collection of Input Coordinate Tuples In Direction Of Point (ignore xyzCooridinate on Value!=null )
        /// </summary>
        /// <param name="coordinateTuples">A collection of Input Coordinate Tuples in Any Direction</param>
        /// <param name="direction">Direction</param>
        /// <returns>collection of vectors IEnumerable format, sorted in the direction</returns>
        internal static IEnumerable<(T item,Vector3 xyzCoord)> SortInDirection<T>(this IEnumerable<(T item, Vector3 xyzCoord)> coordinateTuples, Vector3 direction)
        {
            // Null or empty input returns a new empty list.
            if (coordinateTuples == null || !coordinateTuples.Any())
            {
                return new List<(T item, Vector3 xyzCoord)>();
            }
            if (direction == Vector3.Zero)
            {
                return coordinateTuples;
            }

            // The first tuple's coordinate is the reference, so each item's key is its signed
            // distance from that point along direction.
            Vector3 referencePoint = coordinateTuples.Select(x => x.xyzCoord).FirstOrDefault();
            return coordinateTuples.OrderBy(x =>referencePoint.DistanceTo_Signed(x.xyzCoord, direction)).ToList();
        }
        /// <summary>
        /// Sort a collection of Input Vectors In Direction Of Point
        /// </summary>
        /// <param name="coordinates">A collection of Input Vectors in All Direction</param>
        /// <param name="direction">Direction</param>
        /// <returns>collection of vectors IEnumerable format, sorted in the direction</returns>
        internal static IEnumerable<Vector3> SortInDirection(this IEnumerable<Vector3> coordinates, Vector3 direction)
        {
            // The identity selector makes each point serve as its own coordinate.
            return coordinates.SortInDirection(direction, x => x);
        }
    }
}
