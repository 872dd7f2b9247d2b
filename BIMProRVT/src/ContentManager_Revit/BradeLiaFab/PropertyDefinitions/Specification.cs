/*
 * Reads a fabrication part's specification name by resolving its specification id through the
 * document's fabrication configuration. Every other element returns an empty string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class Specification : BradeLiaFab_PropertyDefinition<string>
	{
		public Specification( ) : base ( new PropertyKey ( Specification.Type , "Specification" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_Specification";
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty ;
			if( source is FabricationPart part)
			{
				// The configuration is fetched from the part's own document on each call.
				returnValue = FabricationConfiguration.GetFabricationConfiguration(source.Document).GetSpecificationName(part.Specification);
			}

			return returnValue;
		}
	}
}
