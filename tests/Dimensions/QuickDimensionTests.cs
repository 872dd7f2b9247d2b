using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.DimensionRules;
using Dimensions_Revit;
using Xunit;

namespace BIMPro.Tests.Dimensions
{
    // Quick Dimension reads its rules against the model's dimension types, then dimensions each part
    // of a run between the references its connectors give.
    public class QuickDimensionTests
    {
        private readonly Document doc = new Document("Spools.rvt");

        // A model may hold linear dimension types and no angular one: the rules still open, and an
        // angle rule keeps the type it names.
        [Fact]
        public void AModelWithoutAnAngularDimensionTypeStillOpensTheRules()
        {
            doc.AddElement(new DimensionType { Name = "Linear - 3/32\" Arial", FamilyName = "Linear Dimension Style", StyleType = DimensionStyleType.Linear });
            var settings = new DimensionSettings_4_4_2_2();
            var angles = new DimensionRule_Angles_4_4_2_2 { DimensionType = "Angular - 3/32\" Arial" };
            settings.DimensionRules.Add(angles);

            var model = new DimensionDataModel_Revit_4_4_2_2(doc, settings);

            Assert.Contains(angles, model.Rules);
            Assert.Equal("Angular - 3/32\" Arial", angles.DimensionType);

            // The dimension rules of the first version read the same.
            var firstVersionAngles = new DimensionRule_Angles { DimensionType = "Angular - 3/32\" Arial" };
            new DimensionDataModel_Revit(doc, new DimensionSettings { DimensionRules = { firstVersionAngles } });
            Assert.Equal("Angular - 3/32\" Arial", firstVersionAngles.DimensionType);
        }
    }
}
