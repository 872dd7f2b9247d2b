using System.Collections.Generic;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using ProductivityTools_Revit;
using ProductivityTools_Revit.MatchRotation;
using Xunit;

namespace BIMPro.Tests.ProductivityTools
{
    // Match Rotation turns each target about a vertical axis through its origin until its run
    // points the way the source runs in plan.
    public class MatchRotationTests
    {
        private static Pipe Run(Document document, XYZ start, XYZ end) =>
            document.AddElement(new Pipe { Location = new LocationCurve { Curve = Line.CreateBound(start, end) } });

        private static XYZ Direction(Element element) => ((Line)((LocationCurve)element.Location).Curve).Direction;

        [Fact]
        public void ASlopedTargetEndsUpAlongTheSourceInPlan()
        {
            var document = new Document("Model.rvt");
            var source = Run(document, XYZ.Zero, new XYZ(10, 0, 0));
            // Sloped one in one and at 45 degrees to the source in plan.
            var target = Run(document, new XYZ(0, 20, 0), new XYZ(5, 25, 5));
            var command = new MatchRotation(new UIApplication(null), new UIDocument(document));

            typeof(MatchRotation).GetMethod("matchRotation", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(command, new object[] { source, new List<Element> { target } });

            var direction = Direction(target);
            Assert.Equal(0, direction.Y, 9);
            Assert.True(direction.X > 0);
            // The slope stays as it was.
            Assert.Equal(5 / new XYZ(5, 5, 5).GetLength(), direction.Z, 9);
        }

        // Connect Anything and Remove Between turn the moved run the same way, about a vertical
        // axis, until its end faces the target's end in plan.
        [Fact]
        public void ARunAlreadyFacingASlopedTargetInPlanIsNotTurned()
        {
            var document = new Document("Model.rvt");
            var moved = Run(document, XYZ.Zero, new XYZ(10, 0, 0));
            // Sloped one in one, rising towards the moved run's end.
            var target = Run(document, new XYZ(20, 0, -10), new XYZ(12, 0, -2));
            Connector end(Pipe pipe, XYZ origin, XYZ outwards)
            {
                var connector = new Connector(pipe.ConnectorManager, 0) { Origin = origin, CoordinateSystem = new Transform(Transform.Identity) { BasisZ = outwards } };
                pipe.ConnectorManager.Connectors.Insert(connector);
                return connector;
            }

            ProductivityToolUtils.MatchRotationByConnectors(document, end(moved, new XYZ(10, 0, 0), XYZ.BasisX),
                end(target, new XYZ(12, 0, -2), new XYZ(-1, 0, 1).Normalize()), new List<ElementId> { moved.Id });

            Assert.True(Direction(moved).IsAlmostEqualTo(XYZ.BasisX));
        }
    }
}
