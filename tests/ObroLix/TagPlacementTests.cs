using System.IO;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Annotations;
using ViewFrames;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Tags placed around elements (quick tags, spool sheets): a rule's "Leader Elbow" bends the leader.
    public class TagPlacementTests
    {
        [Fact]
        public void TagWithLeaderAndElbowGetsItsElbow()
        {
            var document = new Document(Path.Combine(Path.GetTempPath(), "Tag placement test model.rvt"));
            var view = ViewPlan.Create(document, ElementId.InvalidElementId, ElementId.InvalidElementId);
            var tagSymbol = document.AddElement(new FamilySymbol());
            // A 4 x 2 box centred on (2, 1): its top right is (4, 2).
            var element = document.AddElement(new FamilyInstance { BoundingBox = new BoundingBoxXYZ { Min = XYZ.Zero, Max = new XYZ(4, 2, 0) } });

            var tags = TagUtils.PlaceElementRelativeTags(view, new[] { element }, tagSymbol, true, true, false, AnnotationPositionType.TopRight);

            // Level with the head, halfway across to the element's centre.
            var tag = Assert.Single(tags);
            Assert.True(tag.GetLeaderElbow(tag.GetTaggedReferences()[0]).IsAlmostEqualTo(new XYZ(3, 2, 0)));
        }
    }
}
