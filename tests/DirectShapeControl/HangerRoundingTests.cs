using DirectShapeControl.DirectShapeUtils;
using DirectShapeManagement.Models;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // Rod and strut lengths written to hangers are rounded up to the document's step, in inches.
    public class HangerRoundingTests
    {
        [Fact]
        public void RodLengthRoundsUpToTheNextStep_ExactStepsStay()
        {
            var config = new RoundingConfiguration { IsRodLengthRounding = true, RodLengthRounding = "6" };

            // 1.1 ft is 13.2 in, which goes up to 18 in.
            Assert.Equal(1.5, config.GetRodRoundedLength(1.1), 9);
            Assert.Equal(1.5, config.GetRodRoundedLength(1.5), 9);
            // The strut step is separate and off here: the strut length is left as it is.
            Assert.Equal(1.1, config.GetStrutRoundedLength(1.1), 9);
        }

        [Fact]
        public void LengthIsLeftAsItIsWithoutARoundingSetting()
        {
            Assert.Equal(1.1, ((RoundingConfiguration)null).GetRodRoundedLength(1.1), 9);
            Assert.Equal(1.1, new RoundingConfiguration { IsRodLengthRounding = false, RodLengthRounding = "6" }.GetRodRoundedLength(1.1), 9);
        }
    }
}
