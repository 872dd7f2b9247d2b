/*
 * Checks that RoundingConfiguration normalises the rod and strut rounding text when set and parses
 * it as whole inches when read.
 */
using System;
using DirectShapeManagement.Models;
using Xunit;

namespace BIMPro.Tests.DirectShapeModel
{
    // The rod and strut rounding steps of the rounding settings are kept as whole inches.
    public class HangerSettingsTests
    {
        [Fact]
        public void RoundingStepIsStoredWithAnInchMarkAndReadAsWholeInches()
        {
            // "6" gains an inch mark; "4\"" is kept as given.
            var rounding = new RoundingConfiguration { RodLengthRounding = "6", StrutLengthRounding = "4\"" };

            Assert.Equal("6\"", rounding.RodLengthRounding);
            Assert.Equal(6, rounding.RodRounding);
            Assert.Equal("4\"", rounding.StrutLengthRounding);
            Assert.Equal(4, rounding.StrutRounding);
        }

        [Fact]
        public void BlankRoundingStepBecomesZeroAndAFractionalStepIsRejected()
        {
            // A blank value with only an inch mark is stored as 0".
            var rounding = new RoundingConfiguration { StrutLengthRounding = " \" ", RodLengthRounding = "1.5\"" };

            Assert.Equal("0\"", rounding.StrutLengthRounding);
            Assert.Equal(0, rounding.StrutRounding);
            // The fractional value is accepted when set and fails only when parsed as whole
            // inches.
            Assert.Throws<FormatException>(() => rounding.RodRounding);
        }
    }
}
