using Autodesk.Revit.DB;
using MelleVik.MepSystems;
using Xunit;

namespace BIMPro.Tests.Hangers
{
    // The service an MEP system part belongs to, as the system graph names it.
    public class MepSystemServiceTests
    {
        [Fact]
        public void ConduitFittingWithoutSystemTypeIsElectrical()
        {
            var doc = new Document("Model.rvt");
            var fitting = doc.AddElement(new FamilyInstance());
            fitting.Category = doc.GetCategory(new ElementId(BuiltInCategory.OST_ConduitFitting));

            Assert.Equal("Electrical", ConnectableBase.GetServiceNameOfElement(fitting));
        }
    }
}
