/*
 * Holds a wire size and a total length as text, and compares them by ordinal string equality on
 * both fields.
 */
namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_WiresSettings
    {
        public string TotalWireLength { get; set; }
        public string WireSize { get; set; }

        public override bool Equals(object? obj)
        {
            return obj is BillOfMaterial_WiresSettings settings &&
                   WireSize == settings.WireSize &&
                   TotalWireLength == settings.TotalWireLength;
        }

        public override int GetHashCode()
        {
            int hashCode = 19;
            unchecked
            {
                // The first operand is null only when WireSize is null. So TotalWireLength affects
                // the hash only then, and the hash is 0 when both are null.
                hashCode = (hashCode * 23 + WireSize?.GetHashCode())
                    ?? (hashCode * 23 + TotalWireLength?.GetHashCode())
                    ?? 0;
            }
            return hashCode;
        }
    }
}
