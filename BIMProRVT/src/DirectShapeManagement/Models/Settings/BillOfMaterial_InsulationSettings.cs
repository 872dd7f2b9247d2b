/*
 * Holds one insulation bill-of-material row and hands it out as labelled TabItems. Equality and
 * hashing use only Quantity and Insulation.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_InsulationSettings : IPropertiesParsable
    {
        public int Quantity { get; set; }
        public string? Insulation { get; set; }
        public string? PipeAndInsulationThickness { get; set; }

        /// <summary>
        /// The labels are fixed and come in a set order. Thickness is listed here, but Equals
        /// ignores it.
        /// </summary>
        public IEnumerable<TabItem> GetValues()
        {
            return new List<TabItem>
            {
                new TabItem("Insulation Type", Insulation),
                new TabItem("Insulation Thickness", PipeAndInsulationThickness),
                new TabItem("Insulation Quantity", Quantity)
            };
        }

        public override bool Equals(object? obj)
        {
            return obj is BillOfMaterial_InsulationSettings settings &&
                   Quantity == settings.Quantity &&
                   Insulation == settings.Insulation;
        }

        public override int GetHashCode()
        {
            int hashCode = 19;
            unchecked
            {
                hashCode = hashCode * 23 + Quantity.GetHashCode();
                // The null-conditional call lifts the sum to int?. With Quantity 2 and a non-null
                // Insulation, the hash is (437+2) XOR (437+hash). If Insulation is null, the whole
                // expression is null and the hash becomes 0.
                hashCode = (hashCode ^ (19 * 23 + Insulation?.GetHashCode())) ?? 0;
            }

            return hashCode;
        }

    }
}
