/*
 * Dimension kinds, numbered in blocks of a hundred that follow the scope in each label: 1xx angles
 * and rotations, 2xx run dimensions, 300 piping, 4xx duct and 5xx plan-only.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum BradeLiaDimensions
    {
        /// <summary>
        /// None is the only member without a Description. All values are explicit, so reordering
        /// members leaves their numbers unchanged.
        /// </summary>
        None = 0,
        [Description("Angles")]
        Angles = 100,
        [Description("Rotations")]
        Rotations = 101,

        [Description("Hangers")]
        Hangers = 200,
        [Description("Overall Runs")]
        OverallRuns = 201,
        [Description("Overall Edge to Edge")]
        OverallEdgeToEdge = 202,
        [Description("Rollings Offsets")]
        RollingOffsets = 203,
        [Description("Straights")]
        Straights = 204,

        [Description("[Piping] OLets")]
        OLets = 300,

        [Description("[Duct] Offsets")]
        Offsets = 400,
        [Description("[Duct] Taps")]
        Taps = 401,

        [Description("[Plan Only] Grid to Grid")]
        GridToGrid = 500,
        [Description("[Plan Only] Layout")]
        Layout = 501
    }
}
