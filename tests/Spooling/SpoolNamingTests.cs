/*
 * Checks SpoolHelpers' static naming functions. It tests splitting a spool name into a prefix and
 * a trailing number, either as an int or as text that keeps leading zeros. It also tests deciding
 * whether a proposed name is already taken, given the existing names and the names to ignore.
 */
using System.Collections.Generic;
using Spooling;
using Xunit;

namespace BIMPro.Tests.Spooling
{
    // Spool names are a prefix and a running number; a new name is refused when another spool
    // already carries it.
    public class SpoolNamingTests
    {
        /// <summary>
        /// Only the trailing digits count as the number: the "2" inside "L2-MECH-" stays in the
        /// prefix, and a name ending without digits gives 0.
        /// </summary>
        [Theory]
        [InlineData("SP-012", "SP-", 12)]
        [InlineData("L2-MECH-7", "L2-MECH-", 7)]
        [InlineData("SP-", "SP-", 0)]
        public void ASpoolNameSplitsIntoPrefixAndTrailingNumber(string name, string expectedPrefix, int expectedNumber)
        {
            SpoolHelpers.GetPrefixSuffix(name, out string prefix, out int number);

            Assert.Equal(expectedPrefix, prefix);
            Assert.Equal(expectedNumber, number);
        }

        [Fact]
        public void TheNumberKeepsItsLeadingZerosAsText()
        {
            // The text form keeps "007", where the int form would give 7.
            SpoolHelpers.GetPrefixSuffixAsString("SP-007", out string prefix, out string suffix);

            Assert.Equal("SP-", prefix);
            Assert.Equal("007", suffix);
        }

        [Fact]
        public void ANameIsInUseOnlyWhenAnotherSpoolHasExactlyIt()
        {
            var existing = new List<string> { "SP-1", "SP-2", "SP-10" };
            var ignored = new List<string>();

            // Only an exact match counts: "SP-3" is free although "SP-1" and "SP-10" exist, and
            // "sp-2" is free because the comparison is case-sensitive.
            Assert.True(SpoolHelpers.IsSpoolNameInUse(existing, ignored, "SP-2"));
            Assert.False(SpoolHelpers.IsSpoolNameInUse(existing, ignored, "SP-3"));
            Assert.False(SpoolHelpers.IsSpoolNameInUse(existing, ignored, "sp-2"));
        }

        [Fact]
        public void TheSpoolBeingRenamedDoesNotBlockItsOwnName()
        {
            // The spool's own current name is passed as ignorable, so keeping it is allowed.
            var existing = new List<string> { "SP-1", "SP-2" };

            // An ignored name frees only itself: "SP-2" may be kept, but "SP-1" is still taken by
            // the other spool.
            Assert.False(SpoolHelpers.IsSpoolNameInUse(existing, new List<string> { "SP-2" }, "SP-2"));
            Assert.True(SpoolHelpers.IsSpoolNameInUse(existing, new List<string> { "SP-2" }, "SP-1"));
        }
    }
}
