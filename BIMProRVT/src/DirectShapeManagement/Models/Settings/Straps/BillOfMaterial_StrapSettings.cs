/*
 * Holds one strap bill-of-material row, namely a count, a gauge and a length, and lists it as
 * TabItems. Equality ignores Quantity, so rows with the same gauge and length match whatever their
 * counts.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.Settings.Straps
{
    public class BillOfMaterial_StrapSettings : IPropertiesParsable
    {
        public int Quantity { get; set; }
        public string? Gauge { get; set; }
        public string? Length { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Strap Quantity", Quantity),
                new TabItem("Strap Gauge", Gauge),
                new TabItem("Strap Length", Length)
            };
        }

        public override bool Equals(object? obj)
        {
            return obj is BillOfMaterial_StrapSettings settings &&
                   Gauge == settings.Gauge &&
                   Length == settings.Length;
        }

        public override int GetHashCode()
        {
            int hashCode = 19;
            unchecked
            {
                // Gauge decides the hash when it is set. Length is used only when Gauge is null,
                // and the hash is 0 when both are null.
                hashCode = (hashCode * 23 + Gauge?.GetHashCode())
                    ?? (hashCode * 23 + Length?.GetHashCode())
                    ?? 0;
            }
            return hashCode;
        }
    }
}
