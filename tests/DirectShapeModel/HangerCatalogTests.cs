using System.Linq;
using BradeLia.Maths.Units;
using DirectShapeModel;
using DirectShapeModel.Hangers.Dimensions.Channels.Models;
using DirectShapeModel.Hardware.HardwareDimensions;
using Xunit;

namespace BIMPro.Tests.DirectShapeModel
{
    // Catalog lookups: tier channel sizes and the spring nut table.
    public class HangerCatalogTests
    {
        private static Length Inches(string text) => new Length(text, LengthUnits.FractionalFootInches);

        // A new strut tier is 1 5/8" x 1 5/8"; the size pick list can end with a mixed entry.
        [Fact]
        public void StrutTierDefaultsToOneAndFiveEighthsAndItsPickListCanOfferVaries()
        {
            var strut = new StrutChannel();

            Assert.Equal(Inches("0' 1 5/8\"")[LengthUnits.DecimalFeet], strut.DefaultChannelDepth.ChannelDepth, 6);
            Assert.Equal(Inches("0' 1 5/8\"")[LengthUnits.DecimalFeet], strut.DefaultChannelDepth.ChannelWidth, 6);
            Assert.Equal(strut.AvailableChannelSizes.Count, strut.GetDefaultItemFromAvailableChannelDepths().Count);

            var withVaries = strut.GetDefaultItemFromAvailableChannelDepths(true);
            Assert.Equal(strut.AvailableChannelSizes.Count + 1, withVaries.Count);
            Assert.Equal("<varies>", withVaries.Last().Name);
            Assert.Equal(strut.AvailableChannelSizes, withVaries.Take(strut.AvailableChannelSizes.Count).Select(item => item.Value as ChannelSize));
        }

        // The spring nut for a bolt is the smallest listed size not below it; anything above the
        // table gets the largest nut.
        [Fact]
        public void SpringNutLookupTakesTheNextSizeUpAndCapsAtTheLargest()
        {
            var smallest = SpringNutDimensions.GetDimensionsBySize(0);
            Assert.True(smallest.BoltSize == Inches("1/4\""));
            Assert.Same(smallest, SpringNutDimensions.GetDimensionsBySize(smallest.BoltSize.Value));

            var next = SpringNutDimensions.GetDimensionsBySize(smallest.BoltSize.Value * 1.01);
            Assert.True(next.BoltSize == Inches("5/16\""));
            Assert.True(next.Thickness == Inches("3/8\""));

            Assert.True(SpringNutDimensions.GetDimensionsBySize(double.MaxValue).BoltSize == Inches("7/8\""));
        }
    }
}
