using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // A bound line projected into a plane keeps its start point and runs on from it.
    public class LineProjectionTests
    {
        [Fact]
        public void AProjectedLineEndsAtItsOriginPlusTheProjectedRun()
        {
            var line = Line.CreateBound(new XYZ(5, 2, 1), new XYZ(8, 2, 1));
            var plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);

            var projected = line.ProjectIntoPlane_DoublePrecision(plane);

            Assert.True(projected.GetEndPoint(0).IsAlmostEqualTo(new XYZ(5, 2, 1)));
            Assert.True(projected.GetEndPoint(1).IsAlmostEqualTo(new XYZ(8, 2, 1)));
        }
    }
}
