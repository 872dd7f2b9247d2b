namespace HangerWorksPro.Settings
{
    using BradeLia.Common.Enumerations;
    using BradeLia.Maths.Units;
    using RunSplitting;

    /// <summary>
    /// The rack hanger settings.
    /// </summary>
    public class RackHanger_Settings : IParallelRunGroupingRule
    {
        #region Properties

        /// <summary>
        /// Gets or sets MaxHorizontalOffset.
        /// </summary>
        public Length MaxHorizontalOffset { get; set; } = new Length(2d, LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets MaxVerticalOffset.
        /// </summary>
        public Length MaxVerticalOffset { get; set; } = new Length("4''", LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets the max length.
        /// </summary>
        public Length MaxOverallWidth { get; set; } = new Length(10d, LengthUnits.FractionalFootInches);

        /// <summary>
        /// Gets or sets the SlopeTolerance.
        /// </summary>
        public Angle SlopeTolerance { get; set; } = new Angle(2, AngleUnits.Degrees);

        /// <summary>
        /// Gets or sets the MinNumberOfRun.
        /// </summary>
        public int MinNumberOfRun { get; set; } = 1;

        /// <summary>
        /// Gets or sets the ParallelRunsSplitType.
        /// </summary>
        public ParallelRunGrouping_SplitType ParallelRunsSplitType { get; set; } =
            ParallelRunGrouping_SplitType.EvenGroupSize;

        /// <summary>
        /// Gets or sets a value indicating whether PlaceAcrossMultipleRuns.
        /// </summary>
        public bool PlaceAcrossMultipleRuns { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether IsMultiTier.
        /// </summary>
        public bool IsMultiTier { get; set; } = false;

        /// <summary>
        /// Gets or sets a value indicating whether CanSupportMultiTier.
        /// </summary>
        public bool CanSupportMultiTier { get; set; } = false;

        /// <summary>
        /// Gets the default.
        /// </summary>
        public static RackHanger_Settings Default => new RackHanger_Settings();

        #endregion

        #region Methods

        /// <summary>
        /// Clones this instance of <see cref="RackHanger_Settings"/>
        /// </summary>
        public RackHanger_Settings Clone()
        {
            // The multi-tier flags are copied along with the other settings, so a clone keeps
            // IsMultiTier and CanSupportMultiTier.
            return new RackHanger_Settings()
            {
                PlaceAcrossMultipleRuns = this.PlaceAcrossMultipleRuns,
                IsMultiTier = this.IsMultiTier,
                CanSupportMultiTier = this.CanSupportMultiTier,
                MaxHorizontalOffset = this.MaxHorizontalOffset?.Clone(),
                MaxVerticalOffset = this.MaxVerticalOffset?.Clone(),
                MaxOverallWidth = this.MaxOverallWidth?.Clone(),
                SlopeTolerance = this.SlopeTolerance?.Clone(),
                MinNumberOfRun = this.MinNumberOfRun,
                ParallelRunsSplitType = this.ParallelRunsSplitType
            };
        }

        #endregion
    }
}
