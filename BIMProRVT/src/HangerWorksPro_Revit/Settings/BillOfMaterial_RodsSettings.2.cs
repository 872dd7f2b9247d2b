/*
 * Describes the rod row of a bill of materials, holding size, total length, anchor description and
 * extension as text, and lists three of them as tab items.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings{
	public class BillOfMaterial_RodsSettings:IPropertiesParsable
	{
		public string RodSize{get;set;}

		public string TotalRodLength{get;set;}

		public string RodAnchorDescription{get;set;}

		public string RodExtension{get;set;}

		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Rod Size",RodSize,false,11),
				new TabItem("Total Rod Length",TotalRodLength,false,11), 
				new TabItem("Rod Extension", RodExtension,false,11)
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_RodsSettings;

			if(o == null) return false;

			// Equality covers size, total length and extension as case-sensitive strings, with two
			// nulls counting as a match.
			return string.Equals(RodSize,o.RodSize) && string.Equals(TotalRodLength,o.TotalRodLength) && string.Equals(RodExtension, o.RodExtension);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 19;

				return ((hash * 23) + RodSize?.GetHashCode())
					?? (0 ^ ((hash * 23) + TotalRodLength?.GetHashCode()))
					?? (0 ^ ((hash * 23) + RodExtension?.GetHashCode()))
					?? 0;
			}
		}
	}
}
