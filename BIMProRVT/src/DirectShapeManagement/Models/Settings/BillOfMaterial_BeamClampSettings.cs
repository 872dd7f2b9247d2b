/*
 * Records a beam clamp line for a bill of material by name, size and quantity. It turns itself
 * into three labelled tab values and treats clamps with the same name and size as equal whatever
 * their quantity.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_BeamClampSettings : IPropertiesParsable
    {
        public string Name { get; set; }
        public string Size { get; set; }
        public int Quantity { get; set; }

        public BillOfMaterial_BeamClampSettings(string name, string size, int quantity)
        {
            Name = name;
            Size = size;
            Quantity = quantity;
        }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                new TabItem("Beam Clamp Name",Name, false, 11d, false),
                new TabItem("Beam Clamp Size",Size, false, 11d, false),
                new TabItem("Beam Clamp Quantity",Quantity, false, 11d, false)
            };
        }

        public override bool Equals(object obj)
        {
            var clampSettings = obj as BillOfMaterial_BeamClampSettings;
            if (clampSettings == null) return false;
            // Quantity is left out, so the same clamp with different counts compares equal.
            return string.Equals(Name, clampSettings.Name)
                   && string.Equals(Size, clampSettings.Size);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Hash is 437 plus Name's hash, or 437 plus Size's hash when Name is null, or 0
                // when both are null.
                return ((19) * 23 + Name?.GetHashCode()) ??
                       ((19) * 23 + Size?.GetHashCode() ?? 0);
            }
        }
    }
}
