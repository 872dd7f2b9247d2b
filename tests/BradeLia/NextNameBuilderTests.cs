/*
 * Checks the GetNextAvailableName extension on name lists and the NextNameBuilder class, both of
 * which continue the number at the end of existing names.
 */
using System.Collections.Generic;
using BradeLia.Net.Utilities;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // New rules, spools and copies get the next free name of their series.
    public class NextNameBuilderTests
    {
        [Fact]
        public void TheNextNameContinuesTheSeriesInItsOwnFormat()
        {
            // The padding of the series is kept, so "Wall_02" is followed by "Wall_03". "Spool-9"
            // has no padding and grows to "Spool-10".
            Assert.Equal("Wall_03", new List<string> { "Wall_01", "Wall_02" }.GetNextAvailableName());
            Assert.Equal("Spool-10", new List<string> { "Spool-8", "Spool-9" }.GetNextAvailableName());
        }

        [Fact]
        public void ARuleNameGetsANumberOnlyOnceTheBareNameIsTaken()
        {
            Assert.Equal("New Rule", new List<string>().GetNextAvailableName("New Rule", " "));
            Assert.Equal("New Rule 2", new List<string> { "New Rule" }.GetNextAvailableName("New Rule", " "));
        }

        [Fact]
        public void FillingGapsNeverHandsOutTheSameNameTwice()
        {
            var builder = new NextNameBuilder(new List<string> { "Wall_01", "Wall_03" }) { BaseName = "Wall", Delimiter = "_" };

            // Passing true fills the gap at 02 first. The builder keeps what it handed out, so the
            // next call goes on to 04 instead of giving 02 again.
            Assert.Equal("Wall_02", builder.GetNextAvailableName(true));
            Assert.Equal("Wall_04", builder.GetNextAvailableName(true));
        }
    }
}
