/*
 * Groups hanger constants: which RodTopHardware values count as side or centre beam clamps, the
 * type-name strings of the cable hanger kinds, and two size ratios for secondary anchors.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeConstants
{
    internal class BeamClampConstants
    {
        public static readonly IEnumerable<RodTopHardware> SideBeamClamps = new List<RodTopHardware>()
        {
            RodTopHardware.Clamp
        };

        public static readonly IEnumerable<RodTopHardware> CenterBeamClamps = new List<RodTopHardware>()
        {
            RodTopHardware.Weld,
            RodTopHardware.Heavy,
            RodTopHardware.Bolt
        };

        /// <summary>
        /// Rebuilt on every read by concatenating the two lists, giving Clamp, then Weld, Heavy and
        /// Bolt. No value appears in both lists, so the result has four distinct entries.
        /// </summary>
        public static IEnumerable<RodTopHardware> BeamClamps => SideBeamClamps.Concat(CenterBeamClamps);
    }

    internal class CableHangerConstants
    {
        internal const string CableVariesType = "<direct_varies>";

        internal const string CableStrapType = "ToughLock";

        internal const string UnistrutType = "StrutLock";

        internal const string SquareLockType = "SquareLock";

        internal const string PaddedSquareLockType = "SquareLock Pad";

        internal const string CableClevisType = "Cable Clevis";
    }

    internal class SecondaryAnchorConstants
    {
        /// <summary>
        /// Both ratios are below 1, so the scaled part comes out smaller: a full clip width of 1.0
        /// gives an arc width of 0.58, and a full length of 1.0 gives a small-clip length of 0.68.
        /// </summary>
        internal static readonly double ArcWidthToFullClipWidthRatio = 0.58;

        internal static readonly double SmallClipToFullClipLengthRatio = 0.68;
    }
}
