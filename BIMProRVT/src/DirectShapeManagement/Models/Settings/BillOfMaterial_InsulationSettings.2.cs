/*
 * Bill-of-materials row for insulation that supplies its three fields as labelled `TabItem`
 * values. It also defines equality on quantity and insulation type.
 */
using System;
using System.Collections.Generic;

using DirectShapeManagement.ViewModels;

using ZalraVel.Excel;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_InsulationSettings : IPropertiesParsable
    {
        public int Quantity { get; set; }
        public string Insulation { get; set; }
        public string PipeAndInsulationThickness { get; set; }

        public IEnumerable<TabItem> GetValues()
        {
            // The labels differ from the property names; for example `PipeAndInsulationThickness`
            // is shown as "Insulation Thickness".
            return new List<TabItem>
                       {
                           new TabItem("Insulation Type", Insulation), 
                           new TabItem("Insulation Thickness", PipeAndInsulationThickness), 
                           new TabItem("Insulation Quantity", Quantity),
                       };
        }

        #region Equality operators.

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var insulation = obj as BillOfMaterial_InsulationSettings;
            if (insulation == null)
                return false;

            // `PipeAndInsulationThickness` is left out, so rows that differ only in thickness are
            // equal.
            return Quantity.Equals(insulation.Quantity) && string.Equals(Insulation, insulation.Insulation);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // With `Insulation` null the nullable XOR is null and the result is 0. Otherwise,
                // for `Quantity` 3 the left side is 437 + 3 = 440, XORed with 437 plus the
                // string's hash. `unchecked` lets the additions wrap.
                return (19 * 23 + Quantity.GetHashCode()) ^ (19 * 23 + Insulation?.GetHashCode()) ?? 0;
            }
        }

        #endregion
    }
}
