/*
 * Trapeze hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum TrapezeHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Trapeze")]
        DEFAULT = 0
    }

}
