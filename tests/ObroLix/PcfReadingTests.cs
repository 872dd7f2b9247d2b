/*
 * Writes a one-component PCF file for a tee and reads it back through PcfItem.ReadFromFile. The
 * read runs inside a helper from another test class so the parse happens under comma-decimal
 * formatting.
 */
using System;
using System.IO;
using ObroLix.HELPERS.PCF;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The PCF export reads back the file the host writes for each part of a spool.
    public class PcfReadingTests
    {
        [Fact]
        public void ATeesPointsAndAttributesReadBackWholeInAnyCulture()
        {
            // A new GUID gives each run its own temporary file name.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pcf");
            // Only the first end point carries an end type. The branch point's fourth value is its
            // size.
            File.WriteAllLines(file, new[]
            {
                "UNITS-BORE INCH",
                "TEE",
                "    END-POINT 0.5 0 0 4 BW",
                "    END-POINT 12.5 0 0 4",
                "    CENTRE-POINT 6.5 0 0",
                "    BRANCH1-POINT 6.5 6.25 0 2",
                "    ITEM-ATTRIBUTE0 Material=\"Carbon Steel\"",
                "MATERIALS",
            });
            // If number parsing followed the current culture, "0.5" would not read back as 0.5
            // here.
            var item = MajImportCoordinateTests.UnderCommaDecimals(() => PcfItem.ReadFromFile(file, null));

            Assert.Equal("TEE", item.Name);
            Assert.Equal(new double?[] { 0.5, 12.5 }, item.EndPoints.ConvertAll(p => p.X));
            Assert.Equal("BW", item.EndPoints[0].EndType);
            // A missing end type is read as the text "None", not as null.
            Assert.Equal("None", item.EndPoints[1].EndType);
            Assert.Equal(6.5, item.CenterPoint.X);
            var branch = Assert.Single(item.BranchPoints);
            Assert.Equal((6.5, 6.25, 2.0), (branch.X.Value, branch.Y.Value, branch.Size));
            var attribute = Assert.Single(item.ItemAttributes);
            // The attribute's quotes are stripped from the stored value.
            Assert.Equal(("Material", "Carbon Steel"), (attribute.Name, attribute.Value));
        }
    }
}
