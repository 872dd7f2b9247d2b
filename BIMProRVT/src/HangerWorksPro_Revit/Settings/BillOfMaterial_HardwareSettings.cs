/*
 * Bill-of-material hardware entry shown as quantity and description. Two entries are equal when
 * the base Quantity and Description both match. RodDiameter is neither shown nor compared.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_HardwareSettings : HangerManagerCountable, IPropertiesParsable
    {
        public string Description { get; set; }

        public string RodDiameter { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                new TabItem("Hardware Quantity", Quantity),
                new TabItem("Hardware Description", Description)
            };
        }

        public override bool Equals(object obj)
        {
            if (!(obj is BillOfMaterial_HardwareSettings hardwareSettings)) { return false; }

            // base.Equals compares Quantity, and the type test above guarantees the cast.
            return base.Equals(obj)
                && string.Equals(this.Description, hardwareSettings.Description);
        }

        public override int GetHashCode()
        {
            // A null Description makes the XOR null, so the hash is 0 whatever the Quantity.
            // Otherwise it is Quantity's hash XOR (437 plus the Description hash).
            return (base.GetHashCode() ^ (19 * 23 + this.Description?.GetHashCode())) ?? 0;
        }
    }
}
