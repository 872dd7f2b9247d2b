/*
 * Reports the end-preparation name of a duct's fourth non-curve connector, following the same
 * pattern as EndPrep1 to EndPrep3, which each pick one connector by position in id order. Pipes
 * and all other MEP types give an empty string.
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
	public class EndPrep4 : BradeLiaFab_PropertyDefinition<string>
	{
		public EndPrep4( ) : base ( new PropertyKey ( EndPrep4.Type , "EndPrep4" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_EndPrep4";
		/// <summary>
		/// Ducts only: name of the fourth non-curve connector in id order, or empty when there are
		/// three or fewer.
		/// </summary>
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty;
			// Sorting by id fixes the connector order, so index 3 below points to the same end
			// each time the element is read. Curve connectors are dropped so they do not count as
			// ends.
			var connectors = Connectors.GetConnectorsSortedById(source).Where(conn => conn.ConnectorType != ConnectorType.Curve);
			if (connectors == null)
			{
				return returnValue;
			}
			// If the MEPType property is missing, the null-conditional chain yields null. That
			// fails the Duct test and leaves the result empty.
			var mepType = BradeLia.Revit.PropertyData.PropDefs.BradeLiaFabDefaults.MEPType.GetProperty(source)?.Value.ToString().GetEnum<MepType>();
			if( mepType == MepType.Duct )
			{
				var ducts = connectors.ToArray();
				if(ducts.Length > 3)
				{
					// Fabrication parts take the fabrication connector name; other elements take
					// the connector description.
					var connector = ducts[3];
					if( source is FabricationPart part )
					{
                               var fabricConfig = FabricationConfiguration.GetFabricationConfiguration(source.Document);
                               FabricationConnectorInfo conInfo = connector.GetFabricationConnectorInfo();
                               returnValue = fabricConfig.GetFabricationConnectorName(conInfo.BodyConnectorId);
                    }
					else
					{
						returnValue = connector.Description;
					}
				}
				
			}

			return returnValue;
		}
	}
}
