/*
 * Bill-of-materials row for wires whose equality compares wire size and total length as strings.
 */
namespace DirectShapeManagement.Models.Settings
{
    public class BillOfMaterial_WiresSettings
    {
        public string WireSize { get; set; }
        public string TotalWireLength { get; set; }

        #region Equality operators.

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            var wire = obj as BillOfMaterial_WiresSettings;
            if (wire == null)
                return false;

            return string.Equals(WireSize, wire.WireSize) && string.Equals(TotalWireLength, wire.TotalWireLength);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash comes from `WireSize` alone when it is set. Otherwise it comes from
                // `TotalWireLength`, and it is 0 when both are null. Objects that are equal
                // therefore still share a hash.
                return (19 * 23 + WireSize?.GetHashCode()) ?? (19 * 23 + TotalWireLength?.GetHashCode()) ?? 0;
            }
        }

        #endregion
    }
}
