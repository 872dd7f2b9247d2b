/*
 * Nine positions around an element plus None, each with a Description that gives its display text;
 * None comes first, so it is the enum's default value.
 */
using System.ComponentModel;

namespace ViewFrames
{
    /// <summary>
    /// Where an annotation sits around the element it annotates.
    /// </summary>
    public enum AnnotationPositionType
    {
        [Description("None")]
        None,
        [Description("Top Left")]
        TopLeft,
        [Description("Top")]
        Top,
        [Description("Top Right")]
        TopRight,
        [Description("Left")]
        Left,
        [Description("Center")]
        Center,
        [Description("Right")]
        Right,
        [Description("Bottom Left")]
        BottomLeft,
        [Description("Bottom")]
        Bottom,
        [Description("Bottom Right")]
        BottomRight
    }
}
