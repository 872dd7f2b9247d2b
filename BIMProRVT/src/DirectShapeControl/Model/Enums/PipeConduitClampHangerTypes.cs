/*
 * Pipe and conduit clamp hanger variants: VARIES at -3 and DEFAULT at zero.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum PipeConduitClampHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("AS 270 Conduit Clamp")]
        DEFAULT = 0
    }
}
