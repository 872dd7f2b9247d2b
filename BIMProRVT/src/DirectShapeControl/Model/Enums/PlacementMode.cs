/*
 * Handling of manually placed hangers: retain them, recalculate spacing, or prompt the user.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum PlacementMode
    {
        [Description("Retain Manual Hanger Position")]
        Retain,
        [Description("Recalculate Hanger Spacing")]
        Recalculate,
        [Description("Prompt User")]
        Prompt
    }
}
