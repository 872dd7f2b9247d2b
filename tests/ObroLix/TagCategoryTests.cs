using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Annotations;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Quick Tag finds the element category a tag family annotates, and field points the tag category of an
    // element category, from the same table read both ways.
    public class TagCategoryTests
    {
        [Fact]
        public void EachTagCategoryLeadsBackToTheElementCategoryItTags()
        {
            Assert.Equal(BuiltInCategory.OST_FabricationPipeworkTags, TagUtils.ElementTagCategoryMappings[BuiltInCategory.OST_FabricationPipework]);
            Assert.All(TagUtils.ElementTagCategoryMappings, pair => Assert.Equal(pair.Key, TagUtils.TagElementCategoryMappings[pair.Value]));
        }
    }
}
