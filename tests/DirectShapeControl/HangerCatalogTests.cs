using BradeLia.Maths.Units;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.WeldedBeamAttachment.WeldedBeamAttachmentDimensions;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // Catalog lookups: the clevis hanger and welded beam attachment tables.
    public class HangerCatalogTests
    {
        private static Length Inches(string text) => new Length(text, LengthUnits.FractionalFootInches);

        // The clevis tables answer the largest pipe they hold.
        [Fact]
        public void ClevisTablesKnowTheirLargestPipe()
        {
            Assert.True(ClevisHangerDimensions.MaxMepSize == Inches("0' 36\""));
            Assert.True(ShieldClevisHangerDimensions.MaxMepSize == Inches("0' 36\""));
        }

        // The shield of each pipe size is as wide inside as the pipe it carries.
        [Fact]
        public void ShieldClevisShieldFitsThePipeOfItsRow()
        {
            var twoInch = ShieldClevisHangerDimensions.GetDimensionsBySize(Inches("0' 2\"").Value);

            Assert.True(twoInch.MepSize == Inches("0' 2\""));
            Assert.True(twoInch.ShieldID == twoInch.MepSize);
        }

        // The gap between the attachment's walls grows with the rod: the 3/4" rod's lies between
        // the 5/8" rod's and the 7/8" rod's.
        [Fact]
        public void WeldedBeamAttachmentGapGrowsWithTheRod()
        {
            var fiveEighths = WeldedBeamAttachmentPofileDimensions.GetDimensionsBySize(Inches("5/8\"").Value);
            var threeQuarters = WeldedBeamAttachmentPofileDimensions.GetDimensionsBySize(Inches("3/4\"").Value);
            var sevenEighths = WeldedBeamAttachmentPofileDimensions.GetDimensionsBySize(Inches("7/8\"").Value);

            Assert.True(threeQuarters.S == Inches("0' 1 3/4\""));
            Assert.True(fiveEighths.S < threeQuarters.S && threeQuarters.S < sevenEighths.S);
        }
    }
}
