/*
 * Wire-locking-device entry for the bill of material, showing just the device text. Quantity is
 * inherited but ignored, since equality and hashing go by the device string alone.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_WireLockingDeviceSettings : HangerManagerCountable, IPropertiesParsable
    {
        public string WireLockingDevice { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // A single TabItem is returned, and Quantity is not included.
            return new List<TabItem>()
            {
                new TabItem("Wire Locking Device", WireLockingDevice)
            };
        }

        public override bool Equals(object obj)
        {
            if(!(obj is BillOfMaterial_WireLockingDeviceSettings wireLockingDeviceSettings)) { return false; }

            // Ordinal comparison of the device text, and two null values count as equal.
            return string.Equals(this.WireLockingDevice, wireLockingDeviceSettings.WireLockingDevice);
        }

        public override int GetHashCode()
        {
            // Entries with a null device all hash to 0, which agrees with them being equal.
            return (19 * 23 + this.WireLockingDevice?.GetHashCode()) ?? 0;
        }
    }
}
