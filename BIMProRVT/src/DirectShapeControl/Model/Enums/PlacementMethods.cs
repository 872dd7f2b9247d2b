/*
 * Placement scopes, with None set to 0 explicitly and the other three following as 1 to 3.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum PlacementMethods
    {
        [Description("None")]
        None = 0,
        [Description("Straight Run")]
        StraightRun,
        [Description("Selected Elements")]
        SelectedElements,
        [Description("Entire Run")]
        EntireRun
    }
}
