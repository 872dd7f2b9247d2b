using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.PropertyData;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // The plug-in's shared parameter definitions find their parameter on an element by its GUID.
    public class SharedParameterDefinitionTests
    {
        // A hanger family carries both the double strut flag and the family version: each
        // definition reads its own parameter.
        [Fact]
        public void TheDoubleStrutFlagIsNotReadFromTheFamilyVersion()
        {
            var doc = new Document("Hangers.rvt");
            var hanger = doc.AddElement(new FamilyInstance());
            hanger.AddParameter(new Parameter(new ExternalDefinition { Name = "m_family_version", GUID = KeyDefs.BradeLia.FamilyVersion.GUID }, StorageType.Integer)).Set(7);
            hanger.AddParameter(new Parameter(new ExternalDefinition { Name = "m_double_strut", GUID = KeyDefs.HangerWorksPro.DoubleStrut.GUID }, StorageType.Integer)).Set(1);

            Assert.Equal(1, PropDefs.BIMPro.m_double_strut.RetrieveProperty(hanger).AsInteger());
            Assert.Equal(7, PropDefs.BIMPro.m_family_version.RetrieveProperty(hanger).AsInteger());
        }
    }
}
