using System.Collections.Generic;
using BradeLia.Net.Parameters;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // Multi-selection editing: a property shared by all selected items shows its value, else the "varies" marker.
    public class VariesParameterUtilsTests
    {
        [Fact]
        public void DoublesWithinToleranceShareAValue_OthersGiveTheMarker()
        {
            Assert.Equal(2.5, VariesParameterUtils.GetVariesValue(new List<double> { 2.5, 2.5000001 }, -1, 0.000001), 6);
            Assert.Equal(-1, VariesParameterUtils.GetVariesValue(new List<double> { 2.5, 2.6 }, -1, 0.000001));
            Assert.Equal("*varies*", VariesParameterUtils.GetVariesValue(new List<string>(), "*varies*"));
        }
    }
}
