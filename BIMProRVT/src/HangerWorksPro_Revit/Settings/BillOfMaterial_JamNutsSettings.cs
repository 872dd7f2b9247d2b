/*
 * Jam-nut entry for the bill of material, listing quantity and description as TabItems. Equality
 * needs the same Quantity, through the base, and the same Description; RodDiameter does not take
 * part.
 */
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_JamNutsSettings : HangerManagerCountable, IPropertiesParsable
    {
        public string Description { get; set; }

        public string RodDiameter { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>()
            {
                new TabItem("Jam Nuts Quantity", Quantity),
                new TabItem("Jam Nuts Description", Description)
            };
        }

        public override bool Equals(object obj)
        {
            if(!(obj is BillOfMaterial_JamNutsSettings jamNutsSettings)) { return false; }
            
            // Quantity is compared by the base, and Description here with ordinal string equality.
            return base.Equals(obj)
                && string.Equals(this.Description, jamNutsSettings.Description);
        }

        public override int GetHashCode()
        {
            // A null Description collapses the whole expression to null and then 0, so jam-nut
            // entries with no description all hash alike.
            return (base.GetHashCode() ^ (19 * 23 + this.Description?.GetHashCode())) ?? 0;
        }
    }
}
