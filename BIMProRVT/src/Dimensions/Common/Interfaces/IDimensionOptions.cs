using Dimensions.Common.Enumerations;

namespace Dimensions.Common.Interfaces
{
    /// <summary>
    /// Options shared by one dimension kind; BradeLiaDimension has no setter, so each
    /// implementation fixes its own kind.
    /// </summary>
    internal interface IDimensionOptions
    {
        #region Properties

        string DimensionType { get; set; }
        BradeLiaDimensions BradeLiaDimension { get; }

        #endregion
    }

    /// <summary>
    /// Angular options; Include45s adds 45-degree angles.
    /// </summary>
    internal interface IDimensionOptions_Angular : IDimensionOptions
    {
        #region Properties
        bool Include45s { get; set; }
        #endregion
    }

    /// <summary>
    /// Linear options; AddBelowText controls text placed below the dimension line.
    /// </summary>
    internal interface IDimensionOptions_Linear : IDimensionOptions
    {
        #region Properties
        bool AddBelowText { get; set; }
        #endregion
    }
}
