/*
 * Checks that joint offset settings are compared by physical length and fitting type, not by the
 * unit the length was entered in.
 */
using BradeLia.Maths.Units;
using HangerWorksPro.Settings;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // When two joint offset settings count as the same (hanger rules are compared this way).
    public class OffsetSettingsTests
    {
        [Fact]
        public void JointOffsetsInOtherUnitsAreTheSameButAnotherFittingTypeIsNot()
        {
            // 2 feet entered in fractional foot-inches equals 24 decimal inches, so the two
            // settings must match.
            var twoFeet = new Offset_Joints_Settings { Offset = new Length(2, LengthUnits.FractionalFootInches), FittingType = FittingTypes.FACE };
            var twentyFourInches = new Offset_Joints_Settings { Offset = new Length(24, LengthUnits.DecimalInches), FittingType = FittingTypes.FACE };
            // 25 inches is one inch longer, and that alone must break the match.
            var otherLength = new Offset_Joints_Settings { Offset = new Length(25, LengthUnits.DecimalInches), FittingType = FittingTypes.FACE };

            Assert.True(twoFeet.HasSameSettings(twentyFourInches));
            Assert.False(twoFeet.HasSameSettings(otherLength));

            // The clone changes only the fitting type, so that field alone decides this
            // comparison.
            var otherFitting = twoFeet.Clone();
            otherFitting.FittingType = FittingTypes.CENTER_LINE;
            Assert.False(twoFeet.HasSameSettings(otherFitting));
        }
    }
}
