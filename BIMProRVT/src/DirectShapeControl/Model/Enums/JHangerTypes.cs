/*
 * J-hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum JHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("J-Hanger")]
        DEFAULT = 0
    }
}
