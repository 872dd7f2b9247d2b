/*
 * Names the source an element came from. MEP curves give their element name, family instances give
 * their type's family name, and fabrication parts give the family name from the fabrication
 * helpers. Any other element gives an empty string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Data;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class SourceName : BradeLiaFab_PropertyDefinition<string>
	{
		public SourceName( ) : base ( new PropertyKey ( SourceName.Type , "SourceName" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_SourceName";
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty ;
			if( source is MEPCurve curve )
			{
				returnValue = curve.Name;
			}
			else if(source is FamilyInstance instance)
			{
				returnValue = instance.Symbol.FamilyName;
			}
			else if( source is FabricationPart part )
			{
				returnValue = FabricationParts.GetFabPartFamilyName( part );
			}
			return returnValue;
		}
	}
}
