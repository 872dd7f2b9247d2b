/*
 * Checks EvaluationType.EvaluateAsMeasurement and the Length and Weight types it relies on. These
 * read text in feet, inches, fractions or millimetres and compare the values, falling back to
 * comparing the text.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // Rule conditions compare a property's text with the value typed in the rule: measurements by
    // their value in internal units, everything else as text.
    public class MeasurementEvaluationTests
    {
        /// <summary>
        /// Worked values: 1' is 12". 1' 7 5/8" is 12 + 7.625 = 19.625". 25 mm is under 1", since 1"
        /// is 25.4 mm. 3/4" is below 1", so greater-or-equal gives false.
        /// </summary>
        [Theory]
        [InlineData(EvaluationType.EqualTo, "1'", "12\"", true)]
        [InlineData(EvaluationType.EqualTo, "1' 7 5/8\"", "19.625\"", true)]
        [InlineData(EvaluationType.IsGreaterThan, "1' 6\"", "1'", true)]
        [InlineData(EvaluationType.IsLessThan, "25 mm", "1\"", true)]
        [InlineData(EvaluationType.IsGreaterThanOrEqualTo, "3/4\"", "1\"", false)]
        public void LengthsWrittenInDifferentUnitsCompareByValue(EvaluationType evaluation, string left, string right, bool expected)
        {
            Assert.Equal(expected, evaluation.EvaluateAsMeasurement(left, right));
        }

        [Fact]
        public void AUnitlessNumberIsComparedOnlyWhenAllowed()
        {
            // "1" against one foot: unitless values are compared with the other side's internal value (feet).
            Assert.True(EvaluationType.EqualTo.EvaluateAsMeasurement("1", "1'"));
            // With allowUnitless false the bare "1" is no longer taken as feet, so the same pair
            // stops being equal.
            Assert.False(EvaluationType.EqualTo.EvaluateAsMeasurement("1", "1'", allowUnitless: false));
        }

        [Fact]
        public void TextThatIsNoMeasurementFallsBackToATextComparison()
        {
            // Both texts are compared without regard to case, and Contains looks for the right
            // text inside the left.
            Assert.True(EvaluationType.EqualTo.EvaluateAsMeasurement("Sched 40", "sched 40"));
            Assert.True(EvaluationType.Contains.EvaluateAsMeasurement("1' 6\" Pipe", "pipe"));
        }

        [Fact]
        public void ALengthReadsFeetAndInchesAndShowsThemBack()
        {
            var length = new Length("1' 7 5/8\"");

            Assert.True(length.StringParseSuccess);
            // The indexer gives the length in the unit asked for: 12 + 7.625 = 19.625 inches,
            // checked to nine decimals. DisplayValue writes it back in feet, inches and a
            // fraction.
            Assert.Equal(19.625, length[LengthUnits.DecimalInches], 9);
            Assert.Equal("1' 7 5/8\"", length.DisplayValue);
            // Text that is no length sets StringParseSuccess to false instead of throwing.
            Assert.False(new Length("seven feet").StringParseSuccess);
        }

        [Fact]
        public void AWeightWithoutUnitsIsReadInTheGivenDefaultUnits()
        {
            var weight = new Weight("5", BRADELIA_WeightUnits.PoundsMass);

            Assert.Equal(BRADELIA_WeightUnits.PoundsMass, weight.Units);
            Assert.Equal(5, weight.Value, 9);
        }
    }
}
