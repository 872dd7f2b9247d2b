/*
 * Dimension string styles offered as options. Unlike BRADELIA_DimensionLineType, it adds a
 * SingleDimensions choice, and its members take implicit values 0 to 4.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum DimensionStyleOptions
    {
        [Description("None")]
        None,

        [Description("Single Dimensions")]
        SingleDimensions,

        [Description("Continuous")]
        Continuous,

        [Description("Baseline")]
        Baseline,

        [Description("Ordinate")]
        Ordinate
    }
}
