namespace HangerWorksPro.RunSplitting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using HangerWorksPro.Spacing;
    using BradeLia.Elements;
    using BradeLia.Maths;
    using BradeLia.Maths.Geometry;
    using BradeLia.Maths.Vectors;

    /// <summary>
    /// A class gathering the <see cref="HangerRun"/> elements
    /// </summary>
    internal class HangerRackRun : IHangerRun, IStraightSet
    {
        #region Properties

        /// <summary>
        /// Gets the runElements.
        /// </summary>
        public List<IHangerSpaceable> RunElements { get; private set; }

        /// <summary>
        /// Gets the startCoord.
        /// </summary>
        public Vector3 StartCoord { get; private set; }

        /// <summary>
        /// Gets the endCoord.
        /// </summary>
        public Vector3 EndCoord { get; private set; }

        /// <summary>
        /// Gets the direction.
        /// </summary>
        public Vector3 Direction { get; }

        /// <summary>
        /// Gets straights.
        /// </summary>
        public List<IElement_MEP> Straights { get; }

        /// <summary>
        /// Gets the groupingLine.
        /// </summary>
        public GroupingLine GroupingLine { get; private set; }

        /// <summary>
        /// Gets the parallel hanger runs belonging to this <see cref="HangerRackRun"/>.
        /// </summary>
        internal List<HangerRun> ParallelRuns { get; private set; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerRackRun"/> class.
        /// </summary>
        public HangerRackRun(
            HangerRun hangerRun,
            bool isByOuter,
            double maxOuterDistance)
            : this(new List<HangerRun> { hangerRun }, hangerRun.Direction, isByOuter, maxOuterDistance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerRackRun"/> class.
        /// </summary>
        /// <param name="hangerRuns">List of hanger runs to group.</param>
        /// <param name="isByOuter">Is the measurement starting from the outer tube(True) or center(False).</param>
        /// <param name="maxOuterDistance">Maximum outer distance between each hanger run to sets.</param>
        public HangerRackRun(
            List<HangerRun> hangerRuns,
            bool isByOuter,
            double maxOuterDistance)
            : this(
                hangerRuns,
                hangerRuns.FirstOrDefault(x => x is { Direction: { } }).Direction,
                isByOuter,
                maxOuterDistance)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerRackRun"/> class.
        /// </summary>
        /// <param name="hangerRuns">List of hanger runs to group.</param>
        /// <param name="direction">Measuring direction of the outer distance.</param>
        /// <param name="isByOuter">Is the measurement starting from the outer tube(True) or center(False).</param>
        /// <param name="maxOuterDistance">Maximum outer distance between each hanger run to sets.</param>
        public HangerRackRun(
            List<HangerRun> hangerRuns,
            Vector3 direction,
            bool isByOuter,
            double maxOuterDistance)
        {
            // The list passed in is kept by reference, so later changes to it show up in
            // ParallelRuns.
            this.ParallelRuns = hangerRuns;
            this.Direction = direction;
            // Distinct drops elements shared by neighbouring runs, such as a common fitting, so
            // each appears once.
            this.RunElements = hangerRuns.SelectMany(x => x.RunElements).Distinct().ToList();
            this.Straights = hangerRuns.SelectMany(x => x.Straights).Distinct().ToList();

            // Sort runs by start coords
            var sortedStarts = hangerRuns.Select(x => x.StartCoord).SortInDirection(direction).ToList();

            // Sort runs by end coords
            var sortedEnds = hangerRuns.Select(x => x.EndCoord).SortInDirection(direction).ToList();

            // With an empty list FirstOrDefault gives Vector3.Zero, so the run would collapse onto
            // the origin.
            Vector3 firstStart = sortedStarts.FirstOrDefault();
            // The furthest start still within maxOuterDistance of the first start along the
            // direction; with the default double.MaxValue this is the last start.
            var proposedLastStart =
                sortedStarts.LastOrDefault(p => firstStart.DistanceTo(p, direction).IsLessThanEqualTo((float)maxOuterDistance));

            // Mirrors the start search from the far end: the earliest end within maxOuterDistance
            // of the last end.
            Vector3 lastEnd = sortedEnds.LastOrDefault();
            var proposedFirstEnd =
                sortedEnds.FirstOrDefault(p => lastEnd.DistanceTo(p, direction).IsLessThanEqualTo((float)maxOuterDistance));

            // By outer measure the extreme points are used; by centre measure an extreme that sits
            // on an elbow is swapped for the inner candidate.
            Vector3 newStart = getEdgePoint(firstStart, proposedLastStart, isByOuter);
            Vector3 newEnd = getEdgePoint(lastEnd, proposedFirstEnd, isByOuter);

            // Create an infinite line to cast the edge points onto
            var infLine = this.getMidwayLine(hangerRuns);

            // Create a group line from the first start and last end
            this.GroupingLine = new GroupingLine(
                newStart.ProjectOnto(infLine),
                newEnd.ProjectOnto(infLine),
                true,
                GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent);

            // Assign the new start/end/direction
            this.StartCoord = this.GroupingLine.Origin;
            this.EndCoord = this.GroupingLine.End;
            // Direction is recomputed from the projected endpoints, replacing the one passed in,
            // which was only used for sorting.
            this.Direction = this.StartCoord.DirectionTo(this.EndCoord);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the opposite point when the proposed edge point lies on an elbow's start or end,
        /// otherwise the proposed point.
        /// </summary>
        private Vector3 getEdgePoint(
            Vector3 proposedPoint,
            Vector3 oppositePoint,
            bool isByOuter)
        {
            if (isByOuter)
            {
                // if we are measuring via outer distance, just return the proposed point.
                return proposedPoint;
            }

            // Only elbows matter here; other fittings at an edge point leave it unchanged.
            var elbows = this.RunElements
                             .Where(runElement => runElement.OffsetFormType == OffsetFormType.Elbow)
                             .ToList();

            foreach (var hangerSpaceable in elbows)
            {
                if (hangerSpaceable.Start.IsAlmostEqualTo_Point(proposedPoint)
                 || hangerSpaceable.End.IsAlmostEqualTo_Point(proposedPoint))
                {
                    return oppositePoint;
                }
            }

            return proposedPoint;
        }

        private InfiniteLine getMidwayLine(List<HangerRun> hangerRuns)
        {
            // Horizontal perpendicular to the run; for a vertical run the cross product with UnitZ
            // is zero and the sort has no meaningful axis.
            var perp = VectorFunctions.CrossProduct(this.Direction, Vector3.UnitZ);
            List<Vector3> firstStarts =
                hangerRuns.Select(x => x.StartCoord).SortInDirection(perp).ToList();

            var tmpFirstStart = firstStarts.FirstOrDefault();
            var proposedLastStart = firstStarts.LastOrDefault();
            // Centre line between the outermost runs, e.g. runs 0 and 2 feet apart sideways give a
            // line 1 foot from each.
            return new InfiniteLine(tmpFirstStart + ((proposedLastStart - tmpFirstStart)/2), this.Direction);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is HangerRackRun other)
            {
                return this.Id.Equals(other.Id);
            }

            return false;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // Hash uses only Id, matching Equals, so two racks built from the same runs are still
            // distinct keys.
            return 2108858624 + this.Id.GetHashCode();
        }

        #endregion
    }
}
