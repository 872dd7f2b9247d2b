/*
 * Half strap hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum HalfStrapHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Half Strap")]
        DEFAULT = 0
    }
}
