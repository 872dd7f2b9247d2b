/*
 * Turns a list of straight elements into a directed run: elements with no location line are
 * dropped and the rest are sorted by line origin along Direction. StartCoord and EndCoord are the
 * extreme end points of all those lines, and PlacementLine and GroupingLine are built between
 * them. StraightRackSet reads these to merge runs.
 */
using Autodesk.Revit.DB;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Vectors;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.Hangers
{
    internal class StraightSet : IStraightSet
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public List<Element> Straights { get; set; } = new List<Element>();
        public List<XYZ> OLetCoords { get; set; } = new List<XYZ>();
        public XYZ Direction { get; set; }
        internal XYZ StartCoord { get; private set; }
        internal XYZ EndCoord { get; private set; }

        public Line PlacementLine { get; private set; }

        internal GroupingLine GroupingLine { get; private set; }

        private List<XYZ> _sortedEndPoints;

        private StraightSet()
        {

        }

        /// <summary>
        /// Needs at least one element with a location line; with none, StartCoord and EndCoord are
        /// null and Line.CreateBound throws.
        /// </summary>
        public StraightSet(XYZ direction, List<Element> elements) : this()
        {
            Direction = direction;

            // Sort by the centers
            Straights = elements
                .Where(x => x.GetLocationCurveLine() != null)
                .SortInDirection(Direction.AsVector3(), x =>
                x.GetLocationCurveLine().Origin.AsVector3())
                .ToList();

            // Find the start and end coordinates based on distances from the endpoints in the vector directions
            _sortedEndPoints = (Straights
                .Select(x => x.GetLocationCurveLine())
                .SelectMany(x => new List<XYZ>() { x.GetEndPoint(0), x.GetEndPoint(1) })
                .ToList())
                .SortPointsInDirection(Direction.GetNearestParallelDirection(new XYZ(1, 1, 1)));

            // Both end points of every line are pooled before sorting, so the run reaches its
            // outermost points however each line was drawn.
            StartCoord = _sortedEndPoints.FirstOrDefault();
            EndCoord = _sortedEndPoints.LastOrDefault();

            PlacementLine = Line.CreateBound(StartCoord, EndCoord);

            // The Parallel and Adjacent checks are combined into one flags value.
            GroupingLine = new GroupingLine(
                StartCoord.AsVector3(),
                EndCoord.AsVector3(),
                true,
                GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent);
        }

        public List<Element> GetStraightsAtCoordinate(XYZ coord)
        {
            return Straights.GetStraightsAtCoordinate(coord).ToList();
        }

        /// <summary>
        /// Equality is by a Guid made per instance, so sets built from the same elements are
        /// unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var casted = obj as StraightSet;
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
