/*
 * Builds short runs of straight parts from test doubles, where each end names the end it is joined
 * to. It checks that Traversal keeps joined parts in one group, and that a shortest path between
 * selected parts can cross a gap where two ends touch without being joined.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using Creation;
using Xunit;
using TraversalOps = BradeLia.Traversal.Traversal;

namespace BIMPro.Tests.BradeLia
{
    // Runs of parts joined end to end are split into connected groups and walked along.
    public class TraversalTests
    {
        private class Part : ITraversable
        {
            public Part(string id) { Id = id; UniqueId = "u" + id; }
            public string Id { get; set; }
            public string UniqueId { get; set; }
            public string AssemblyInstanceId { get; set; } = "-1";
            public string CategoryName { get; set; } = "OST_PipeCurves";
            public FormType FormType => FormType.None;
            public List<ConnectorData> ConnectorDatas { get; set; } = new List<ConnectorData>();
        }

        /// <summary>
        /// getConnectedConnector returns Other, so a join exists only where Join set one, whatever
        /// the coordinates are. The constructor adds each end to its owner's list.
        /// </summary>
        private class End : ConnectorData
        {
            public ConnectorData Other;

            public End(Part owner, int id, double x) : base(null, owner)
            {
                Id = id;
                OwnerUniqueId = owner.UniqueId;
                X = x; Y = 0; Z = 0;
                Shape = "Round";
                Diameter = 0.5;
                RevitConnectorType = RevitConnectorType.End;
                owner.ConnectorDatas.Add(this);
            }

            private protected override ConnectorData getConnectedConnector(IObjectPool<ITraversable> elementPool, ITraversable owner) => Other;
            public override void setName(object connector, object element) { }
        }

        // A part from x to x + 1 with an end at each side.
        private static (Part part, End start, End end) Pipe(string id, double x)
        {
            var part = new Part(id);
            // Ends get ids 1 and 2, at x and x + 1, so a part's end lies where the next part's
            // start does.
            return (part, new End(part, 1, x), new End(part, 2, x + 1));
        }

        private static void Join(End a, End b) { a.Other = b; b.Other = a; }

        [Fact]
        public void AClosedLoopOfPipesIsOneGroup()
        {
            var p1 = Pipe("1", 0); var p2 = Pipe("2", 1); var p3 = Pipe("3", 2); var p4 = Pipe("4", 3);
            // The last join closes the ring from p4's end at x = 4 back to p1's start at x = 0.
            // These ends do not touch, so only Other links them.
            Join(p1.end, p2.start); Join(p2.end, p3.start); Join(p3.end, p4.start); Join(p4.end, p1.start);
            var parts = new List<ITraversable> { p1.part, p2.part, p3.part, p4.part };

            var graph = TraversalOps.CreateITraversableGraph(null, parts, new List<ConnectorData>());
            // The closed ring stays one group, and its adjacency list has an entry for each of the
            // four parts.
            var groups = TraversalOps.SplitITraversableGraphByConnectivity(null, graph, new List<ConnectorData>());

            Assert.Single(groups);
            Assert.Equal(4, groups[0].AdjacencyList.Count);
        }

        [Fact]
        public void APathAcrossAnUnjoinedButTouchingGapKeepsThePartBeyondIt()
        {
            // A and B touch at x = 1 but are not joined; B and C are joined.
            var a = Pipe("A", 0); var b = Pipe("B", 1); var c = Pipe("C", 2);
            Join(b.end, c.start);
            // Every end without a join is listed as unconnected. Of these, a.end and b.start both
            // lie at x = 1.
            var unconnected = new List<ConnectorData> { a.start, a.end, b.start, c.end };
            var selected = new List<ITraversable> { a.part, c.part };
            var view = new List<ITraversable> { a.part, b.part, c.part };

            var path = TraversalOps.GetActiveViewElementsByShortestPathTraversal(null, selected, view, unconnected, null);

            // The path is sorted by id because only which parts it holds is checked, not their
            // order.
            Assert.Equal(new[] { "A", "B", "C" }, path.Select(p => p.Id).OrderBy(id => id));
        }
    }
}
