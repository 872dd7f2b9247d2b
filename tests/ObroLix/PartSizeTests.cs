using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using ObroLix.HELPERS.Extensions;
using Xunit;
using ConnectorData = BradeLia.Geometry.ConnectorData;

namespace BIMPro.Tests.ObroLix
{
    // The size text of a part, as spool sheets, tags and uploads show it.
    public class PartSizeTests
    {
        // An aerator's size is read from its product size description.
        [Theory]
        [InlineData("4\" x 4\"", "4\"")]
        [InlineData("1-1/2\"", "1 1/2\"")]
        public void AnAeratorIsSizedByTheFirstSizeOfItsDescription(string description, string size)
        {
            var document = new Document();
            var aerator = document.AddElement(new FabricationPart { ProductSizeDescription = description });

            var shown = aerator.GetSize(new List<Element>(), FormType.Aerator, MepType.Pipe, RevitElementType.FabricationPart, "Pipework", new List<ConnectorData>());

            Assert.Equal(size, shown);
        }
    }
}
