using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.ProjectManagement;
using Xunit;
using Part = BIMPro.Tests.Sheets.SpoolSheetNumberingTests.Part;

namespace BIMPro.Tests.ProjectManagement
{
    // Each joint writes its data (joint id, size, ...) to one element of the joint; no two joints
    // share an element.
    public class JointDataElementTests
    {
        private static FabProObject_Revit Joint(Part part, Part primary, Part secondary) =>
            new FabProObject_Revit { BimProElement = part, JointPrimaryElement = primary, JointSecondaryElement = secondary };

        [Fact]
        public void AJointWhoseElementsAreAllTakenSwapsWithAJointThatHasAnotherFreeElement()
        {
            var document = new Document();
            var a = document.AddElement(new Element());
            var b = document.AddElement(new Element());
            var c = document.AddElement(new Element());
            Part partA = new Part(a), partB = new Part(b), partC = new Part(c);
            // The first joint takes a, the second b; the third finds a and b taken, and the
            // first joint can move on to c.
            var first = Joint(partA, partA, partC);
            var second = Joint(partB, partB, partC);
            var third = Joint(partA, partA, partB);
            var joints = new List<FabProObject_Revit> { first, second, third };

            FabProObjectExtensions_Revit.SetJointDataElements(joints, new List<Element> { a, b, c });

            Assert.Equal(new[] { first, second, third }, joints);
            Assert.Same(partC, first.JointDataElement);
            Assert.Same(partB, second.JointDataElement);
            Assert.Same(partA, third.JointDataElement);
        }
    }
}
