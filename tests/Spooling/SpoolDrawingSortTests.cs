using System.Collections.Generic;
using System.Linq;
using PriraFen.Controllers_CAD;
using Xunit;

namespace BIMPro.Tests.Spooling
{
    // Spool drawings of the CAD server sort by name, with the numbers in a name compared as numbers.
    public class SpoolDrawingSortTests
    {
        [Theory]
        [InlineData("")]
        [InlineData(null)]
        public void ADrawingWithoutANameSortsFirst(string noName)
        {
            var drawings = new List<Drawing>
            {
                new Drawing { Name = "SP-10" },
                new Drawing { Name = noName },
                new Drawing { Name = "SP-2" },
            };

            drawings.Sort();

            Assert.Equal(new[] { noName, "SP-2", "SP-10" }, drawings.Select(d => d.Name));
        }
    }
}
