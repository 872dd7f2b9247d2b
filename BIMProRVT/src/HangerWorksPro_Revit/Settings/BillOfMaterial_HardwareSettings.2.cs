/*
 * Gives bill-of-material settings a shared Quantity with value equality. A hardware row builds on
 * it and adds a description and a rod diameter.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings{
	/// <summary>
	/// Equality here looks only at Quantity and accepts any subclass, so each derived class shown
	/// overrides Equals to add its own fields.
	/// </summary>
	public abstract class HangerManagerCountable
	{
		public int Quantity{get;set;}

		public HangerManagerCountable(){}

		public HangerManagerCountable(int quantity) 
		{
			Quantity = quantity;
		}

		public override bool Equals(object obj)
		{
		   var c = (obj as HangerManagerCountable);

		   if(c == null) return false;

		   return Quantity.Equals(c.Quantity);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				return (int)19 * 23 + Quantity.GetHashCode();
			}
		}
	} 

	public class BillOfMaterial_HardwareSettings:HangerManagerCountable, IPropertiesParsable
	{
		public string Description{get;set;}

		public string RodDiameter{get;set;}

		/// <summary>
		/// Only quantity and description are listed, although RodDiameter still takes part in
		/// equality.
		/// </summary>
		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Hardware Quantity",Quantity,false,11),
				new TabItem("Hardware Description",Description,false,11)
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_HardwareSettings;

			if(o == null) return false;

			// The cast has already ruled out other types, so base.Equals compares only Quantity
			// before the two strings are checked.
			return base.Equals(obj)  && string.Equals(Description,o.Description) && string.Equals(RodDiameter,o.RodDiameter);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = 19;

				return (base.GetHashCode() ^ ((hash * 23) + Description?.GetHashCode()))
					?? (0 ^ ((hash * 23) + RodDiameter?.GetHashCode()))
					?? 0;
			}
		}

	}
}
