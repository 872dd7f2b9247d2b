/*
 * Reads the end preparation of an element's second end, choosing it by the MEP type property.
 * Ducts use the second non-curve connector by id and pipes use the last one. Any other type, or a
 * missing type, gives an empty string. The chosen connector is named as in EndPrep1.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class EndPrep2 : BradeLiaFab_PropertyDefinition<string>
	{
		public EndPrep2( ) : base ( new PropertyKey ( EndPrep2.Type , "EndPrep2" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_EndPrep2";
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty;
			var connectors = Connectors.GetConnectorsSortedById(source).Where(conn => conn.ConnectorType != ConnectorType.Curve);
			if (connectors == null)
			{
				return returnValue;
			}
			Connector connectorToUse = null;
			// A missing property yields a null enum, which matches neither case and leaves
			// connectorToUse null.
			switch( BradeLia.Revit.PropertyData.PropDefs.BradeLiaFabDefaults.MEPType.GetProperty(source)?.Value.ToString().GetEnum<MepType>() )
			{
				case MepType.Duct:
					var ducts = connectors.ToArray();
					if (ducts.Length > 1)
						connectorToUse = ducts[1];
					break;
				case MepType.Pipe:
					// For a pipe with one end, the last connector is also the first, so this
					// returns the same end as EndPrep1.
					connectorToUse = connectors.LastOrDefault();
					break;
			}
			if( connectorToUse != null )
			{
				if( source is FabricationPart )
				{
					var fabricConfig = FabricationConfiguration.GetFabricationConfiguration( source.Document );
					FabricationConnectorInfo conInfo = connectorToUse.GetFabricationConnectorInfo();
					returnValue = fabricConfig.GetFabricationConnectorName(conInfo.BodyConnectorId);
				}
				else
				{
					returnValue = connectorToUse.Description;
				}
			}
			return returnValue;
		}
	}
}
