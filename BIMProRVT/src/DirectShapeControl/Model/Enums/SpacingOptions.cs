/*
 * Spacing strategies with None at zero. UniformSpacing carries the label Equally Spacing.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum SpacingOptions
    {
        [Description("None")]
        None,
        [Description("Fixed End Distance")]
        FixedEndDistance,
        [Description("Balanced End Spacing")]
        BalancedEndSpacing,
        [Description("Equally Spacing")]
        UniformSpacing
    }
}
