using Autodesk.Revit.DB;
using Revit_Core.Cache;
using Xunit;

namespace BIMPro.Tests.Sheets
{
    // The spool sheet settings of a model are read once and kept until the cache is cleared.
    public class SpoolSheetSettingsCacheTests
    {
        [Fact]
        public void ClearedSettingsAreReadAgain()
        {
            var doc = new Document("Cached settings.rvt");
            var first = SpoolSheetSettingsCache.Instance(doc);
            Assert.Same(first, SpoolSheetSettingsCache.Instance(doc));

            SpoolSheetSettingsCache.ClearCache(doc);
            Assert.NotSame(first, SpoolSheetSettingsCache.Instance(doc));
        }
    }
}
