/*
 * Names a wire locking device for a bill-of-material row, shown as a single tab item.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace HangerWorksPro_Revit.Settings{
	public class BillOfMaterial_WireLockingDeviceSettings:HangerManagerCountable, IPropertiesParsable
	{
		public string WireLockingDevice{get;set;}

		public IEnumerable<TabItem> GetValues()
		{
			return new List<TabItem>(){
				new TabItem("Wire Locking Device",WireLockingDevice,false,11)
			};
		}

		public override bool Equals(object obj){
			var o = obj as BillOfMaterial_WireLockingDeviceSettings;

			if(o == null) return false;

			// Only the device name is compared. The inherited Quantity is ignored, so items that
			// differ only in quantity are equal.
			return string.Equals(WireLockingDevice,o.WireLockingDevice);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash = (int)19 * 23;
				// A null name makes the sum null, which gives a hash of 0.
				hash = (hash + WireLockingDevice?.GetHashCode()) ?? 0;
				return hash;
			}
		}
	}
}
