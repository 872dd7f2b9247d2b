/*
 * Reads the end preparation of an element's first non-curve connector, in connector-id order, as
 * text. Fabrication parts report the connector name from the document's fabrication configuration,
 * and other elements report the connector's description. With no such connector the value is an
 * empty string.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class EndPrep1 : BradeLiaFab_PropertyDefinition<string>
    {
        public EndPrep1() : base(new PropertyKey(EndPrep1.Type, "EndPrep1", new List<string>())) { }
        public const string Type = "BradeLiaFabProperty_EndPrep1";
        public override string ReadPropertyValue(Element source, Element prop = null)
        {
            var returnValue = string.Empty;
            // Curve connectors are left out, so only real ends count toward "first".
            var connectors = Connectors.GetConnectorsSortedById(source).Where(conn => conn.ConnectorType != ConnectorType.Curve);
            if (connectors == null)
            {
                return returnValue;
            }
            var connector = connectors.FirstOrDefault();
            if (connector == null)
            {
                return returnValue;
            }
            if (source is FabricationPart part)
            {
                var fabricConfig = FabricationConfiguration.GetFabricationConfiguration(source.Document);
                var conInfo = connector.GetFabricationConnectorInfo();
                // The body connector id is looked up in the document's fabrication configuration
                // to get the configured connector name.
                returnValue = fabricConfig.GetFabricationConnectorName(conInfo.BodyConnectorId);
            }
            else
            {
                returnValue = connector.Description;
            }
            return returnValue;
        }
    }
}
