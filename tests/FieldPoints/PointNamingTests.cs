/*
 * Exercises the helpers that split a point name into prefix, optional separator and number, that
 * size the number's zero padding, and that build repeatable ids for hanger points.
 */
using System;
using FieldPoints.PointManager;
using Xunit;

namespace BIMPro.Tests.FieldPoints
{
    // Renumbering reads a point name as prefix, separator and number, and continues the numbering
    // of the names already in use; hanger points get ids made from the hanger's unique id.
    public class PointNamingTests
    {
        [Fact]
        public void APointNameSplitsIntoPrefixSeparatorAndNumber()
        {
            "FP-012".GetNamePrefixSuffix(out string prefix, out int number);

            // The prefix comes back without the separator, and "012" is read as 12 with its
            // leading zero dropped. GetNamePrefixWithSeparator keeps the "-".
            Assert.Equal("FP", prefix);
            Assert.Equal(12, number);
            Assert.Equal("FP-", "FP-012".GetNamePrefixWithSeparator());
            Assert.Equal("FP", PointManagerHelper.GetNamePrefix("FP-012"));
        }

        [Fact]
        public void ANameWithoutSeparatorKeepsItsWholePrefixAndNumber()
        {
            "FP012".GetNamePrefixSuffix(out string prefix, out int number);

            // With no separator, the split falls where the digits begin.
            Assert.Equal("FP", prefix);
            Assert.Equal(12, number);
        }

        [Fact]
        public void ANameWithoutNumberCountsAsZeroAndNoNameHasNoParts()
        {
            "Layout-".GetNamePrefixSuffix(out string prefix, out int number);
            // A trailing separator with nothing after it still strips to the bare prefix, and the
            // missing number reads as 0.
            Assert.Equal("Layout", prefix);
            Assert.Equal(0, number);

            string.Empty.GetNamePrefixSuffix(out prefix, out number);
            Assert.Equal(string.Empty, prefix);
            Assert.Equal(0, number);
            // Null input gives false or an empty string rather than throwing.
            Assert.False(PointManagerHelper.HasMatch(null));
            Assert.Equal(string.Empty, ((string)null).GetNamePrefixWithSeparator());
        }

        [Fact]
        public void TheNumberKeepsTheWidthOfTheNameItFollows()
        {
            // The width is the digit count of the existing number: "0007" has 4 digits, so the
            // next number is padded to 4.
            Assert.Equal(4, PointManagerHelper.GetSuffixPrecedingZeros("FP-0007"));
            // Without a number to copy, three digits are used.
            Assert.Equal(3, PointManagerHelper.GetSuffixPrecedingZeros("FP-"));
            Assert.Equal(3, PointManagerHelper.GetSuffixPrecedingZeros(null));
        }

        [Fact]
        public void AHangerPointIdIsRepeatableAndDiffersByPoint()
        {
            // The hanger id is treated as opaque text, and only its identity matters here.
            const string hanger = "5e1c2a54-7f4b-4a55-9a43-6c5bb2d3b0a1-0004a1b2";

            // The same hanger id and point number give the same id every time, and a change to
            // either input gives a different one. The result must parse as a GUID.
            string first = PointManagerHelper.GenerateItemGuid(hanger, 1);

            Assert.Equal(first, PointManagerHelper.GenerateItemGuid(hanger, 1));
            Assert.NotEqual(first, PointManagerHelper.GenerateItemGuid(hanger, 2));
            Assert.NotEqual(first, PointManagerHelper.GenerateItemGuid(hanger + "x", 1));
            Assert.True(Guid.TryParse(first, out _));
        }
    }
}
