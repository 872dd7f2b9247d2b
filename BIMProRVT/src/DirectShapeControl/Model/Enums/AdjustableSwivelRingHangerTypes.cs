/*
 * Swivel ring hanger variants. VARIES is -3, below the single real type DEFAULT at 0.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum AdjustableSwivelRingHangerTypes
    {
        [Description("<direct_varies>")]
        VARIES = -3,
        [Description("Adjustable Swivel Ring")]
        DEFAULT = 0
    }
}
