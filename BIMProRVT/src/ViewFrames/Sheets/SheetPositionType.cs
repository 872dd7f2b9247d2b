using System.ComponentModel;

namespace ViewFrames.Sheets
{
    /// <summary>
    /// Where a view or schedule is placed on a sheet. Custom places it inside bounds of the
    /// setting's own; Boneyard places it in the free space outside the title block.
    /// </summary>
    public enum SheetPositionType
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
        BottomRight,
        [Description("<Custom>")]
        Custom,
        [Description("Boneyard")]
        Boneyard,
        [Description("Overall")]
        Overall
    }
}
