/*
 * Reads the abbreviation of a fabrication part's specification by resolving the part's
 * specification id through its document's fabrication configuration. Non-fabrication elements give
 * an empty string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class SpecificationAbbreviation : BradeLiaFab_PropertyDefinition<string>
	{
		public SpecificationAbbreviation( ) : base ( new PropertyKey ( SpecificationAbbreviation.Type , "SpecificationAbbreviation" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_SpecificationAbbreviation";
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty ;
			if( source is FabricationPart part)
			{
				// The configuration is looked up from the part's own document on each call.
				returnValue = FabricationConfiguration.GetFabricationConfiguration(source.Document).GetSpecificationAbbreviation(part.Specification);
			}

			return returnValue;
		}
	}
}
