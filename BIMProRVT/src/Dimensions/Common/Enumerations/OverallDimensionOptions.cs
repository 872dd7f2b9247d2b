/*
 * Scope of overall dimensions: none, only the longest direction, or all directions, each labelled
 * through Description.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum OverallDimensionOptions
    {
        [Description("<None>")]
        None,
        [Description("Longest Direction")]
        LongestDirection,
        [Description("All Directions")]
        AllDirections
    }
}
