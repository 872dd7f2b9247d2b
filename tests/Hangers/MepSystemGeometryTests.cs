using SydeNor.MepSystems.Geometry;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // The distance of a point to an MEP system line, as the system graph measures it.
    public class MepSystemGeometryTests
    {
        [Fact]
        public void PerpendicularDistanceIsToTheLineThroughTheSegmentNotToItsEnds()
        {
            var segment = new LineSegment(new Point(0, 0, 0), new Point(10, 0, 0));

            Assert.Equal(10, segment.Length, 9);
            Assert.Equal(4, segment.GetPerpendicularDistance(new Point(5, 4, 0)), 9);
            // Beyond the end the distance is still taken to the line, not to the end point.
            Assert.Equal(3, segment.GetPerpendicularDistance(new Point(20, 3, 0)), 9);
        }

        [Fact]
        public void ZeroLengthSegmentMeasuresToItsPoint()
        {
            var segment = new LineSegment(new Point(1, 1, 1), new Point(1, 1, 1));

            Assert.Equal(5, segment.GetPerpendicularDistance(new Point(4, 5, 1)), 9);
        }
    }
}
