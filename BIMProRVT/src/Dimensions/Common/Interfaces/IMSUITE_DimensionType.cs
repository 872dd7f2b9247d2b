/*
 * Read-only description of a named dimension type: its text offset and text size, plus its line
 * layout.
 */
using Dimensions.Common.Enumerations;

namespace Dimensions.Common.Interfaces
{
    public interface IMSUITE_DimensionType
    {
        #region Properties
        string TypeName { get; }
        double TextOffset { get; }
        double TextSize { get; }
        BRADELIA_DimensionLineType LineType { get; }
        #endregion
    }
}
