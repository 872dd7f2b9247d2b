using CydeVio.UserControls;
using Xunit;

namespace BIMPro.Tests.CydeVio
{
    // A value typed into one cell of a multi-edit grid is parsed to the property type before it
    // is copied to the other selected rows.
    public class MultiEditTests
    {
        [Fact]
        public void TextParsesToANullableNumber()
        {
            Assert.True("12".TryParse(typeof(int?), out object value));
            Assert.Equal(12, value);
        }
    }
}
