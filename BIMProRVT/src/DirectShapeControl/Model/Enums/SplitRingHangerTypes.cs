/*
 * Split ring hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum SplitRingHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Split Ring")]
        DEFAULT = 0
    }
}
