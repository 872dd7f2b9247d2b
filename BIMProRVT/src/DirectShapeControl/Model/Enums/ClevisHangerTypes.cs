/*
 * Clevis hanger variants with explicit values: VARIES at -3, then DEFAULT, SHIELD and SADDLE
 * numbered 0 to 2.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum ClevisHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,

        [Description("Clevis")]
        DEFAULT = 0,

        [Description("Clevis Shield")]
        SHIELD = 1,

        [Description("Clevis Insulated Saddle")]
        SADDLE = 2,
    }
}
