/*
 * Fitting rotation choices. Unlike the hanger type enums, NONE takes 0 and DEFAULT is 1, with
 * VARIES at -3.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum HangerFittingRotation
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("None")]
        NONE = 0,
        [Description("Default")]
        DEFAULT = 1,
        [Description("Inverted")]
        INVERTED = 2
    }
}
