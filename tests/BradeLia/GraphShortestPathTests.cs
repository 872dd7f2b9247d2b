using System;
using System.Collections.Generic;
using BradeLia.Traversal;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // Paths from one start vertex, as the point-to-point spool traversal asks for them.
    public class GraphShortestPathTests
    {
        [Fact]
        public void AVertexNotConnectedToTheStartHasAnEmptyPath()
        {
            var graph = new Graph<string>(new[] { "a", "b", "c" }, new[] { Tuple.Create("a", "b") });

            var pathTo = Graph<string>.ShortestPathFunction(graph, "a");

            Assert.Equal(new[] { "a", "b" }, pathTo("b"));
            Assert.Empty(pathTo("c"));
        }
    }
}
