/*
 * Choices for turning a view, each with a Description used as display text: the general modes
 * first, then the four elevation sides, then the eight compass directions going clockwise from
 * north.
 */
using System.ComponentModel;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// How a spool view is turned: the plan options, the elevation sides and the isometric
    /// compass corners.
    /// </summary>
    public enum ViewOrientationOptions
    {
        [Description("Default")]
        Default,
        [Description("Best Fit")]
        BestFit,
        [Description("Perpendicular Elevation")]
        PerpendicularElevation,
        [Description("Horizontal on Sheet")]
        HorizontalOnSheet,
        [Description("Vertical on Sheet")]
        VerticalOnSheet,
        [Description("Horizontal Flat")]
        HorizontalFlat,
        [Description("No Orientation")]
        NoOrientation,
        [Description("Front")]
        Front,
        [Description("Back")]
        Back,
        [Description("Left")]
        Left,
        [Description("Right")]
        Right,
        /// <summary>
        /// The compass values use short names; their Descriptions spell out each direction in full.
        /// </summary>
        [Description("North")]
        N,
        [Description("North East")]
        NE,
        [Description("East")]
        E,
        [Description("South East")]
        SE,
        [Description("South")]
        S,
        [Description("South West")]
        SW,
        [Description("West")]
        W,
        [Description("North West")]
        NW
    }
}
