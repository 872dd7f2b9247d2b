using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // A sequence rule divides a run into positions between a start and an end offset.
    public class SequenceTests
    {
        // An even rule given a count places that many positions, equally spaced, from the start
        // offset to the end offset.
        [Fact]
        public void AnEvenRuleWithACountPlacesThatManyEquallySpacedPositions()
        {
            var rule = new EvenSpacingRule<Length>(new Length(1.0), new Length(1.0), 5, SequenceType.Even);

            var sequence = rule.GetSequence(new Length(10.0));

            Assert.Equal(new[] { 1.0, 3.0, 5.0, 7.0, 9.0 }, sequence.Distribution);
        }
    }
}
