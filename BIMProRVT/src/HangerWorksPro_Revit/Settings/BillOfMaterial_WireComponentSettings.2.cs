/*
 * Names a wire component for a bill-of-material row, shown as a single tab item.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings{
	public class BillOfMaterial_WireComponentSettings:HangerManagerCountable, IPropertiesParsable
	{
		public string WireComponent{get;set;}

		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Wire Component",WireComponent,false,11)
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_WireComponentSettings;

			if(o == null) return false;

			// Only the component name is compared. The inherited Quantity is not, so items that
			// differ only in quantity are equal.
			return string.Equals(WireComponent,o.WireComponent);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = (int)19 * 23;
				// A null name makes the sum null, which gives a hash of 0.
				hash = (hash + WireComponent?.GetHashCode()) ?? 0;
				return hash;
			}
		}
	}
}
