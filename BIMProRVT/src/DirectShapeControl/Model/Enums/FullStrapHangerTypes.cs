/*
 * Full strap hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum FullStrapHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Full Strap")]
        DEFAULT = 0
    }

}
