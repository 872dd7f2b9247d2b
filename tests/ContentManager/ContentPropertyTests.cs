using Autodesk.Revit.DB;
using ContentManager_Revit.BradeLiaFab.PropertyDefinitions;
using Xunit;

namespace BIMPro.Tests.ContentManager
{
    // Content properties are read from the model's elements, with a parameter as the last resort.
    public class ContentPropertyTests
    {
        [Fact]
        public void AnElementWithoutACategoryTakesItsServiceNameFromTheSystemTypeParameter()
        {
            var doc = new Document("Model.rvt");
            var element = doc.AddElement(new Element());
            element.AddParameter(new Parameter(new InternalDefinition { Name = "System Type" }, StorageType.String)).Set("Domestic Cold Water");

            Assert.Equal("Domestic Cold Water", new ServiceName().ReadPropertyValue(element, null));
        }
    }
}
