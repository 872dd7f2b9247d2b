/*
 * Dimension line layouts, with None as the zero value.
 */
namespace Dimensions.Common.Enumerations
{
    public enum BRADELIA_DimensionLineType
    {
        None,
        Baseline,
        Continuos,
        Ordinate,
    }
}
