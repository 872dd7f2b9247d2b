/*
 * Geometric tests on line segments used by the traversal: collinearity within an angle tolerance
 * and endpoint closeness within a distance.
 */
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;

using System;

namespace BradeLia.Traversal
{
    internal static class TraverseExtensions
    {
        public static bool IsAlmostConnected(this LineSegment mepLine, LineSegment otherMepLine, double offsetTolerance, double angleTolerance)
        {
            // The receiver serves as the run line for the other segment, and both tests must pass.
            return otherMepLine.IsOnRunLine(mepLine, angleTolerance) && otherMepLine.IsNearbyRunLine(mepLine, offsetTolerance);
        }

        public static bool IsOnRunLine(this LineSegment mepLine, LineSegment runLine, double tolerance)
        {
            // Requiring the vector between the two starts to be parallel as well makes the
            // segments collinear, not merely parallel.
            var vector = runLine.Start - mepLine.Start;
            return mepLine.Direction.IsParallelTo(runLine.Direction, tolerance) && mepLine.Direction.IsParallelTo(vector, tolerance);
        }

        internal static bool IsNearbyRunLine(this LineSegment mepLine, LineSegment runLine, double tolerance)
        {
            var mepLineStart = mepLine.Start;
            var mepLineEnd = mepLine.End;
            var runLineStart = runLine.Start;
            var runLineEnd = runLine.End;

            var distanceStartToStart = mepLineStart.DistanceTo(runLineStart);
            var distanceStartToEnd = mepLineStart.DistanceTo(runLineEnd);
            var distanceEndToStart = mepLineEnd.DistanceTo(runLineStart);
            var distanceEndToEnd = mepLineEnd.DistanceTo(runLineEnd);

            var distanceMinimum1 = Math.Min(distanceStartToStart, distanceStartToEnd);
            var distanceMinimum2 = Math.Min(distanceEndToStart, distanceEndToEnd);
            var distanceMinimum = Math.Min(distanceMinimum1, distanceMinimum2);

            // For example, segments ending at (0,0,0) and starting at (0.01,0,0) with tolerance
            // 0.0208 give a minimum of 0.01, so they count as near.
            return distanceMinimum <= tolerance;
        }
    }
}
