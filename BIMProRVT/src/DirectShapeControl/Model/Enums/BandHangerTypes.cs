/*
 * Band hanger variants: a VARIES marker at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum BandHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Band")]
        DEFAULT = 0
    }
}
