/*
 * Tear drop hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum TearDropHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Tear Drop")]
        DEFAULT = 0
    }
}
