using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // After the shared parameters are loaded (product update, model maintenance), the bindings of
    // old FabPro parameters are removed; the plug-in's own custom parameters keep theirs.
    public class UnusedParametersTests
    {
        [Fact]
        public void OnlyTheOldParametersLoseTheirBindings()
        {
            var doc = new Document("Model.rvt");
            var categories = new CategorySet();
            categories.Insert(doc.GetCategory(new ElementId(BuiltInCategory.OST_FabricationPipework)));
            var kept = new ExternalDefinition { Name = "Delivery Instructions", DataType = SpecTypeId.String.Text };
            var old = new ExternalDefinition { Name = "FP Color", DataType = SpecTypeId.String.Text };
            doc.ParameterBindings.Insert(kept, new InstanceBinding(categories));
            doc.ParameterBindings.Insert(old, new InstanceBinding(categories));

            DocUtils.ClearUnusedParameters(doc);

            Assert.True(doc.ParameterBindings.Contains(kept));
            Assert.False(doc.ParameterBindings.Contains(old));
        }
    }
}
