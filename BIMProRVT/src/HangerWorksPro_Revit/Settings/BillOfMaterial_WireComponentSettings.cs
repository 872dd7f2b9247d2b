/*
 * Wire-component entry for the bill of material, showing only the component text. It inherits a
 * Quantity, but equality and hashing look at the text alone.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_WireComponentSettings : HangerManagerCountable, IPropertiesParsable
    {
        public string WireComponent { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // Quantity is not listed; the only TabItem is the component.
            return new List<TabItem>()
            {
                new TabItem("Wire Component", WireComponent)
            };
        }

        public override bool Equals(object obj)
        {
            if (!(obj is BillOfMaterial_WireComponentSettings wireComponentSettings)) { return false; }

            // Quantity is not compared, so two entries with the same text are equal whatever their
            // counts.
            return string.Equals(this.WireComponent, wireComponentSettings.WireComponent);
        }

        public override int GetHashCode()
        {
            // The hash is 0 for a null component.
            return (19 * 23 + this.WireComponent?.GetHashCode()) ?? 0;
        }
    }
}
