/*
 * Holds one clamp row of a bill of material, lists it as three labelled TabItem entries, and
 * compares rows by value with a matching hash.
 */
using DirectShapeManagement.ViewModels;
using ZalraVel.Excel;
using System.Collections.Generic;

namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_ClampSettings  : IPropertiesParsable
    {
    
            public string Type { get; set; }

            public string Size { get; set; }

            public int Quantity { get; set; }

            public IEnumerable<TabItem> GetValues()
            {
                return new List<TabItem>()
                {
                    new TabItem("Clamp Type", Type, false, fontSize: 11),
                    new TabItem("Clamp Size", Size, false, fontSize: 11),
                    new TabItem("Clamp Quantity", Quantity, false, fontSize: 11)
                };
            }
            public override bool Equals(object obj)
            {
                if (!(obj is BillOfMaterial_ClampSettings other)) return false;

                // Static string.Equals treats two null strings as equal.
                return Quantity.Equals(other.Quantity) && string.Equals(Size, other.Size) && string.Equals(Type, other.Type);
            }

            public override int GetHashCode()
            {
                unchecked // Overflow can be ignored
                {
                    const int hash = 19;
                    // Type?.GetHashCode() makes result an int?, so a null Type makes the whole
                    // result null.
                    var result = ((hash * 23) + Quantity.GetHashCode()) ^ ((hash * 23) + Type?.GetHashCode());
                    // With a null Type the hash uses only Size, dropping Quantity, and is 0 if
                    // Size is null too.
                    return result ?? (0 ^ ((hash * 23) + Size?.GetHashCode())) ?? 0;
                }
            }
        
    }
}
