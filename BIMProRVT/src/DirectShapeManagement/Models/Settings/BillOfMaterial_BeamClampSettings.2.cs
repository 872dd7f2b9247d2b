/*
 * Represents one beam clamp line in a bill of material: name, size and quantity. GetValues exports
 * these as three labelled tab items. Equality compares all three fields, and the hash follows the
 * same fields.
 */
using System;
using System.Collections.Generic;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_BeamClampSettings : IPropertiesParsable
    {
        public String Name { get; set; }
        public String Size { get; set; }
        public Int32 Quantity { get; set; }

        public BillOfMaterial_BeamClampSettings(String name, String size, Int32 quantity)
        {
            Name = name;
            Size = size;
            Quantity = quantity;
        }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Beam Clamp Name", Name),
                new TabItem("Beam Clamp Size", Size),
                new TabItem("Beam Clamp Quantity", Quantity)
            };
        }

        public override Boolean Equals(Object obj)
        {
            var model = obj as BillOfMaterial_BeamClampSettings;
            if (model == null)
                return false;

            if (!Equals(Name, model.Name))
                return false;

            if (!Equals(Size, model.Size))
                return false;

            if (!Equals(Quantity, model.Quantity))
                return false;

            return true;
        }

        /// <summary>
        /// Each `??` moves on only when the previous term is null. A non-null Name gives 437 plus
        /// Name's hash, with Size and Quantity ignored. If Name and Size are both null and Quantity
        /// is 4, the result is 437 + 4 = 441.
        /// </summary>
        public override Int32 GetHashCode()
        {
            unchecked
            {
                var hash = 19;
                return hash * 23 + Name?.GetHashCode()
                       ?? hash * 23 + Size?.GetHashCode()
                       ?? hash * 23 + Quantity.GetHashCode();
            }
        }
    }
}
