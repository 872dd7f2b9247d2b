/*
 * Rod line for the bill of material, showing size, total length and extension as TabItems.
 * Equality compares those same three strings. RodAnchorDescription is stored but neither shown nor
 * compared.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace HangerWorksPro_Revit.Settings
{
    public class BillOfMaterial_RodsSettings : IPropertiesParsable
    {
        public string RodSize { get; set; }

        public string TotalRodLength { get; set; }

        public string RodAnchorDescription { get; set; }

        public string RodExtension { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // The three labels appear in this order, and RodAnchorDescription is left out.
            return new List<TabItem>()
            {
                new TabItem("Rod Size", RodSize),
                new TabItem("Total Rod Length", TotalRodLength),
                new TabItem("Rod Extension", RodExtension)
            };
        }

        public override bool Equals(object obj)
        {
            if(!(obj is BillOfMaterial_RodsSettings rodSettings)) { return false; }

            // All three strings must match, with null matching only null.
            return string.Equals(this.RodSize, rodSettings.RodSize)
                && string.Equals(this.TotalRodLength, rodSettings.TotalRodLength)
                && string.Equals(this.RodExtension, rodSettings.RodExtension);
        }

        public override int GetHashCode()
        {
            // Uses the first non-null of RodSize, TotalRodLength and RodExtension, as 437 plus its
            // hash, and 0 when all are null. Equal objects share those strings, so they always
            // pick the same term.
            return (19 * 23 + this.RodSize?.GetHashCode())
                   ?? (19 * 23 + this.TotalRodLength?.GetHashCode())
                   ?? (19 * 23 + this.RodExtension?.GetHashCode())
                   ?? 0;
        }
    }
}
