/*
 * References that measurements can be taken from: none, grids, control points or inner walls.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum MeasurementReferenceOptions
    {
        [Description("None")]
        None,
        [Description("Grids")]
        Grids,
        [Description("Control Points")]
        ControlPoints,
        [Description("Inner Walls")]
        InnerWalls
    }
}
