/*
 * Dimension style kinds, linear or angular, with None at zero.
 */
namespace Dimensions.Common.Enumerations
{
    public enum BradeliaDimensionStyleType
    {
        None,
        Linear,
        Angular
    }
}
