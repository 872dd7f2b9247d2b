using System.Collections.Generic;
using BradeLia.Data;
using ObroLix.HELPERS.Views;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // The data mapper's source and target lists hold text entries (no property) beside properties,
    // and its settings window sorts them.
    public class PropertyOrTextViewSortTests
    {
        [Fact]
        public void AListOfTextEntriesAndPropertiesSortsTextFirstThenPropertiesByName()
        {
            var width = new PropertyOrTextView(new PropertyView("Width", PropertySource.None, "Width", "Model", true, null));
            var length = new PropertyOrTextView(new PropertyView("Length", PropertySource.None, "Length", "Model", true, null));
            var separator = new PropertyOrTextView("-");
            var items = new List<PropertyOrTextView> { width, separator, length };

            items.Sort();

            Assert.Equal(new[] { separator, length, width }, items);
        }
    }
}
