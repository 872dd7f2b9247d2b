/*
 * Records a clamp line for a bill of material by type, size and quantity, renders it as three
 * labelled tab values, and compares all three fields for equality.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_ClampSettings : IPropertiesParsable
    {
        public string Type { get; set; }
        public string Size { get; set; }
        public int Quantity { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                new TabItem("Clamp Type",Type, false, 11d, false),
                new TabItem("Clamp Size",Size, false, 11d, false),
                new TabItem("Clamp Quantity",Quantity, false, 11d, false)
            };
        }

        public override bool Equals(object obj)
        {
            var clampSettings = obj as BillOfMaterial_ClampSettings;
            if (clampSettings == null) return false;
            return Quantity.Equals(clampSettings.Quantity)
                   && string.Equals(Size, clampSettings.Size)
                   && string.Equals(Type, clampSettings.Type);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Addition binds before XOR, so this is (437 + quantity hash) XOR (437 + Type's
                // hash); a null Type makes it null, which falls back to 437 plus Size's hash, then
                // 0.
                return ((19) * 23 + Quantity.GetHashCode() ^
                         (19) * 23 + Type?.GetHashCode()) ??
                         ((19) * 23 + Size?.GetHashCode() ?? 0);
            }
        }
    }
}
