/*
 * Groups straight Revit elements into runs, and parallel runs into racks. Elements are grouped by
 * the line they lie on, and each group is split wherever its pieces are not joined in a
 * connectivity graph built around them. Each connected piece is sorted along its line to form a
 * StraightSet. For racks, parallel and adjacent StraightSets are ordered across their direction
 * and cut wherever spacing passes the rule's offsets or overall width, and groups with too few
 * runs fall back to single-run racks. SplitIntoConnectedSets builds a fresh pool and graph on
 * every call, so no state carries over between calls.
 */
using Autodesk.Revit.DB;
using Elements;
using ObroLix.HELPERS.Creation;
using ObroLix.Hangers;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS.Extensions
{
    internal static class ElementCollectionExtensions
    {
        /// <summary>
        /// Keeps only the Revit element of each traversable and reuses the Element overload, so
        /// both overloads produce the same sets.
        /// </summary>
        public static List<StraightSet> GetStraightSets(this IEnumerable<ITraversable_Revit> straights)
        {
            return straights.Select(x => x.Element).GetStraightSets();
        }
        public static List<StraightSet> GetStraightSets(this IEnumerable<Element> straights)
        {
            // Only the collinear tolerance is set here, so the parallel check uses whatever
            // default GroupingLineOptions carries.
            GroupingLineOptions _groupingLineOptions = new()
            { 
                ColinearTolerance = 0.000001f,
            };

            var _groupByLines = straights.GroupByCollinearLine(_groupingLineOptions);

            // Each collinear group first becomes one StraightSet that uses the group line's
            // direction. SplitIntoConnectedSets then breaks it into one set per connected piece,
            // so two pipes on the same line with a gap between them end up in separate sets.
            return _groupByLines.Select(x => new StraightSet(x.Key.Direction.AsXYZ(), x.Value))
                                                              .SelectMany(x => SplitIntoConnectedSets(x)).ToList();
        }
        public static List<StraightRackSet> GetRackStraightSets(this List<ITraversable_Revit> straights, ParallelRunGroupingRule groupingRule)
        {
            return straights.OfType<BIMProElement_Revit>()
                     .Select(x => x.Element).ToList()
                     .GetRackStraightSets(groupingRule);
        }
        /// <summary>
        /// Same pipeline as GetStraightSets, except that the rule's angle tolerance also sets how
        /// far apart directions may be and still count as parallel, before the sets are grouped
        /// into racks.
        /// </summary>
        public static List<StraightRackSet> GetRackStraightSets(this List<Element> straights, ParallelRunGroupingRule groupingRule)
        {
            GroupingLineOptions _groupingLineOptions = new()
            {
                ParallelTolerance = groupingRule.AngleTolerance,
                ColinearTolerance = 0.000001f
            };

            var _groupByLines = straights.GroupByCollinearLine(_groupingLineOptions);

            List<StraightSet> _straightSetSplits = _groupByLines.Select(x => new StraightSet(x.Key.Direction.AsXYZ(), x.Value))
                                                               .SelectMany(x => SplitIntoConnectedSets(x)).ToList();

            // GroupIntoRackSets returns null for empty input, which becomes an empty list here, so
            // callers never receive null.
            return _straightSetSplits.GroupIntoRackSets(groupingRule)?.ToList() ?? new List<StraightRackSet>();
        }

        /// <summary>
        /// Group straight revit elements by collinear lines
        /// </summary>
        /// <param name="straights"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        internal static Dictionary<GroupingLine, List<Element>> GroupByCollinearLine(this IEnumerable<Element> straights, GroupingLineOptions options = null)
        {
            // A null input returns null rather than an empty dictionary.
            if (straights == null)
                return null;

            // Elements whose location curve is not a line are dropped. Groups are keyed by
            // GroupingLine, so whether two lines fall into one group is decided by that type's
            // equality under the Parallel and Colinear checks.
            return straights.Select(x => (x, line: x.GetLocationCurveLine())).Where(x => x.line != null).GroupBy(x => x.line.ToGroupingLine(GroupingLine.Check.Parallel | GroupingLine.Check.Colinear, options))
                                                         .ToDictionary(x => x.Key, y => y.Select(x => x.x).ToList());
        }
        /// <summary>
        /// Group straight BIMProElement_Revit elements by collinear lines
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="elementPool"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        internal static Dictionary<GroupingLine, List<BIMProElement_Revit>> GroupByCollinearLine(this IEnumerable<BIMProElement_Revit> elements, BIMProElementPool elementPool, bool includeOlets = false, GroupingLineOptions options = null)
        {
            // Starts empty so that an exception below still returns an empty dictionary rather
            // than null.
            Dictionary<GroupingLine, List<BIMProElement_Revit>> groupingLinesResults = new();

            try
            {
                groupingLinesResults = Elements.BIMProElementExtensions.GroupByCollinearLine(elements, elementPool, includeOlets, options)
                        .ToDictionary(p => p.Key,
                                      p => p.Value.OfType<BIMProElement_Revit>().ToList());
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, and the caller gets the empty dictionary.
                Log.Instance.Error(e);
            }


            return groupingLinesResults;
        }

        /// <summary>
        /// Splits straight set into into connected groups, with adjacency determined by the Revit element boundaries.
        /// Ignores olets, only includes straights.
        /// 
        /// Applies to both full group and iteratively if the group has multiple run's.
        /// </summary>
        /// <param name="straightSet"></param>
        /// <returns></returns>
        internal static List<StraightSet> SplitIntoConnectedSets(this StraightSet straightSet)
        {
            // An empty set returns null, while a set without a document returns an empty list.
            if (straightSet.Straights.Count < 1)
                return null;

            Autodesk.Revit.DB.Document revitDoc = (straightSet.Straights.FirstOrDefault()?.Document);
            
            if (revitDoc == null)
                return new();

            var _collectedSets = new List<StraightSet>();
            var _bBox = straightSet.Straights.GetElementsBBox();
            // The combined box of the straights is grown by 5 so that elements sitting just past
            // the straights' ends also fall inside it and take part in the graph.
            _bBox = _bBox.GetEnlargedBBox(5d);

            var _elements = ElementSelections.GetElements(straightSet.Straights.FirstOrDefault().Document, _bBox);
            BIMProElementPool _traversablePool = new(revitDoc);
            var _itemsForTraversal = _elements.Select(p => _traversablePool[p]).Where(p => p != null).ToList();
            // Keeps only connectors whose connected-owner id is blank, meaning connectors with no
            // recorded partner. These are passed to the traversal calls along with the items.
            var _connectorsForTraversal = _itemsForTraversal.SelectMany(p => p.ConnectorDatas).Where(p => p != null && string.IsNullOrWhiteSpace(p.ConnectedConnectorOwnerId)).ToList();

            var _graph = Traversal.CreateITraversableGraph(_traversablePool, _itemsForTraversal, _connectorsForTraversal);
            // Each subgraph holds elements that are connected to one another, so straights linked
            // only through elements outside the box, or not at all, land in different subgraphs.
            var _subGraphs = Traversal.SplitITraversableGraphByConnectivity(_traversablePool, _graph, _connectorsForTraversal);

            foreach (var _subGraph in _subGraphs)
            {
                // Keeps only straight forms that belong to the input set, matching Revit ids by
                // their string form. Other straights and fittings that happen to fall in the box
                // are excluded.
                var _elementSet = _subGraph.AdjacencyList.Keys.Where(p => Elements.FormTypes.IsStraight(p.FormType) && straightSet.Straights.Any(q => q.Id.ToString() == p.Id))
                    .Select(p => (p as BIMProElement_Revit)?.Element ?? (p as Traversable)?.Element).Where(x => x != null).ToList();

                if (_elementSet.Count == 0)
                    continue;

                // Orders the piece by each element's line start point along the original placement
                // line. An element with no line yields a null key.
                var _sortedElementSet = _elementSet.SortAlongLine(straightSet.PlacementLine, x => x.GetLocationCurveLine()?.GetEndPoint(0)).ToList();
                var _newStraightSet = new StraightSet(straightSet.Direction, _sortedElementSet);
                _collectedSets.Add(_newStraightSet);
            }

            return _collectedSets;
        }

        internal static List<StraightRackSet> GroupIntoRackSets(this IEnumerable<StraightSet> straightSets, ParallelRunGroupingRule groupingRule)
        {
            // Null or empty input returns null, which callers must handle.
            if (straightSets == null || !straightSets.Any())
                return null;

            var _groupingOptions = new GroupingLineOptions()
            {
                ParallelTolerance = groupingRule.AngleTolerance,
            };

            // Sets are keyed by a clone of their line under the Parallel and Adjacent checks, so
            // runs that point the same way within the angle tolerance and count as adjacent share
            // one bucket.
            var groupedSetsByDirection = straightSets.Where(x => x != null).GroupBy(x => x.GroupingLine.Clone(GroupingLine.Check.Parallel | GroupingLine.Check.Adjacent, _groupingOptions))
                                                     .ToDictionary(x => x.Key, x => x.ToList());

            var _gridSets = new List<StraightRackSet>();

            foreach (var _directionSet in groupedSetsByDirection)
            {
                var _sets = _directionSet.Value;

                switch (_sets.Count)
                {
                    case 0:
                        continue;
                    case 1:
                        _gridSets.Add(new StraightRackSet(_sets));
                        break;
                    default:
                        var _set = _sets.FirstOrDefault();
                        // The horizontal axis across the runs. For a direction of (1,0,0), the
                        // cross product with Z gives (0,-1,0).
                        var _lateralDirection = _set.Direction.CrossProduct(XYZ.BasisZ);

                        // Sorts the runs by their signed start offset along that axis, so that
                        // neighbours in the list are neighbours in space, and then cuts and sizes
                        // the groups.
                        var _gridPattern = _sets.OrderBy(x => x.StartCoord.DistanceTo_Signed(XYZ.Zero, _lateralDirection)).ToList()
                                                .GroupByMaxDistances(groupingRule, _lateralDirection)
                                                .SplitByRunCount(groupingRule);

                        _gridSets.AddRange(_gridPattern);
                        break;
                }
            }

            var _distinctGridSets = new List<StraightRackSet>();

            foreach (var _gridSet in _gridSets)
            {
                foreach (var straightEle in _gridSet.Straights)
                {
                    // A rack set is kept only when at least one of its straights is not already
                    // held by an earlier kept set. Once it is added, all its straights count as
                    // held, so each rack set is added at most once.
                    if (!_distinctGridSets.Select(p => p.Straights).Any(c => c.ToList().Contains(straightEle)))
                        _distinctGridSets.Add(_gridSet);
                }
            }

            return _gridSets = _distinctGridSets;
        }

        private static List<StraightRackSet> SplitByRunCount(this List<List<StraightSet>> _groupedSetsByDistance, ParallelRunGroupingRule groupingRule)
        {
            var _straightGrid = new List<StraightRackSet>();

            foreach (var _sets in _groupedSetsByDistance)
            {
                // A group below the minimum run count is broken into one rack per run. For
                // example, with a minimum of 3, a group of 2 gives two single-run racks.
                if (_sets.Count < groupingRule.MinNumberOfRuns)
                    _straightGrid.AddRange(_sets.Select(x => new StraightRackSet(x)));
                else if (_sets.Count >= groupingRule.MinNumberOfRuns)
                    _straightGrid.Add(new StraightRackSet(_sets));
            }

            return _straightGrid;
        }
        /// <summary>
        /// Expects sets already sorted along horizontalDirection, because each set is compared only
        /// with the last and first members of the current group.
        /// </summary>
        private static List<List<StraightSet>> GroupByMaxDistances(this IEnumerable<StraightSet> _sortedPrallelGroup, ParallelRunGroupingRule groupingRule, XYZ horizontalDirection)
        {
            var _groupedSetsByDistance = new List<List<StraightSet>>();
            var _currentSetGroup = new List<StraightSet>();

            foreach (var _straightSet in _sortedPrallelGroup)
            {
                if (_currentSetGroup.Count == 0)
                    _currentSetGroup.Add(_straightSet);
                else
                {
                    // Spacing to the previous run is measured along the lateral axis and along Z,
                    // with 1e-6 added to the limits so that spacings exactly at a limit still
                    // pass.
                    var hDist = new Length(_currentSetGroup.Last().StartCoord.DistanceTo(_straightSet.StartCoord, horizontalDirection));
                    var vDist = new Length(_currentSetGroup.Last().StartCoord.DistanceTo(_straightSet.StartCoord, XYZ.BasisZ));
                    var _tol = new Length(0.000001);

                    // Distance from the group's first run gives the group's overall width so far,
                    // and it only cuts a group under MaxGroupSize.
                    var _furthestDistance = new Length(_currentSetGroup.First().StartCoord.DistanceTo(_straightSet.StartCoord, horizontalDirection));

                    //group the set if exceeds vertical or horizontal threshold.
                    if (hDist > groupingRule.MaxOffset_Horizontal + _tol ||
                        vDist > groupingRule.MaxOffset_Vertical + _tol ||
                        (groupingRule.SplitType == ParallelRunGrouping_SplitType.MaxGroupSize &&  _furthestDistance > groupingRule.MaxOverall_Horizontal + _tol))
                    {
                        // Passes a copy because the non-even path stores the list itself, and the
                        // Clear that follows would otherwise empty the stored group.
                        addGroup(_currentSetGroup.ToList());

                        _currentSetGroup.Clear();
                    }

                    //add the straight to the current group.
                    _currentSetGroup.Add(_straightSet);
                }
            }

            //add the last group if it has any sets; under EvenGroupSize it is split like the others.
            if (_currentSetGroup.Count > 0)
                addGroup(_currentSetGroup);

            return _groupedSetsByDistance;

            //if the split type is even, split the group into equal parts; otherwise add it whole.
            void addGroup(List<StraightSet> group)
            {
                if (groupingRule.SplitType != ParallelRunGrouping_SplitType.EvenGroupSize)
                {
                    _groupedSetsByDistance.Add(group);
                    return;
                }

                // Under EvenGroupSize, a group is cut into equal stacks so that each stays within
                // the overall width. For example, a spread of 7 with a maximum of 3 gives
                // ceil(2.33) = 3 stacks.
                var _furthestLength = group.Select(x => x.StartCoord).GetFurthestDistanceBetween(horizontalDirection);
                // The maximum is read in decimal feet so that it divides the raw distance returned
                // by GetFurthestDistanceBetween.
                int _numOfStacks = (int)Math.Ceiling(_furthestLength / groupingRule.MaxOverall_Horizontal[LengthUnits.DecimalFeet]);

                _groupedSetsByDistance.AddRange(group.SplitEvenly(_numOfStacks));
            }
        }

        /// <summary>
        /// Returns a collection of ItemDataSets
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="elementPool"></param>
        /// <returns></returns>
        internal static IEnumerable<ItemDataSet> ToItemDataSets(this IEnumerable<Element> elements, ElementDataPool elementPool)
        {
            // The projection is deferred, so the pool is queried only as the result is enumerated,
            // and again on each new enumeration.
            return elements.Select(x => elementPool.GetElementDataSet(x));
        }
    }
}
