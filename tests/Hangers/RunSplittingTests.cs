/*
 * Builds straights as simple line segments with connectors and checks how HangerRunSplitter groups
 * them into runs and where each run starts and ends. It also checks how SplitByRunCount turns a
 * group of runs into a rack. Each straight's connectors record what its ends touch, and the
 * splitter reads those links.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Elements;
using BradeLia.Elements.Containers;
using BradeLia.Maths.Vectors;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Spacing;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // How the selected straights are split into the runs hangers are spaced along.
    public class RunSplittingTests
    {
        // A straight between two points, with the ids of what its two ends connect to.
        private class Straight : IHangerSpaceable
        {
            /// <summary>
            /// The start connector faces against the segment and the end connector faces along it,
            /// so both point outward. A connector counts as connected exactly when a neighbour id
            /// is given.
            /// </summary>
            public Straight(string id, Vector3 start, Vector3 end, string connectedAtStart = null, string connectedAtEnd = null)
            {
                Start = start;
                End = end;
                var direction = Vector3.Normalize(end - start);
                Element_MEP = new Element_MEP
                {
                    Id = id,
                    FormType = FormType.Straight,
                    VectorBasis = new VectorBasis(direction, start),
                    Connectors = new List<IConnector>
                    {
                        new Connector { Id = 1, Origin = start, Direction = -direction, ConnectedId = connectedAtStart, IsConnected = connectedAtStart != null, OwnerId = id },
                        new Connector { Id = 2, Origin = end, Direction = direction, ConnectedId = connectedAtEnd, IsConnected = connectedAtEnd != null, OwnerId = id },
                    }
                };
            }

            public OffsetFormType OffsetFormType => OffsetFormType.Straight;
            public bool IsFormTypeStraightSpacing => true;
            public IElement_MEP Element_MEP { get; }
            public Vector3 Direction => Vector3.Normalize(End - Start);
            public Vector3 Start { get; private set; }
            public Vector3 End { get; private set; }

            /// <summary>
            /// Only Start and End are swapped, so Direction flips while the element's connectors
            /// and vector basis keep the direction they were built with.
            /// </summary>
            public void ReverseDirection()
            {
                (Start, End) = (End, Start);
            }
        }

        /// <summary>
        /// Sorts the ids inside each run, then sorts the runs by their first id, so the result does
        /// not depend on the order the splitter returns.
        /// </summary>
        private static List<List<string>> RunIds(IEnumerable<IHangerRun> runs) =>
            runs.Select(r => r.Straights.Select(s => s.Id).OrderBy(x => x).ToList()).OrderBy(x => x.First()).ToList();

        [Fact]
        public void ConnectedStraightsOnOneLineFormOneRunAndAGapStartsAnother()
        {
            // A and B share the point (10, 0, 0) and name each other. C lies on the same line but
            // starts 5 units past B's end and has no links, so it must form a run of its own.
            var a = new Straight("A", new Vector3(0, 0, 0), new Vector3(10, 0, 0), connectedAtEnd: "B");
            var b = new Straight("B", new Vector3(10, 0, 0), new Vector3(20, 0, 0), connectedAtStart: "A");
            var c = new Straight("C", new Vector3(25, 0, 0), new Vector3(35, 0, 0));

            var runs = new HangerRunSplitter().GetRuns(new List<IHangerSpaceable> { a, b, c });

            Assert.Equal(new[] { new List<string> { "A", "B" }, new List<string> { "C" } }, RunIds(runs));
            var first = runs.Single(r => r.Straights.Any(s => s.Id == "A"));
            // The joined run spans from A's start at 0 to B's end at 20, compared to 3 decimal
            // places.
            Assert.Equal(0, Vector3.Distance(new Vector3(0, 0, 0), first.StartCoord), 3);
            Assert.Equal(0, Vector3.Distance(new Vector3(20, 0, 0), first.EndCoord), 3);
        }

        [Fact]
        public void ParallelStraightsBesideEachOtherAreSeparateRunsAndVerticalsStartNone()
        {
            // B runs parallel to A but 2 units to the side, so the two are kept apart. The riser
            // runs along Z and must appear in no run.
            var a = new Straight("A", new Vector3(0, 0, 0), new Vector3(10, 0, 0));
            var beside = new Straight("B", new Vector3(0, 2, 0), new Vector3(10, 2, 0));
            var riser = new Straight("R", new Vector3(30, 0, 0), new Vector3(30, 0, 10));

            var runs = new HangerRunSplitter().GetRuns(new List<IHangerSpaceable> { a, beside, riser });

            Assert.Equal(new[] { new List<string> { "A" }, new List<string> { "B" } }, RunIds(runs));
        }

        [Fact]
        public void AGroupOfJustTheMinimumNumberOfRunsIsOneRack()
        {
            var a = new Straight("A", new Vector3(0, 0, 0), new Vector3(10, 0, 0));
            var beside = new Straight("B", new Vector3(0, 1, 0), new Vector3(10, 1, 0));
            // The cast relies on the splitter returning HangerRun instances.
            var runs = new HangerRunSplitter().GetRuns(new List<IHangerSpaceable> { a, beside }).Cast<HangerRun>().ToList();

            // All the runs go in as one group, with 2 as the run count the test name calls the
            // minimum and the largest double as the last argument. With exactly two runs the group
            // must come back as one rack holding both straights.
            var racks = new List<List<HangerRun>> { runs }.SplitByRunCount(2, true, double.MaxValue);

            Assert.Equal(new[] { "A", "B" }, Assert.Single(racks).Straights.Select(s => s.Id).OrderBy(x => x));
        }
    }
}
