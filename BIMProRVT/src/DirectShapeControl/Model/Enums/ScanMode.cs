/*
 * Scan scope: the whole model, the active view, or only selected hangers.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum ScanMode
    {
        [Description("Entire Model")]
        EntireModel,
        [Description("Active View")]
        ActiveView,
        [Description("Selected Hangers")]
        SelectedHangers
    }
}
