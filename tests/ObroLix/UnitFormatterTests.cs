using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The unit formatters show the plug-in's values in the document's units and read text back.
    public class UnitFormatterTests
    {
        // Lengths show in fractional inches: the stand-in writes the number in that unit.
        [Fact]
        public void LengthsShowInInchesAndAWeightReadsBackAsShown()
        {
            var formatter = new UnitFormatter_4_4_2_2(new Document("Model.rvt"));

            Assert.Equal("18", formatter.Display(1.5, UnitType.Length));
            Assert.Equal(25, formatter.ReadVal(formatter.Display(25, UnitType.Weight), UnitType.Weight), 9);
        }

        [Fact]
        public void TheOlderFormatterShowsAndReadsTheSame()
        {
            var formatter = new UnitFormatter(new Document("Model.rvt"));

            Assert.Equal("18", formatter.Display(1.5, UnitType.Length));
            Assert.Equal(25, formatter.ReadVal(formatter.Display(25, UnitType.Weight), UnitType.Weight), 9);
        }

        // A diameter is given in inches and reads back in inches.
        [Fact]
        public void TheOlderFormatterReadsADiameterBackInInches()
        {
            var formatter = new UnitFormatter(new Document("Model.rvt"));

            Assert.Equal(2, formatter.ReadVal(formatter.Display(2, UnitType.Diameter), UnitType.Diameter), 6);
        }
    }
}
