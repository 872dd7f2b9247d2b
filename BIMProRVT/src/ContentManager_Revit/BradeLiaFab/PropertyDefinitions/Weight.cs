/*
 * Reads an element's weight as a nullable double. Fabrication parts use the built-in Revit weight,
 * and other elements use a parameter named "Weight".
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using static BradeLia.Revit.PropertyData.PropDefs;

namespace ContentManager_Revit.BradeLiaFab.PropertyDefinitions
{
	public class Weight : BradeLiaFab_PropertyDefinition<double?>
	{
		public Weight( ) : base ( new PropertyKey ( Weight.Type , "Weight" , new List<string>() )) { }
		public const string Type = "BradeLiaFabProperty_Weight";
		public override double? ReadPropertyValue( Element source , Element prop = null )
		{
			if ( source is FabricationPart)
			{
				return BuiltInRevit.Weight.GetProperty(source).Value as double?;
			}
			else
			{
				// An element without that parameter gives null; otherwise AsDouble returns the
				// value in Revit's internal units.
				return source.LookupParameter("Weight")?.AsDouble();
			}
		}
	}
}
