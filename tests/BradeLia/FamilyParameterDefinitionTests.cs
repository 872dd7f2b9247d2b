using System.Collections.Generic;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // A family parameter definition is saved as its key (custom columns, reports) and rebuilt from it.
    public class FamilyParameterDefinitionTests
    {
        [Fact]
        public void ADefinitionRebuiltFromAKeyOfAPluginFamilyParameterIsOneAgain()
        {
            var key = new PropertyKey(FamilyParameterDefinition.Type, "Point Number", new List<string> { "Instance", "True" });

            Assert.True(new FamilyParameterDefinition(key).IsBIMProFamilyParameter);
        }
    }
}
