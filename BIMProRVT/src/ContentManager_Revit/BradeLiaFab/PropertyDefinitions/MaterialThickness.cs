/*
 * Reads a part's material thickness as a nullable double. Fabrication parts use the BIMPro
 * thickness property, and other elements use the built-in Revit thickness.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class MaterialThickness : BradeLiaFab_PropertyDefinition<double?>
	{
		public MaterialThickness( ) : base ( new PropertyKey ( MaterialThickness.Type , "MaterialThickness" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_PartThickness";
		public override double? ReadPropertyValue( Element source , Element prop = null )
		{
			if( source is FabricationPart )
			{
				return PropDefs.BIMPro.m_part_material_thickness.GetProperty( source )?.Value as double?;
			}
			// A missing property, or a value not boxed as double, returns null rather than zero.
			return BuiltInRevit.PartMaterialThickness.GetProperty( source )?.Value as double?;
		}
	}
}
