using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using System.Collections.Generic;
using System.Linq;

using System;
using System.Numerics;

namespace BradeLia.Elements
{
    /// <summary>
    /// Helper extensions for connectors on MEP elements and collections of IConnectors.
    /// Provides fast counts, distance calculations, and directional extraction of outer connectors.
    /// </summary>
    internal static class Connectors
    {
        #region IELEMENT_MEP EXTENSIONS

        /// <summary>
        /// Calculates the straight-line distance between the first two connectors of an MEP element.
        /// Returns NaN when the element or required connectors are not available.
        /// </summary>
        /// <param name="element">The MEP element to evaluate.</param>
        /// <returns>The distance between the first two connectors or NaN on invalid input.</returns>
        internal static double DistanceBetweenConnectors(this IElement_MEP element)
        {
            // With fewer than two connectors this returns NaN; a null element also gives a count
            // of 0 and reaches this NaN.
            if (ConnectorCount(element) < 2) return double.NaN;

            return element.Connectors[0].Origin.DistanceTo(element.Connectors[1].Origin);
        }

        /// <summary>
        /// Returns the number of connectors on the MEP element, or 0 when connectors are null or the element is null.
        /// </summary>
        /// <param name="element">The MEP element to count connectors for.</param>
        /// <returns>The number of connectors (0 if unavailable).</returns>
        internal static int ConnectorCount(this IElement_MEP element) => element?.Connectors?.Count ?? 0;

        #endregion

        #region I-CONNECTOR LIST EXTENSIONS

        /// <summary>
        /// Returns the outer connectors of the MEP element along the provided main direction within an angle tolerance.
        /// </summary>
        /// <param name="element">The MEP element to query for connectors.</param>
        /// <param name="mainDirection">The direction used to identify outer connectors (use Vector3.UnitZ for vertical elements).</param>
        /// <param name="angleTolerance">Angular tolerance used when matching connector directions (defaults to 1 degree).</param>
        /// <returns>A list of up to two connectors representing the extremes along the specified direction.</returns>
        internal static List<IConnector> GetOuterConnectorsInDirection(this IElement_MEP element, Vector3 mainDirection, Angle angleTolerance = null)
        {
            // When no tolerance is given, it defaults to 1 degree.
            var tolerance = angleTolerance ?? new Angle(1, AngleUnits.Degrees);

            // Only connectors parallel to the direction count; IsParallelTo is expected to accept
            // opposite facing ends too.
            var connectorsAtDirection = element.Connectors.Where(x => x.Direction.IsParallelTo(mainDirection, tolerance)).ToList();
            switch (connectorsAtDirection.Count)
            {
                case 0:
                    return new List<IConnector>();
                case 1:
                    return new List<IConnector> { connectorsAtDirection[0] };
                // With exactly two matches no sort is done, so their order follows the connector
                // list, not the direction.
                case 2:
                    return new List<IConnector> { connectorsAtDirection.FirstOrDefault(), connectorsAtDirection.LastOrDefault() };
            }

            // With three or more, the two extremes along the direction are returned, first the
            // lowest.
            var sorted = connectorsAtDirection.SortInDirection(mainDirection, x => x.Origin).ToList();
            return new List<IConnector>
            {
                sorted.FirstOrDefault(),
                sorted.LastOrDefault()
            };
        }



        #endregion


    }
}
