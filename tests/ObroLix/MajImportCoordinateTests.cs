using System;
using System.Globalization;
using Autodesk.Revit.DB;
using Revit_Core.Controllers;
using Xunit;

namespace BIMPro.Tests.ObroLix
{
    // Items read from a CAD export (MAJ import) carry their points as "x,y,z" in inches with a
    // dot for the decimals; they land at the same place on a machine whose decimal mark is a comma.
    public class MajImportCoordinateTests
    {
        // Reads under a culture whose decimal mark is a comma (the PCF reading tests read so too).
        internal static T UnderCommaDecimals<T>(Func<T> read)
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                return read();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AMissingItemIsPlacedAtItsExtentsAndConnectors()
        {
            var json = "{\"UniqueId\":\"" + Guid.NewGuid() + "\",\"ExtentsMin\":\"12.5,0,24\",\"ExtentsMax\":\"36.5,24,48\"," +
                       "\"Connectors\":[{\"Coordinate\":\"18.5,12,36\"}],\"Ancillaries\":[],\"CustomDatas\":[],\"Dimensions\":[]}";

            var item = UnderCommaDecimals(() => ValteZoMajItem.DeSerialize(json));

            Assert.True(item.ExtentsMinXYZ.IsAlmostEqualTo(new XYZ(12.5 / 12, 0, 2)));
            Assert.True(item.ExtentsMaxXYZ.IsAlmostEqualTo(new XYZ(36.5 / 12, 2, 4)));
            Assert.True(item.Connectors[0].CoordinateXYZ.IsAlmostEqualTo(new XYZ(18.5 / 12, 1, 3)));
        }

        [Fact]
        public void AStoredConnectorKeepsItsPosition()
        {
            var connector = UnderCommaDecimals(() => CadConnectorModel.DeSerializeOne("{\"Coordinate\":\"18.5,12,36\",\"Index\":1}"));

            Assert.True(connector.CoordinateXYZ.IsAlmostEqualTo(new XYZ(18.5 / 12, 1, 3)));
        }
    }
}
