/*
 * All hanger families, each with a Description label except INVALID at -1. TRAPEZE and CLEVIS are
 * numbered 0 and 1 explicitly.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum HangerTypes
    {
        INVALID = -1,
        [Description("Trapeze Hanger")]
        TRAPEZE = 0,
        [Description("Clevis Hanger")]
        CLEVIS = 1,
        /// <summary>
        /// From J on, values are implicit: J is 2 and each later member adds one, so inserting a
        /// member here would shift every member after it.
        /// </summary>
        [Description("J Hanger")]
        J,
        [Description("Full Strap Hanger")]
        FULL_STRAP,
        [Description("Half Strap Hanger")]
        HALF_STRAP,
        [Description("Round Strap Hanger")]
        ROUND_STRAP,
        [Description("Band Hanger")]
        BAND,
        [Description("Pipe Roller Hanger")]
        PIPE_ROLLER,
        [Description("Pipe/Conduit Clamp Hanger")]
        PIPE_CONDUIT_CLAMP,
        [Description("Adjustable Swivel Ring Hanger")]
        ADJUSTABLE_SWIVEL_RING,
        [Description("Cable Strap Hanger")]
        CABLE_STRAP,
        [Description("Cable Unistrut Hanger")]
        CABLE_UNISTRUT,
        [Description("SquareLock")]
        SQUARELOCK,
        /// <summary>
        /// Marked Obsolete but kept in place with value 13, so CABLE_CLEVIS through
        /// SPLIT_RING_STRAP keep their values of 14 to 17.
        /// </summary>
        [Description("SquareLock Pad")]
        [System.Obsolete]
        SQUARELOCKPAD,
        [Description("Cable Clevis Hanger")]
        CABLE_CLEVIS,
        [Description("Split Ring Hanger")]
        SPLIT_RING,
        [Description("Tear Drop Hanger")]
        TEAR_DROP,
        [Description("Split Ring Hanger")]
        SPLIT_RING_STRAP
    }

}
