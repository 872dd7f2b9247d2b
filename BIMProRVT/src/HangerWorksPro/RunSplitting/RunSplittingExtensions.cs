using BradeLia.Maths.Vectors;
using BradeLia.Maths.Units;
using System.Collections.Generic;
using System.Linq;
using System;
using static BradeLia.Maths.Constants;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Geometry;
using BradeLia.Elements;
using System.Numerics;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Extensions.Primitives;
using HangerWorksPro.Spacing;
using Autodesk.Revit.DB;


namespace HangerWorksPro.RunSplitting
{
    internal static class RunSplittingExtensions
    {


        private static float minimumLengthForCollinearity { get; set; } = float.NaN;

        #region Split Into Hnager Runs
        /// <summary>
        /// Separates out elements into hanger runs
        /// </summary>
        internal static IEnumerable<HangerRun> SplitIntoHangerRuns(this IEnumerable<IHangerSpaceable> elements, GroupingLineOptions groupingOptions = null)
        {
            // Vertical elements and elements without a valid length never start a run. They can
            // still come back later as connected extras.
            List<HangerRun> hangerRuns = elements
                .Where(x => x != null && !x.Element_MEP.IsVertical())
                .ToList()
                .Where(x => x.Element_MEP.HasValidLength())
                .GroupByCollinearLine(groupingOptions)
                .Select(x => HangerRun.Create(x.Key, x.Value))
                .Where(run => run != null)
                .SelectMany(x => x.SplitByConnectivity())
                .Where(x => x.Straights.Count > 0)
                .ToList();
            // Anything not placed in a straight run, including verticals and fittings, is offered
            // to every run so each can attach what connects to it.
            List<IHangerSpaceable> remainingElements = elements
                .Except(hangerRuns.SelectMany(y => y.RunElements))
                .Distinct()
                .ToList();
            hangerRuns.ForEach(x => x.AddConnectedElements(remainingElements));
            return hangerRuns;
        }
        #endregion

        #region Split Into Hanger Rack Runs
        internal static IEnumerable<HangerRackRun> SplitIntoHangerRackRuns(this IEnumerable<IHangerSpaceable> elements, IParallelRunGroupingRule parallelGroupingRule, GroupingLineOptions groupingOptions = null, bool isByOuter = true, double maxOuterDistance = double.MaxValue)
        {
            IEnumerable<HangerRun> hangerRuns = elements.SplitIntoHangerRuns(groupingOptions);
            return hangerRuns.GroupIntoRackSets(parallelGroupingRule, isByOuter, maxOuterDistance);
        }
        #endregion

        #region Grouping Lines and Collinearity
        /// <summary>
        /// Groups objects that sit on the same grouping lines, a Dictionary is then generated with the key being the grouping line and 
        /// the collection being all the hanger spaceables that correspond to the group.
        /// </summary>
        internal static Dictionary<GroupingLine, List<IHangerSpaceable>> GroupByCollinearLine(this IEnumerable<IHangerSpaceable> hangerSpaceables, GroupingLineOptions options = null)
        {
            GroupingLineOptions ops = options ?? new GroupingLineOptions();
            GroupingLine.Check checks = GroupingLine.Check.Parallel | GroupingLine.Check.Colinear;
            IEnumerable<IHangerSpaceable> hs = hangerSpaceables?.Where(x => global::Elements.FormTypes.IsStraight(x.Element_MEP.FormType));
            if (hs == null || !hs.Any())
            {
                return new Dictionary<GroupingLine, List<IHangerSpaceable>>();
            }

            Vector3ParallelComparer comparer = new Vector3ParallelComparer(ops.ParallelTolerance);
            // Collects the distinct connector directions, merged within ParallelTolerance. Every
            // spaceable is then tested against each direction, including non-straight ones, since
            // the source is hangerSpaceables and not hs.
            var result = hs.SelectMany(x => x.Element_MEP.Connectors
                                        .Select(y => y.Direction))
                                        .GroupBy(x => x, comparer)
                                        .Select(x => x.Key)
                                        .SelectMany(direction => hangerSpaceables?.Select(hangerSpaceable =>
                                        (
                                            hangerSpaceable: hangerSpaceable,
                                            connectorsInDirection: hangerSpaceable.Element_MEP.GetOuterConnectorsInDirection(direction, ops.ParallelTolerance)
                                        )))
                                        .Where(x => x.connectorsInDirection.Count == 2)
                                        .GroupBy(x => x.connectorsInDirection[0].Origin.ToGroupingLineUnbound(x.connectorsInDirection[1].Direction, checks, 1f, ops))
                                        .ToDictionary(x => x.Key, x => x
                                        .Select(y => y.hangerSpaceable).Distinct().ToList());
            return result;
        }

        #region Get Grouping Line
        /// <summary>
        /// Extension on Element_MEP that generates a new {BradeLia.Maths.Geometry.GroupingLine}{GroupingLine} relevant for the supplied connectors 
        /// ConnectorsToConsider specifically.
        /// </summary>
        //Not Used Currently
        private static GroupingLine GetGroupingLine(this IElement_MEP element, List<IConnector> connectorsToConsider, GroupingLine.Check checks, GroupingLineOptions ops)
        {
            if (float.IsNaN(minimumLengthForCollinearity))
            {
                // Set lazily once and kept in a static for the process. It is 1/16 in expressed in
                // decimal feet.
                minimumLengthForCollinearity = (float)new Length("1/16''")[LengthUnits.DecimalFeet];
            }
            // With one connector, or two on a zero-length element, a short line 1/16 in long
            // centred on the connector stands in for the element.
            if (connectorsToConsider.Count == 1 || (connectorsToConsider.Count == 2 && !element.HasValidLength()))
            {
                IConnector connector = connectorsToConsider.First();
                Vector3 p1 = connector.Origin - connector.Direction * minimumLengthForCollinearity / 2f;
                Vector3 p2 = connector.Origin + connector.Direction * minimumLengthForCollinearity / 2f;
                return new GroupingLine(p1, p2, true, checks, ops);
            }
            if (connectorsToConsider.Count == 2)
            {
                return connectorsToConsider.First().Origin.ToGroupingLineBound(connectorsToConsider.Last().Origin, checks: checks, options: ops);
            }
            return null;
        }
        #endregion

        #endregion

        #region Hanger Run Splitting

        #region Split by Connectivity
        /// <summary>
        /// To split the a {HangerRun}{HangerRun} based on whether or not its contituent elements are connected
        /// The primary purpose of this function is to identify when a specified Hanger run is actually multiple hanger runs
        /// that overlap, but are not contected or adjacent to one another.
        /// </summary>
        internal static List<HangerRun> SplitByConnectivity(this HangerRun hangerRun)
        {
            List<HangerRun> hangerRuns = new List<HangerRun>();
            //Tolerance to test for times when the elements are not explicitly connected, but they are very close to being connected to
            //on sanity check that will connect these two
            Length defaultLength = new Length(1.0 / 48.0, LengthUnits.DecimalFeet);
            Angle defaultAngle = new Angle(Math.PI / 180.0, AngleUnits.Radians);
            // A single element cannot split further, so the run is returned unchanged without
            // being rebuilt.
            if (hangerRun.RunElements.Count == 1)
            {
                return new List<HangerRun>() { hangerRun};
            }
            // Elements with no VectorBasis sort as if they sat at the origin, which can place them
            // out of order along the run.
            List<IHangerSpaceable> sorted = hangerRun.RunElements.SortInDirection(hangerRun.Direction, x => x.Element_MEP.VectorBasis?.Origin ?? Vector3.Zero).ToList();
            bool shouldCreate = true;
            List<IHangerSpaceable> connectedElementGroup = new List<IHangerSpaceable>();
            for (int i = 0; i < sorted.Count; i++)
            {
                IHangerSpaceable currentItem = sorted[i];

                if (shouldCreate)
                {
                    connectedElementGroup = new List<IHangerSpaceable>();
                    connectedElementGroup.Add(currentItem);
                    shouldCreate = false;
                }

                // Reaching the last item closes the open group. This covers both a group still
                // being extended and one just started for this item alone.
                if (currentItem ==  sorted.Last())
                {
                    HangerRun run = HangerRun.Create(hangerRun.GroupingLine, connectedElementGroup);
                    if(run == null)
                    {
                        break;
                    }
                    hangerRuns.Add(run);
                    break;
                }
                //Get the next item in the list
                IHangerSpaceable nextItem = sorted[i + 1];
                //condition to check whether or not the current hanger spaceable item and the next one in the list are only 
                //slightly away from being connected
                if (currentItem.Element_MEP.IsConnectedTo(nextItem.Element_MEP)
                    || currentItem.Element_MEP.IsAlmostConnectedTo(nextItem.Element_MEP, defaultLength)
                    || currentItem.Element_MEP.IsOverlapping(nextItem.Element_MEP, hangerRun.Direction, defaultLength, defaultAngle))
                {
                    connectedElementGroup.Add(nextItem);
                    continue;
                }
                //Create the group
                HangerRun h = HangerRun.Create(hangerRun.GroupingLine, connectedElementGroup);
                if (h != null)
                {
                    hangerRuns.Add(h);
                }
                shouldCreate = true;
            }
            
            return hangerRuns;
        }
        #endregion

        internal static IHangerSpaceable GetNearestParallelSpaceable(this IEnumerable<IHangerSpaceable> hangerSpaceables, IHangerSpaceable hangerSpaceable)
        {
            var parralleleSpaceables = hangerSpaceables.Where(hs => hs.Direction.IsParallelTo(hangerSpaceable.Direction)).ToList();
            double minDistance = double.MaxValue;
            IHangerSpaceable minReturn = null;
            Vector3 start1 = hangerSpaceable.Start;
            Vector3 end1 = hangerSpaceable.End;
            foreach (var other in parralleleSpaceables)
            {
                double currentDistance = 0;
                Vector3 start2 = other.Start;
                Vector3 end2 = other.End;

                Vector3 testPoint = start1;
                // Tries the start of this spaceable first, then its end, looking for a point whose
                // projection falls within the other segment.
                Vector3 projected = VectorFunctions.ProjectOnto(testPoint, start2, other.Direction);

                if(!projected.IsBetweenPoints(start2, end2))
                {
                    testPoint = end1;
                    projected = VectorFunctions.ProjectOnto(testPoint, start2, other.Direction);
                }

                // If neither end projects onto the other segment, the nearest endpoint-to-endpoint
                // distance is used instead of a perpendicular one.
                if (!projected.IsBetweenPoints(start2, end2))
                {
                    currentDistance = Math.Min(
                        Math.Min(start1.DistanceTo(start2), start1.DistanceTo(end2)),
                        Math.Min(end1.DistanceTo(start2), end1.DistanceTo(end2)));
                }
                else
                {
                    currentDistance = projected.DistanceTo(testPoint);
                }

                // The test is strict, so on ties the first candidate found is kept. The result is
                // null when nothing is parallel, and it can be the input itself if the input is in
                // the list.
                if (currentDistance < minDistance)
                {
                    minDistance = currentDistance;
                    minReturn = other;
                }
            }
            return minReturn;
        }
        #region Group Into Rack Sets
        private static List<HangerRackRun> GroupIntoRackSets(this IEnumerable<HangerRun> hangerRuns, IParallelRunGroupingRule groupingRule, bool isByOuter, double maxOuterDistance)
        {
            //Return nothing if there are no runs to begin with
            if (hangerRuns == null || !hangerRuns.Any()) { return null; }

            //Set the grouping options to use the slope tolerances as the parallel tolerances
            GroupingLineOptions groupingOptions = new GroupingLineOptions
            {
                ParallelTolerance = groupingRule.SlopeTolerance
            };

            #region Primary Separation of Runs Into Collection of Parralle Run Collections
            /*This rule assumes that the first thing you will want to do is sort your parallel runs groups based on their ability to 
             effectively intersect one another, IE: Any run that shares a 
             parallel grouping will share the same grouping line when cheecked for parallelity.
             This rule will sort the remaining runs into groups that share the same parallel grouping line (they run similarly to one another).
             NOTE: Two parallel
             runs may share the same grouping line, but when sorted in space, may not be in anyway similar to one another, 
             EX: You could 
             have two runs that are perfectly parallel to one another, but they run, facing opposite directions, so they would stretch 
             the entire lenght of their parallel direction. */
            List<List<HangerRun>> parallelRunCollections = hangerRuns.Where(x => x != null)
                     .GroupBy(x => x.GroupingLine.Clone(GroupingLine.Check.Parallel, groupingOptions))
                     .Select(x => x.ToList())
                     .ToList();
            #endregion

            #region Secondary Separation of Runs Into Collection of Parralle Run Collections
            List<List<HangerRun>> groupedByElevations = parallelRunCollections.Select(x => x).ToList();

            /*Based on the Parallel Run Collections, we will split these collections up by the settings of the supplied grouping rule if required, 
             * and determine , when necessary, which groups do not share similar elevations
             */
            var byElevation = groupingRule.IsMultiTier
                ? groupedByElevations
                : groupedByElevations.SelectMany(x => x.SplitByElevations(groupingRule.MaxVerticalOffset, Length.OneThirtySecondInch)).ToList();
            #endregion

            #region Tertiary Separation of Runs Into Collection of Parralle Run Collections
            // Both branches do the same adjacency split, so the multi-tier flag changes only the
            // elevation step.
            var split = groupingRule.IsMultiTier
                ? (byElevation.SelectMany(x => x.SplitByAdjacency(groupingRule.MaxHorizontalOffset, Length.OneThirtySecondInch))).ToList()
                : byElevation.SelectMany(x => x.SplitByAdjacency(groupingRule.MaxHorizontalOffset, Length.OneThirtySecondInch)).ToList();

            #endregion
            //Filter by distance in Max dist between runs ("Max Overall Distance Between Outer Hangers (IN)")
            //Filter by Max Horizontal Offset

            //This is the setting that allows the user to determine grouping based on either split runs by X number of non-specific MaxOverallWidth  or a singular group that holds
            //n number of runs of specifically MaxOverallWidth
            //Filter By Max Overall Distance Between Runs (In)
            var SplitByNamedRule = groupingRule.ParallelRunsSplitType == ParallelRunGrouping_SplitType.MaxGroupSize
                ? split.SelectMany(x => x.SplitByMaxGroupSize(groupingRule.MaxOverallWidth, Length.OneThirtySecondInch)).ToList()
                : split.SelectMany(x => x.SplitByEvenGroupSize(groupingRule.MaxOverallWidth, Length.OneThirtySecondInch)).ToList();
            return SplitByNamedRule.SplitByRunCount(groupingRule.MinNumberOfRun, isByOuter, maxOuterDistance);
        }
        internal static List<List<HangerRun>> SplitByElevations(this IEnumerable<HangerRun> parallelRuns, Length maxVerticalOffset, Length tolerance)
        {
            List<List<HangerRun>> groupedByElevations = new List<List<HangerRun>>();
            // FirstOrDefault throws on an empty input, so callers have to pass at least one run.
            Vector3 upward = getUpwardDirection(parallelRuns.FirstOrDefault().Direction);
            IEnumerable<HangerRun> sorted = parallelRuns.SortInDirection(upward, (x) => x.StartCoord);
            List<HangerRun> elevationGroup = new List<HangerRun>();
            foreach (var run in sorted)
            {
                if (elevationGroup.Count == 0)
                {
                    elevationGroup.Add(run);
                    continue;
                }
                else
                {
                    // Each run is compared with the first run of the current group, not the
                    // previous one, so a group never spans more than maxVerticalOffset plus
                    // tolerance. Runs climbing in small steps still start a new group once the
                    // total rise passes that limit.
                    if (new Length(elevationGroup.FirstOrDefault().StartCoord.DistanceTo(run.StartCoord, upward)) > maxVerticalOffset + tolerance)
                    {
                        groupedByElevations.Add(elevationGroup.ToList());
                        elevationGroup.Clear();
                    }
                    elevationGroup.Add(run);
                }
            }
            if (elevationGroup.Count > 0)
            {
                groupedByElevations.Add(elevationGroup);
            }

            return groupedByElevations;
        }

        private static Vector3 getOutwardDirection(Vector3 runDirection)
        {
            // The run direction is crossed with -Z to get a horizontal sideways axis. For a run
            // along Z the cross product is zero, so UnitY is used instead.
            var outward = VectorFunctions.CrossProduct(-Vector3.UnitZ, runDirection);
            if (!outward.IsAlmostEqualTo_Point(Vector3.Zero))
            {
                return outward;
            }
            return Vector3.UnitY;
        }

        private static Vector3 getUpwardDirection(Vector3 runDirection)
        {
            var outward = getOutwardDirection(runDirection);
            var upward = VectorFunctions.CrossProduct(outward, runDirection);
            // Snaps the computed up vector to the nearest parallel direction of Vector3.One, so
            // runs are sorted and measured along that snapped direction and not the raw cross
            // product.
            return Vector3.One.GetNearestParallelDirection(upward);
        }

        internal static List<List<HangerRun>> SplitByAdjacency(this IEnumerable<HangerRun> parllelRuns, Length maxHorizontalOffset, Length tolerance)
        {
            List<HangerRun> parallelingList = parllelRuns.AsList();
            if (parallelingList.Count == 1)
            {
                return new List<List<HangerRun>>() { new List<HangerRun>() { parallelingList[0] } };
            }
            // The sideways axis here is Direction x Z, which is the opposite sign of
            // getOutwardDirection. This is zero for a run along Z, so sorting and offsets then
            // have no usable axis.
            Vector3 lateralDirection = VectorFunctions.CrossProduct(parllelRuns.FirstOrDefault().Direction, Vector3.UnitZ);
            IEnumerable<HangerRun> sorted = parallelingList.SortInDirection(lateralDirection, (x) => x.StartCoord);
            //Gather all grooups of rung by their adjacency
            List<List<HangerRun>> renewedGroups = new List<List<HangerRun>>();
            List<HangerRun> remaingingRuns = parallelingList.ToList();
            foreach (var run in sorted)
            {
                // Stops once every run has been placed. Runs removed as someone's neighbour are
                // still visited until that point and may join or start groups.
                if (remaingingRuns.Count == 0)
                {
                    break;
                }
                // The adjacency test runs against every other run, including ones already placed
                // in a group. This lets a later run bridge into an existing group.
                var reaming = parallelingList.Where(x => !x.Equals(run)).ToList();
                //Gather all of the runs that are adjacent to the current run
                var adjacentRuns = GetAdjacentRuns(run, reaming, maxHorizontalOffset, tolerance, lateralDirection);
                if (adjacentRuns.Count > 0)
                {
                    adjacentRuns.Add(run);

                    //See if this list of adjacent parallel runs already has a group begining and join it together if it does
                    var current = renewedGroups.FirstOrDefault(group => group.Contains(run) || group.Any(x => adjacentRuns.Contains(x)));
                    if (current != null)
                    {
                        current.JoinList(adjacentRuns);
                    }
                    //Otherwise add a new group list with this adjacency list as the first item
                    else
                    {
                        renewedGroups.Add(adjacentRuns);
                    }
                    adjacentRuns.ForEach(x => remaingingRuns.Remove(x));
                }
                else
                {
                    //Adding an individaul run list of its only adjacnt run does not currently exist
                    if (!renewedGroups.Any(group => group.Contains(run)))
                    {
                        renewedGroups.Add(new List<HangerRun>() { run });
                    }

                    remaingingRuns.Remove(run);
                }
            }
            return renewedGroups;
        }

        private static List<HangerRun> GetAdjacentRuns(this HangerRun hangerRun, IEnumerable<HangerRun> others, Length maxHorizontalOffset, Length tolerance, Vector3 lateralDirection)
        {
            if (others == null || !others.Any())
            {
                return new List<HangerRun>();
            }
            // Both tests must pass: the grouping lines are adjacent, and the start points lie
            // within the sideways offset plus tolerance.
            return others.Where(x => IsAdjacentTo(x, hangerRun) && IsWithinHorizontalContraints(x, hangerRun, maxHorizontalOffset, tolerance, lateralDirection)).ToList();
        }
        private static bool IsAdjacentTo(this HangerRun hangerRun, HangerRun other)
        {
            return hangerRun.GroupingLine.IsAdjacentTo(other.GroupingLine, hangerRun.GroupingLine.AdjacencyTolerance);
        }

        private static bool IsWithinHorizontalContraints(this HangerRun run, HangerRun otherParallelRun, Length maxHorizontalOffset, Length tolerance, Vector3 lateralDirection)
        {
            var diff = new Length(run.StartCoord.DistanceTo(otherParallelRun.StartCoord, lateralDirection));
            return diff <= maxHorizontalOffset + tolerance;
        }

        internal static List<List<HangerRun>> SplitByMaxGroupSize(this IEnumerable<HangerRun> parallelRuns, Length maxOverallDistance, Length tolerance)
        {
            List<List<HangerRun>> splitGroups = new List<List<HangerRun>>();
            var outward = getOutwardDirection(parallelRuns.FirstOrDefault().Direction);
            var sorted = parallelRuns.SortInDirection(outward, x => x.StartCoord);
            List<HangerRun> currentGroup = new List<HangerRun>();
            foreach (var run in sorted)
            {
                if (currentGroup.Count == 0)
                {
                    currentGroup.Add(run);
                    continue;
                }
                else
                {
                    // Measured from the first run of the group, so the group's outward width stays
                    // within maxOverallDistance plus tolerance. The test does not look at the gap
                    // between neighbouring runs.
                    var dist = new Length(currentGroup.First().StartCoord.DistanceTo(run.StartCoord, outward));
                    if (dist > maxOverallDistance + tolerance)
                    {
                        splitGroups.Add(currentGroup.ToList());
                        currentGroup.Clear();
                    }
                    currentGroup.Add(run);
                }
            }
            if (currentGroup.Count > 0)
            {
                splitGroups.Add(currentGroup);
            }

            return splitGroups;
        }

        internal static List<List<HangerRun>> SplitByEvenGroupSize(this List<HangerRun> parallelRuns, Length maxOverallDistance, Length tolerance)
        {
            List<List<HangerRun>> splitGroups = new List<List<HangerRun>>();
            var outward = getOutwardDirection(parallelRuns.FirstOrDefault().Direction);
            var sorted = parallelRuns.SortInDirection(outward, x => x.StartCoord).ToList();

            var totalDist = new Length(sorted.FirstOrDefault().StartCoord.DistanceTo(sorted.Last().StartCoord, outward));
            // The test is strict, so a spread exactly equal to the limit plus tolerance still goes
            // to the even split.
            if (totalDist < maxOverallDistance + tolerance)
            {
                splitGroups.Add(sorted);
            }
            else
            {
                // Rounds up, so each group spans no more than about maxOverallDistance. For
                // example, a 50 in spread with a 24 in limit gives ceil(2.08) = 3 groups, split by
                // run count rather than by position.
                int numberOfGroups = (int)Math.Ceiling(totalDist / maxOverallDistance);

                var listArr = sorted.SplitEvenly(numberOfGroups);
                splitGroups.AddRange(listArr);
            }

            return splitGroups;
        }

        internal static List<HangerRackRun> SplitByRunCount(this List<List<HangerRun>> parallelRuns, int minNumberOfRuns, bool isByOuter, double maxOuterDistance)
        {
            List<HangerRackRun> hangerRackRuns = new List<HangerRackRun>();
            foreach (var runList in parallelRuns)
            {
                // A list with fewer than minNumberOfRuns runs, or with at most one run, becomes
                // single-run racks, which the final filter then drops whenever minNumberOfRuns is above 1.
                // Lists with at least the minimum number of runs survive as one shared rack.
                if (runList.Count < minNumberOfRuns || runList.Count <= 1)
                {
                    hangerRackRuns.AddRange(runList.Select(x => new HangerRackRun(x, isByOuter, maxOuterDistance)));
                }
                else
                {
                    hangerRackRuns.Add(new HangerRackRun(runList, isByOuter, maxOuterDistance));
                }
            }
            // Single-run racks made above stay only when minNumberOfRuns is 1 or less. With a
            // minimum of 0 or 1, every run comes back either on its own or inside its rack.
            return hangerRackRuns.Where(x => x.ParallelRuns.Count >= minNumberOfRuns).ToList();
        }
        #endregion
        #endregion
    }
}
