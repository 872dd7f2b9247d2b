/*
 * Reads a part's material gauge as a nullable int. Fabrication parts use the BIMPro gauge
 * property, and other elements use the built-in Revit gauge.
 */
using System.Collections.Generic;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs;
using Autodesk.Revit.DB;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class MaterialGauge : BradeLiaFab_PropertyDefinition<int?>
	{
		public MaterialGauge( ) : base ( new PropertyKey ( MaterialGauge.Type , "MaterialGauge" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_PartGauge";

		public override int? ReadPropertyValue( Element source , Element prop = null )
		{
			if( source is FabricationPart )
			{
				// The cast gives null when the property is missing or its value is not a boxed
				// int.
				return PropDefs.BIMPro.m_part_material_gauge.GetProperty( source )?.Value as int?;
			}
			return BuiltInRevit.MaterialGauge.GetProperty( source )?.Value as int?;
		}
	}
}
