/*
 * Chooses a service abbreviation for an element by its type and category. Fabrication parts read
 * their fabrication service. The listed MEP categories read the system type abbreviation, with a
 * built-in fallback. Anything else reports its element name.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
    public class ServiceAbbreviation : BradeLiaFab_PropertyDefinition<string>
	{
		public ServiceAbbreviation( ) : base ( new PropertyKey ( ServiceAbbreviation.Type , "ServiceAbbreviation" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_ServiceAbbreviation";
		/// <summary>
		/// Fabrication parts give the fabrication service abbreviation. Listed MEP categories give
		/// the system type abbreviation, else the built-in system abbreviation. Any other category
		/// gives the element name.
		/// </summary>
		public override string ReadPropertyValue( Element source , Element prop = null )
		{
			string returnValue = string.Empty ;
			if( source is FabricationPart )
			{
				// A missing property leaves null here rather than empty.
				returnValue = Class.FabricationPart.ServiceAbbreviation.GetProperty( source )?.DisplayValue;
			}
			else
			{
				var cat = source.Category;
				// An element with no category falls to the element name.
				switch( ( BuiltInCategory ) ( cat?.Id.GetValue_Integer() ?? ( int ) BuiltInCategory.INVALID ) )
				{
					case BuiltInCategory.OST_DuctCurves:
					case BuiltInCategory.OST_PipeCurves:
					case BuiltInCategory.OST_FabricationPipework:
					case BuiltInCategory.OST_FabricationHangers:
					case BuiltInCategory.OST_FabricationDuctwork:
					case BuiltInCategory.OST_LinearFabricationSchedule:
					case BuiltInCategory.OST_SpecialtyEquipment:
					case BuiltInCategory.OST_PipeFitting:
					case BuiltInCategory.OST_PipeAccessory:
						returnValue = Class.MEPSystemType.Abbreviation.GetProperty( source )?.DisplayValue;
						// The built-in system abbreviation is tried only when the system type
						// gives null, empty or whitespace.
						if( string.IsNullOrWhiteSpace( returnValue ) )
                    returnValue = BuiltInRevit.SystemAbbreviation.GetProperty( source )?.DisplayValue;
						break;
					default:
						// Categories outside the list report the element name instead of an
						// abbreviation.
						returnValue = Class.Element.Name.GetProperty( source )?.DisplayValue;
						break;
				}
			}

			// Each branch uses a null-conditional read, so the result can be null rather than
			// empty.
			return returnValue;
		}
	}
}
