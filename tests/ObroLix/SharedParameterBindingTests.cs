/*
 * Binds a text shared parameter to the assemblies category as a type binding and checks that
 * HasSharedParameter finds it by name.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Parameters;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The spool commands check that the shared parameters they need are bound to assemblies.
    public class SharedParameterBindingTests
    {
        [Fact]
        public void AParameterBoundAsATypeParameterIsFound()
        {
            var document = new Document("Model.rvt");
            var assemblies = new ElementId(BuiltInCategory.OST_Assemblies);
            var categories = new CategorySet();
            categories.Insert(document.GetCategory(assemblies));
            // A TypeBinding rather than an instance binding, so the lookup must accept type
            // bindings.
            document.ParameterBindings.Insert(new ExternalDefinition { Name = "m_spool_map_name", DataType = SpecTypeId.String.Text }, new TypeBinding(categories));

            Assert.True(document.HasSharedParameter(assemblies, "m_spool_map_name"));
        }
    }
}
