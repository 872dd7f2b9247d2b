/*
 * Merges StraightSet runs into one rack along a shared direction. The main constructor gathers
 * their straights without duplicate Ids and derives two lines from the sets' sorted start and end
 * coordinates. It then projects every set's OLetCoords onto PlacementLine. ExtractSet rebuilds a
 * smaller rack from chosen elements.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.Hangers
{
    internal class StraightRackSet : IStraightSet
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public List<Element> Straights { get; set; } = new List<Element>();
        public XYZ Direction { get; set; }
        public Line PlacementLine { get; set; }
        public List<XYZ> OLetCoords { get; set; } = new List<XYZ>();
        internal Line TotalLengthLine { get; set; }
        internal List<StraightSet> StraightSets { get; set; } = new List<StraightSet>();

        public StraightRackSet(StraightSet straightSet) : this(new List<StraightSet>() { straightSet }, straightSet.Direction)
        {

        }

        /// <summary>
        /// Direction comes from the first set; an empty list gives a null direction.
        /// </summary>
        public StraightRackSet(List<StraightSet> straightSets) : this(straightSets, straightSets.FirstOrDefault()?.Direction)
        {

        }

        public StraightRackSet(List<StraightSet> straightSets, XYZ direction)
        {
            StraightSets = straightSets;

            Direction = direction;

            // Grouping by Id keeps the first element seen for each Id, so a straight shared by two
            // sets appears once.
            var allStraights = straightSets
                .SelectMany(x => x.Straights)
                .GroupBy(x => x.Id)
                .Select(x => x.FirstOrDefault());

            Straights = allStraights.ToList();

            var groupingLines = straightSets
                .GroupBy(x => x.GroupingLine)
                .ToList();

            var sortedStartPoints = straightSets.Select(x => x.StartCoord).ToList().SortPointsInDirection(Direction);
            var sortedEndPoints = straightSets.Select(x => x.EndCoord).ToList().SortPointsInDirection(Direction);

            // Reading the sorted order as running along Direction, these are the earliest start,
            // the latest end, the latest start and the earliest end.
            XYZ startOfFirstStrap = sortedStartPoints.FirstOrDefault();
            XYZ startOfLastStrap = sortedEndPoints.LastOrDefault();
            XYZ endOfFirstStrap = sortedStartPoints.LastOrDefault();
            XYZ endOfLastStrap = sortedEndPoints.FirstOrDefault();

            var unboundLine = Line.CreateUnbound(endOfFirstStrap, Direction);

            // Both lines are projected onto the unbound line through the latest start. For sets
            // along X from 0 to 10 and from 2 to 12, TotalLengthLine runs 2 to 10 and
            // PlacementLine runs 0 to 12.
            TotalLengthLine = Line.CreateBound(endOfFirstStrap.ProjectOnto(unboundLine), endOfLastStrap.ProjectOnto(unboundLine));

            PlacementLine = Line.CreateBound(startOfFirstStrap.ProjectOnto(unboundLine), startOfLastStrap.ProjectOnto(unboundLine));

            foreach (var straightSet in straightSets)
            {
                foreach (var straightSetCoord in straightSet.OLetCoords)
                {
                    // Projecting onto the bound PlacementLine gives the nearest point on that
                    // segment, so coordinates beyond it land on an end.
                    var _projectedOLetCoord = PlacementLine.Project(straightSetCoord).XYZPoint;

                    // IsAlmostEqualTo uses Revit's tolerance, so olets at the same station in two
                    // sets yield one coordinate, the first one kept.
                    if (!OLetCoords.Any(p => p.IsAlmostEqualTo(_projectedOLetCoord)))
                    {
                        OLetCoords.Add(_projectedOLetCoord);
                    }
                }
            }
        }

        public List<Element> GetStraightsAtCoordinate(XYZ coord)
        {
            return Straights.GetStraightsAtCoordinate(coord).ToList();
        }

        /// <summary>
        /// Each existing set keeps those given elements whose Id it holds, as a new StraightSet in
        /// its direction. Sets with no match are dropped, and an element held by two sets goes into
        /// both. The result keeps this Direction but gets a new Id.
        /// </summary>
        internal StraightRackSet ExtractSet(List<Element> elements)
        {
            List<StraightSet> straightSets = new List<StraightSet>();

            foreach (var straightSet in StraightSets)
            {
                HashSet<ElementId> _existingStraightSetIds = new HashSet<ElementId>(straightSet.Straights.Select(p => p.Id));

                // Get any element that exists in elems but also exists in a straightSet
                var _matchingElems = elements.Where(p => _existingStraightSetIds.Contains(p.Id)).ToList();

                if (_matchingElems.Count > 0)
                {
                    var _newStraightSet = new StraightSet(straightSet.Direction, _matchingElems);

                    straightSets.Add(_newStraightSet);
                }
            }

            return new StraightRackSet(straightSets, Direction);
        }

        /// <summary>
        /// Equality is by the per-instance Id alone, so two racks built from the same sets are
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var casted = obj as StraightRackSet;
            if (casted != null)
            {
                return Id.Equals(casted.Id);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return 2108858624 + Id.GetHashCode();
        }
    }
}
