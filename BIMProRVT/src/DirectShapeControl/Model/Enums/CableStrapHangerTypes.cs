/*
 * Cable strap hanger variants: VARIES at -3 and one DEFAULT type at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum CableStrapHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("ToughLock")]
        DEFAULT = 0
    }
}
