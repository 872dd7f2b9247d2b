/*
 * Describes a channel row of a bill of materials as four text fields, exposes them as labelled tab
 * items, and compares instances by value.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings{
	public class BillOfMaterial_ChannelsSettings:IPropertiesParsable
	{
		public string Name{get;set;}

		public string Description{get;set;}

		public string StrutType{get;set;}

		public string TotalSupportLength{get;set;}

		/// <summary>
		/// Rows come out in a fixed order, each flagged false with the value 11, the same arguments
		/// the other bill-of-material settings pass.
		/// </summary>
		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Channel Name",Name,false,11),
				new TabItem("Channel Description",Description,false,11),
				new TabItem("Strut Type",StrutType,false,11),
				new TabItem("Strut Length",TotalSupportLength,false,11)
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_ChannelsSettings;

			if(o == null) return false;

			// The static string.Equals treats two nulls as equal, so fields left unset on both
			// sides still match. The comparison is case-sensitive.
			return string.Equals(Name,o.Name) && string.Equals(Description,o.Description) && string.Equals(StrutType,o.StrutType) && string.Equals(TotalSupportLength,o.TotalSupportLength);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 19;

				return ((hash * 23) + Name?.GetHashCode())
					?? (0 ^ ((hash * 23) + Description?.GetHashCode()))
					?? (0 ^ ((hash * 23) + StrutType?.GetHashCode()))
					?? (0 ^ ((hash * 23) + TotalSupportLength?.GetHashCode()))
					?? 0;
			}
		}
	}
}
