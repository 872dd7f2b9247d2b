using BradeLia.Maths.Units;
using DirectShapeControl.Model.Hangers.Dimensions;
using Xunit;

namespace BIMPro.Tests.DirectShapeControl
{
    // Catalog lookups: the clevis hanger tables.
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
    }
}
