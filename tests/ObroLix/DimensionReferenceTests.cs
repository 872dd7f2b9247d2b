using System.Collections.Generic;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Extensions;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Spool sheet dimensions find the reference they were made on again from its stored point.
    public class DimensionReferenceTests
    {
        // The closest face is found even when the stored point lies off the face's plane.
        [Fact]
        public void TheClosestFaceIsFoundAwayFromItsPlane()
        {
            var document = new Document("Model.rvt");
            var box = document.AddElement(new FamilyInstance());
            var top = new PlanarFace { Origin = XYZ.Zero, FaceNormal = XYZ.BasisZ, Reference = new Reference(box) };

            Assert.Same(top.Reference, new List<PlanarFace> { top }.GetClosestFaceReferenceByCoord(new XYZ(0.5, 0.5, 0.01)));
        }
    }
}
