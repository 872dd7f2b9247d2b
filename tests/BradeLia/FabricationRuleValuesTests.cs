/*
 * Puts one fabrication pipework part into a new document and gives it the built-in Mark parameter
 * holding "P-1". It then asks FabricationUtils.GetParametersAndPossibleValues about that one
 * category and checks that Mark offers exactly that value.
 */
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.FabricationServices;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // The values a rule condition offers for a category's parameters, gathered from the model's parts.
    public class FabricationRuleValuesTests
    {
        [Fact]
        public void ABuiltInParameterOffersTheValuesItHoldsInTheModel()
        {
            var doc = new Document();
            var part = doc.AddElement(new Element());
            part.Category = doc.GetCategory(new ElementId(BuiltInCategory.OST_FabricationPipework));
            var definition = new InternalDefinition
            {
                Name = "Mark",
                BuiltInParameter = BuiltInParameter.ALL_MODEL_MARK,
                Id = new ElementId(BuiltInParameter.ALL_MODEL_MARK),
            };
            part.AddParameter(new Parameter(definition, StorageType.String)).Set("P-1");

            // Single() on the result holds only because one category was asked for. Mark is then
            // picked out by its definition name, and Single fails again if that name appears
            // twice.
            var found = FabricationUtils.GetParametersAndPossibleValues(doc, new[] { BuiltInCategory.OST_FabricationPipework });

            var mark = found.Single().FabParametersValues.Single(p => p.Parameter.Name == "Mark");
            Assert.Equal(new[] { "P-1" }, mark.PossibleValues.Select(v => v.DisplayValue));
        }
    }
}
