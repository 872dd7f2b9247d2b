/*
 * Checks that cloning a hanger placement rule carries over its maximum straight length, brace type
 * and both bracing switches with their spacings.
 */
using BradeLia.Maths.Units;
using MelleVik.Commands;
using ObroLix.Hangers;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // A copied placement rule (the rules window's Copy) places hangers as the rule it came from.
    public class HangerPlacementRuleCopyTests
    {
        [Fact]
        public void ACopiedRuleKeepsItsMaximumStraightLengthAndItsBracing()
        {
            // Each length is distinct (20, 30 and 60 decimal feet) and both bracing switches are
            // on. A copy that dropped or swapped any of these values would show up as a mismatch.
            var rule = new HangerPlacementRule
            {
                MaxStraightLength = new Length(20, LengthUnits.DecimalFeet),
                SelectedBraceType = BraceType.Rigid,
                AddLateralBracing = true,
                LateralBracingSpacing = new Length(30, LengthUnits.DecimalFeet),
                AddLongitudinalSplayedBracing = true,
                LongitudinalSplayedBracingSpacing = new Length(60, LengthUnits.DecimalFeet),
            };

            var copy = rule.CloneHangerPlacementRule();

            // Lengths are read back in decimal feet to 9 places, so a copy that changed the unit
            // but kept the length would still pass.
            Assert.Equal(20, copy.MaxStraightLength[LengthUnits.DecimalFeet], 9);
            Assert.Equal(BraceType.Rigid, copy.SelectedBraceType);
            Assert.True(copy.AddLateralBracing);
            Assert.Equal(30, copy.LateralBracingSpacing[LengthUnits.DecimalFeet], 9);
            Assert.True(copy.AddLongitudinalSplayedBracing);
            Assert.Equal(60, copy.LongitudinalSplayedBracingSpacing[LengthUnits.DecimalFeet], 9);
        }
    }
}
