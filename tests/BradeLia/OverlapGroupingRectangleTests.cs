using BradeLia.Geometry;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // Rectangles that touch or overlap are grouped together, whichever one is given first.
#pragma warning disable CS0618
    public class OverlapGroupingRectangleTests
    {
        [Fact]
        public void ARectangleInsideAnotherOverlapsItInEitherOrder()
        {
            var outer = new OverlapGroupingRectangle(10f, 0f, 0f, 10f, 0f, 0f);
            var inner = new OverlapGroupingRectangle(6f, 4f, 4f, 6f, 0f, 0f);

            Assert.True(outer.Equals(outer, inner));
            Assert.True(outer.Equals(inner, outer));
        }
    }
#pragma warning restore CS0618
}
