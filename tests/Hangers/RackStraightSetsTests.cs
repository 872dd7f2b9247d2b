using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using BradeLia.Maths.Units;
using ObroLix.Hangers;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Extensions;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // How parallel straight runs are grouped into racks that share hangers (the rule's default split
    // is the even one: a group wider than the overall width is split into equal stacks).
    public class RackStraightSetsTests
    {
        // A run of one 10 ft pipe along X, named by its offset in Y.
        private static StraightSet run(Document document, double y)
        {
            var pipe = document.AddElement(new Pipe { Name = y.ToString() });
            pipe.Location = new LocationCurve { Curve = Line.CreateBound(new XYZ(0, y, 0), new XYZ(10, y, 0)) };
            return new StraightSet(XYZ.BasisX, new List<Element> { pipe });
        }

        [Fact]
        public void AGroupWiderThanTheOverallWidthIsSplitEvenlyAndNoGroupIsLost()
        {
            var document = new Document("Model.rvt");
            // Runs 1 ft apart form one group; a gap over the 2 ft offset starts the next. The first
            // and the last group are both wider than the overall width.
            var runs = new[] { 33, 32, 31, 30, 20, 3, 2, 1, 0 }.Select(y => run(document, y)).ToList();
            var rule = new ParallelRunGroupingRule { MaxOverall_Horizontal = new Length(1.5, LengthUnits.DecimalFeet) };

            var racks = runs.GroupIntoRackSets(rule);

            var names = racks.Select(r => r.Straights.Select(s => s.Name).OrderBy(n => n).ToList()).OrderBy(n => n.First()).ToList();
            Assert.Equal(new[]
            {
                new List<string> { "0", "1" },
                new List<string> { "2", "3" },
                new List<string> { "20" },
                new List<string> { "30", "31" },
                new List<string> { "32", "33" },
            }, names);
        }

        [Fact]
        public void NoStraightsGiveNoRacks()
        {
            Assert.Empty(new List<Element>().GetRackStraightSets(new ParallelRunGroupingRule()));
        }
    }
}
