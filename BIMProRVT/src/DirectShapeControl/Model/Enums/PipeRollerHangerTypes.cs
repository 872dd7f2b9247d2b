/*
 * Pipe roller hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum PipeRollerHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Pipe Roller")]
        DEFAULT = 0
    }

}
