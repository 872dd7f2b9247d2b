/*
 * Value-equality models for bill-of-material rows: hardware, rods, upper attachments, wire
 * components and wire locking devices. Each class compares its properties with integer equality
 * and ordinal string equality, so equal instances can be matched in hash-based collections. Hash
 * codes add the constant 19 * 23 (437) to property hashes as nullable ints, and a null result
 * falls back to 0 through the ?? operator.
 */
namespace DirectShapeManagement.Models.MonoSettings
{
    public class BillOfMaterial_HardwareMonoSettings
    {
        public int Quantity { get; set; }
        public string HardwareDescription { get; set; }

        public override bool Equals(object obj)
        {
            // The as-cast yields null for a null argument or another type, and == here is a
            // reference null check, so both cases return false.
            var comparer = obj as BillOfMaterial_HardwareMonoSettings;
            if (comparer == default(BillOfMaterial_HardwareMonoSettings))
            {
                return false;
            }

            return Quantity.Equals(comparer.Quantity)
                && string.Equals(HardwareDescription, comparer.HardwareDescription);
        }

        /// <summary>
        /// Addition binds tighter than ^, so this computes (Quantity + 437) ^ (437 + description
        /// hash). For example, Quantity 2 with a null description makes the right side null, the
        /// whole expression null, and the hash 0.
        /// </summary>
        public override int GetHashCode()
            => unchecked
            (
                Quantity.GetHashCode() +
                (19 * 23) ^ (19 * 23) + HardwareDescription?.GetHashCode()
            ) 
            ?? default;

    }

    public class BillOfMaterial_RodsMonoSettings
    {
        public string RodSize { get; set; }
        public string TotalRodLength { get; set; }
        public string RodExtension { get; set; }

        public override bool Equals(object obj)
        {
            var settingsMono = obj as BillOfMaterial_RodsMonoSettings;
            if (settingsMono == default(BillOfMaterial_RodsMonoSettings))
            {
                return false;
            }

            return string.Equals(RodSize, settingsMono.RodSize)
                && string.Equals(TotalRodLength, settingsMono.TotalRodLength)
                && string.Equals(RodExtension, settingsMono.RodExtension);
        }

        /// <summary>
        /// The ?? chain uses only the first non-null property: RodSize + 437 when RodSize is set,
        /// else TotalRodLength, else RodExtension, else 0. Equal instances still get equal hashes
        /// because they share the same first non-null value.
        /// </summary>
        public override int GetHashCode()
            => (
                    (19 * 23) +
                    RodSize?.GetHashCode()
                ) ?? (
                    (19 * 23) +
                    TotalRodLength?.GetHashCode()
                ) ?? (
                    (19 * 23) +
                    RodExtension?.GetHashCode()
                ) ?? default;
    }

    public class BillOfMaterial_UpperAttachmentMonoSettings
    {
        public int Quantity { get; set; }
        public string UpperAttachment { get; set; }

        public override bool Equals(object obj)
        {
            var comparer = obj as BillOfMaterial_UpperAttachmentMonoSettings;
            if (comparer == default(BillOfMaterial_UpperAttachmentMonoSettings))
            {
                return false;
            }

            return Quantity.Equals(comparer.Quantity)
                && string.Equals(UpperAttachment, comparer.UpperAttachment);
        }

        public override int GetHashCode()
            => unchecked
            (
                Quantity.GetHashCode() +
                (19 * 23) ^ (19 * 23) + UpperAttachment?.GetHashCode()
            )
            ?? default;
    }

    public class BillOfMaterial_WireComponentMonoSettings
    {
        public string WireComponent { get; set; }

        public override bool Equals(object obj)
        {
            var comparer = obj as BillOfMaterial_WireComponentMonoSettings;
            // Here default is null, so a null or differently typed argument is never equal.
            return comparer != default 
                && string.Equals(WireComponent, comparer.WireComponent);
        }

        public override int GetHashCode()
            => (
                    unchecked(19 * 23) + 
                    WireComponent?.GetHashCode()
                ) 
                ?? default;
    }

    public class BillOfMaterial_WireLockingDeviceMonoSettings
    {
        public string WireLockingDevice { get; set; }

        public override bool Equals(object obj)
        {
            var comparer = obj as BillOfMaterial_WireLockingDeviceMonoSettings;
            return comparer != default
                 && string.Equals(WireLockingDevice, comparer.WireLockingDevice);
        }

        public override int GetHashCode()
           => (
                   unchecked(19 * 23) +
                   WireLockingDevice?.GetHashCode()
               )
               ?? default;
    }


}
