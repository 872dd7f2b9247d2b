/*
 * Builds a single straight hanger run from a set of colinear spaceable elements. Create accepts
 * the set only if it holds at least one straight. The private constructor then fits a new grouping
 * line to the connector points lying on the given line, and takes the run's start, end and
 * direction from that fitted line. AddConnectedElements can later add neighbouring elements whose
 * connectors touch that span, slightly lengthened. Equality rests only on a per-instance Guid.
 */
namespace HangerWorksPro.RunSplitting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Numerics;
    using HangerWorksPro.Spacing;
    using BradeLia.Elements;
    using BradeLia.Maths.Geometry;
    using BradeLia.Maths.Vectors;
    using BradeLia.Net.Extensions.System_Classes;
    using BradeLia.Net.Extensions.Primitives;

    /// <summary>
    /// A class containing a <see cref="GroupingLine"/> and the <see cref="IHangerSpaceable"/> components belonging to it.
    /// </summary>
    internal class HangerRun : IHangerRun, IStraightSet
    {
        #region Properties

        /// <summary>
        /// Gets the runElements.
        /// </summary>
        public List<IHangerSpaceable> RunElements { get; private set; }

        /// <summary>
        /// Gets the straights.
        /// </summary>
        public List<IElement_MEP> Straights { get; }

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
        /// Gets the groupingLine.
        /// </summary>
        public GroupingLine GroupingLine { get; private set; }

        /// <summary>
        /// Gets the Id.
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        #endregion

        #region Methods

        /// <summary>
        /// Add elements to this run if they are connected.
        /// </summary>
        /// <param name="hangerSpaceables">.</param>
        public void AddConnectedElements(IEnumerable<IHangerSpaceable> hangerSpaceables)
        {
            // Offset by which the run's line is lengthened at each end, Direction scaled by 3/1152
            // twice, so connectors sitting just past StartCoord or EndCoord still count as
            // touching.
            Vector3 extendStart = this.Direction * (3f / 1152) * 2;
            LineSegment line = new LineSegment(this.StartCoord - extendStart,
                                               this.EndCoord + extendStart);
            // An element qualifies if any one of its connectors lies on the lengthened segment. A
            // single shared end connector is enough.
            var connected = hangerSpaceables.Where(
                                                x => x.Element_MEP.Connectors.Any(
                                                         y =>
                                                             y.Origin.IsOnLine_Segment(line)))
                                            .ToList();
            // Qualifying elements are merged into RunElements through JoinList. StartCoord,
            // EndCoord and GroupingLine are left unchanged.
            this.RunElements.JoinList(connected);
        }

        /// <summary>
        /// Create a new hanger run.
        /// </summary>
        internal static HangerRun Create(
            GroupingLine groupingLine,
            IEnumerable<IHangerSpaceable> colinearElements)
        {
            // Only the straights are checked and later stored as Straights. The fittings stay in
            // colinearElements and still become RunElements.
            var bims = colinearElements.Where(x => Elements.FormTypes.IsStraight(x.Element_MEP.FormType)).ToList();
            if (bims.Count == 0)
            {
                // Callers must handle null, which means the colinear set held fittings only.
                return null;
            }

            return new HangerRun(
                groupingLine,
                colinearElements,
                bims.Select(x => x.Element_MEP).ToList());
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerRun"/> class.
        /// </summary>
        private HangerRun(
            GroupingLine groupingLine,
            IEnumerable<IHangerSpaceable> colinearElements,
            List<IElement_MEP> straights)
        {
            // RunElements holds every colinear element, fittings included.
            this.RunElements = colinearElements.ToList();
            this.Straights = straights;

            // The incoming grouping line is used only to choose connector points. The run's own
            // GroupingLine is built anew below.
            var infLine = groupingLine.AsInfiniteLine();

            var pnts = colinearElements.SelectMany(x => x.Element_MEP.Connectors.Select(y => y.Origin)).ToList();

            // Connectors off the infinite line, for example a branch outlet, are dropped, so they
            // cannot stretch the run sideways.
            var proposedPnts1 = pnts.Where(x => x.IsOnLine_Infinite(infLine)).ToList();
            // Points are ordered along the direction of the first element whose direction is
            // non-zero, or along Vector3.One if there is none. For on-line points at x = 0, 5 and
            // 10, the start becomes 0 and the end 10.
            var proposedPnts2 = proposedPnts1.SortInDirection(colinearElements
                                                                 .FirstOrDefault(ce => !ce.Direction.Equals(Vector3.Zero))?.Direction ??
                                                              Vector3.One).ToList();
            // With no on-line points, both ends fall back to the default Vector3 (zero).
            var newStart = proposedPnts2.FirstOrDefault();
            var newEnd = proposedPnts2.LastOrDefault();

            this.GroupingLine = new GroupingLine(
                newStart,
                newEnd,
                true,
                GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent);

            this.StartCoord = this.GroupingLine.Origin;
            this.EndCoord = this.GroupingLine.End;
            // Direction is recomputed from the fitted ends, so it follows the span actually found.
            this.Direction = this.StartCoord.DirectionTo(this.EndCoord);
        }

        #endregion

        #region Overrides

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj is HangerRun other)
            {
                // Two runs built from the same elements are still unequal, because each instance
                // draws its own Guid.
                return this.Id.Equals(other.Id);
            }

            return false;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            // The hash is derived from Id alone, which keeps it consistent with Equals.
            return 2108858624 + this.Id.GetHashCode();
        }
        #endregion
    }
}
