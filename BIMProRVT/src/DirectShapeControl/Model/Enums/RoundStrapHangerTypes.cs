/*
 * Round strap hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum RoundStrapHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Round Strap")]
        DEFAULT = 0
    }
}
