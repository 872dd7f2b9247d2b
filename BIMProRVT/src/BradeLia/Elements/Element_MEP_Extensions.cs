using BradeLia.Maths.Geometry;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Common.Enumerations;

namespace BradeLia.Elements
{
    /// <summary>
    /// Extension methods that add domain behaviors for implementations of <see cref="IElement_MEP"/>.
    /// Provides helpers for orientation, length validation, distinctness, connectivity and overlap tests.
    /// </summary>
    internal static class Element_MEP_Extensions
    {
        #region PUBLIC API - PROPERTY INFORMATION EXTRACTION

        /// <summary>
        /// Determines whether the element is vertical by checking that ALL connectors have a direction parallel to
        /// <see cref="Vector3.UnitZ"/>.
        /// </summary>
        public static bool IsVertical(this IElement_MEP element)
            => element.IsVertical(Vector3.UnitZ);

        /// <summary>
        /// Determines whether the given MEP element is vertical by evaluating whether all of its connectors
        /// are parallel to <paramref name="verticalDirection"/> within a tolerance of 1/10 degree.
        /// </summary>
        /// <param name="element">The MEP element to evaluate for vertical orientation.</param>
        /// <param name="verticalDirection">The direction considered vertical.</param>
        /// <returns>True if every connector is parallel to <paramref name="verticalDirection"/>; otherwise false.</returns>
        public static bool IsVertical(this IElement_MEP element, Vector3 verticalDirection)
            => element.Connectors.All(x => x.Direction.IsParallelTo(verticalDirection, 0.0017453292519943296));

        /// <summary>
        /// Validates if the element has a length not smaller than <paramref name="minimumValidLength"/> (defaults to 1/32 inch in feet).
        /// Only use this method after extracting properties from a platform.
        /// </summary>
        /// <returns>True if the length is considered valid for the element (not NaN and at least the minimum length).</returns>
        public static bool HasValidLength(this IElement_MEP element, double minimumValidLength = 1.0 / 384)
        {
            // A null element becomes NaN here rather than throwing.
            var length = element?.DistanceBetweenConnectors() ?? double.NaN;
            // NaN never equals NaN, so the first test always passes; the >= test is what rejects
            // NaN.
            return length != double.NaN && length >= minimumValidLength;
        }

        #endregion

        #region PUBLIC API - DOMAIN LOGIC

        /// <summary>
        /// Returns only the distinct elements identified by the Id property of the IElement_MEP interface.
        /// </summary>
        /// <param name="elements">The sequence of elements to reduce to distinct items.</param>
        /// <returns>A sequence containing one representative element per distinct Id.</returns>
        public static IEnumerable<IElement_MEP> Distinct(this IEnumerable<IElement_MEP> elements) => elements.GroupBy(x => x.Id).Select(x => x.FirstOrDefault());

        /// <summary>
        /// Detects if this MEP element and <paramref name="last"/> become connected by a connected member on their connectors.
        /// </summary>
        /// <param name="last">The element to compare against.</param>
        /// <returns>True if any connector on this element indicates a connection to <paramref name="last"/>.</returns>
        public static bool IsConnectedTo(this IElement_MEP first, IElement_MEP last) => first.Connectors.Any(x => !string.IsNullOrWhiteSpace(x.ConnectedId) && x.ConnectedId == last.Id);

        /// <summary>
        /// Detects whether this element's connectors are aligned and close to another element's connectors by comparing origins and orientation.
        /// </summary>
        /// <param name="first">The first MEP element.</param>
        /// <param name="last">The second MEP element to compare against.</param>
        /// <param name="offsetTolerance">The maximum allowed positional offset between connector origins.</param>
        /// <param name="rotationTolerance">The maximum allowed angular deviation between corresponding connector directions.</param>
        /// <returns>True if any connector on this element is almost aligned with any connector on <paramref name="last"/>; otherwise false.</returns>
        public static bool IsAlmostConnectedTo(this IElement_MEP first, IElement_MEP last, Length offsetTolerance = null, Angle rotationTolerance = null)
        {
            // Only the offset tolerance gets a default here; a null rotation tolerance goes on to
            // IsParallelTo as it is.
            var tolerance = offsetTolerance ?? Length.OneThirtySecondInch;
            // Every pair of connectors is tested, so the cost grows with the product of the two
            // connector counts.
            return first.Connectors.Any(
                x => last.Connectors.Any(
                    y =>
                        y.Direction.IsParallelTo(x.Direction, rotationTolerance) &&
                        y.Origin.IsAlmostEqualTo_Point(x.Origin, tolerance[tolerance.Units])));
        }

        /// <summary>
        /// Checks whether this element's used portion along <paramref name="runDirection"/> overlaps with another element's used portion along the same direction within tolerances.
        /// Uses the extreme outer connectors along the specified direction to determine the extends of the element for comparison
        /// </summary>
        /// <param name="first">The first MEP element.</param>
        /// <param name="last">The second MEP element.</param>
        /// <param name="runDirection">The axial direction used to compute overlap (for example, <see cref="Vector3.UnitZ"/> for vertical alignments).</param>
        /// <param name="offsetTolerance">The positional tolerance applied when comparing connector origins.</param>
        /// <param name="rotationTolerance">The angular tolerance allowed between connector directions.</param>
        /// <returns>True when the elements overlap in the specified run direction; otherwise false. Also returns false if extreme connectors could not be determined.</returns>
        public static bool IsOverlapping(this IElement_MEP first, IElement_MEP last, Vector3 runDirection, Length offsetTolerance = null, Angle rotationTolerance = null)
        {
            var angleTol = rotationTolerance ?? new Angle("1 deg");
            var offsetTol = offsetTolerance ?? new Length("1/32''");

            var firstOuterConnectors = first.GetOuterConnectorsInDirection(runDirection, angleTol);
            var lastOuterConnectors = last.GetOuterConnectorsInDirection(runDirection, angleTol);

            // Both elements need two outer connectors along the run direction; otherwise they are
            // reported as not overlapping.
            if (firstOuterConnectors.Count != 2 || lastOuterConnectors.Count != 2) return false;

            var check = GroupingLine.Check.Adjacent | GroupingLine.Check.Colinear;
            // Both the adjacency and the colinearity tests use the offset tolerance converted to
            // decimal feet.
            var groupingLineOptions = new GroupingLineOptions()
            {
                AdjacencyTolerance = (float)offsetTol[LengthUnits.DecimalFeet],
                ColinearTolerance = (float)offsetTol[LengthUnits.DecimalFeet],
                ParallelTolerance = angleTol
            };
            var firstElementLine = GroupingLineExtensions.ToGroupingLineBound(firstOuterConnectors[0].Origin, firstOuterConnectors[1].Origin, check, groupingLineOptions);
            var lastElementLine = GroupingLineExtensions.ToGroupingLineBound(lastOuterConnectors[0].Origin, lastOuterConnectors[1].Origin, check, groupingLineOptions);

            // Overlap is decided by the equality operator of the grouping lines under the adjacent
            // and colinear checks.
            return firstElementLine == lastElementLine;
        }

        #endregion


    }
}
