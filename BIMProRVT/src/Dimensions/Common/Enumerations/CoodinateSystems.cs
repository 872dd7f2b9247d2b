/*
 * Coordinate frame choice: the longest straight, project coordinates or view coordinates, each
 * labelled through Description.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum CoodinateSystems
    {
        [Description("Longest Straight")]
        LongestStraight,
        [Description("Project Coordinates")]
        ProjectCoordinates,
        [Description("View Coordinates")]
        ViewCoordinates
    }
}
