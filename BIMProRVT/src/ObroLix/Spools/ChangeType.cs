namespace ObroLix.Spools
{
    /// <summary>
    /// Spool change types.
    /// </summary>
    internal enum ChangeType
    {
        /// <summary>
        /// Not specified.
        /// </summary>
        Default = 0,

        /// <summary>
        /// Create sheet.
        /// </summary>
        CreateSheet = 1,

        /// <summary>
        /// Delete sheet.
        /// </summary>
        DeleteSheet = 2,

        /// <summary>
        /// Name change.
        /// </summary>
        NameChange = 3,

        /// <summary>
        /// Print views.
        /// </summary>
        PrintViews = 4,

        /// <summary>
        /// Refresh bill of materials.
        /// </summary>
        RefreshBom = 5,

        /// <summary>
        /// Refresh cut list.
        /// </summary>
        RefreshCutList = 6,

        /// <summary>
        /// Refresh joint tracking.
        /// </summary>
        RefreshJointTracking = 7,

        /// <summary>
        /// Refresh weld tracking.
        /// </summary>
        RefreshWeldTracking = 8,

        /// <summary>
        /// Refresh dimensions.
        /// </summary>
        RefreshDimensions = 9,

        /// <summary>
        /// Refresh dimensions in all views.
        /// </summary>
        RefreshDimensionsAllViews = 10,

        /// <summary>
        /// Refresh dimensions to grids.
        /// </summary>
        RefreshDimensionToGrids = 11
    }
}
