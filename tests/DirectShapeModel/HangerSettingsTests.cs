using System;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeManagement.Models;
using Xunit;

namespace BIMPro.Tests.DirectShapeModel
{
    // The rod and strut rounding settings: the step is kept as whole inches and rod lengths are
    // rounded up to it.
    public class HangerSettingsTests
    {
        [Fact]
        public void RoundingStepIsStoredInInchesAndRodLengthsRoundUpToIt()
        {
            var rounding = new RoundingConfiguration { IsRodLengthRounding = true, RodLengthRounding = "6" };

            Assert.Equal("6\"", rounding.RodLengthRounding);
            Assert.Equal(6, rounding.RodRounding);
            // 1.1 ft is 13.2", which rounds up to 18", or 1.5 ft; an exact multiple stays.
            Assert.Equal(1.5, rounding.GetRodRoundedLength(1.1), 6);
            Assert.Equal(1.5, rounding.GetRodRoundedLength(1.5), 6);

            rounding.IsRodLengthRounding = false;
            Assert.Equal(1.1, rounding.GetRodRoundedLength(1.1), 6);
        }

        [Fact]
        public void BlankRoundingStepBecomesZeroAndAFractionalStepIsRejected()
        {
            var rounding = new RoundingConfiguration { StrutLengthRounding = " \" ", RodLengthRounding = "1.5\"" };

            Assert.Equal("0\"", rounding.StrutLengthRounding);
            Assert.Equal(0, rounding.StrutRounding);
            Assert.Throws<FormatException>(() => rounding.RodRounding);
        }
    }
}
