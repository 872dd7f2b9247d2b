/*
 * Groups the default type name strings for each hanger kind in nested classes, so callers refer to
 * a name through its kind, as in ClevisHangerTypes.DEFAULT, instead of using a bare literal.
 */
namespace DirectShapeConstants
{
    public static class HangerTypesStringConstants
    {
        /// <summary>
        /// An angle-bracketed marker string, distinct from every type name below.
        /// </summary>
        public const string DIRECT_VARIES = "<direct_varies>";

        public static class AdjustableSwivelRingHangerTypes
        {
            public const string DEFAULT = "Adjustable Swivel Ring";
        }
        public class CableMultiTierHangerTypes
        {
            public const string DEFAULT = "StrutLock";
        }

        public static class BandHangerTypes
        {
            public const string DEFAULT = "Band";
        }

        /// <summary>
        /// Besides DEFAULT, this kind also names a pad variant in PAD.
        /// </summary>
        public static class CableSquareLockHangerTypes
        {
            public const string DEFAULT = "SquareLock";
            public const string PAD = "SquareLock Pad";
        }

        public static class CableStrapHangerTypes
        {
            public const string DEFAULT = "ToughLock";
        }

        /// <summary>
        /// Holds three names for this kind: the plain clevis and two variants.
        /// </summary>
        public static class ClevisHangerTypes
        {
            public const string DEFAULT = "Clevis";
            public const string SHIELD = "Clevis Shield";
            public const string SADDLE = "Clevis Insulated Saddle";
        }

        public static class FullStrapHangerTypes
        {
            public const string DEFAULT = "Full Strap";
        }

        public static class HalfStrapHangerTypes
        {
            public const string DEFAULT = "Half Strap";
        }

        public static class JHangerTypes
        {
            public const string DEFAULT = "J-Hanger";
        }

        public static class PipeConduitClampHangerTypes
        {
            public const string DEFAULT = "AS 270 Conduit Clamp";
            private const string AS_270_CONDUIT_CLAMP = "AS 270 Conduit Clamp";
        }

        public static class PipeRollerHangerTypes
        {
            public const string DEFAULT = "Pipe Roller";
        }

        public static class RoundStrapHangerTypes
        {
            public const string DEFAULT = "Round Strap";
        }

        public static class SplitRingHangerTypes
        {
            public const string DEFAULT = "Split Ring";
        }

        /// <summary>
        /// A kind separate from SplitRingHangerTypes. Its name differs from theirs only by a
        /// trailing word, so a prefix test on the shorter name would match both.
        /// </summary>
        public static class SplitRingStrapHanger
        {
            public const string DEFAULT = "Split Ring Strap";
        }

        public static class TearDropHangerTypes
        {
            public const string DEFAULT = "Tear Drop";
        }
    }
}
