namespace HangerWorksPro.Settings
{
    using BradeLia.Maths.Units;

    /// <summary>
    /// Settings for the Rack Hanger Cuts
    /// </summary>
    public class RackHangerCuts_Settings
    {
        #region Properties

        /// <summary>
        /// Rack Hanger -> The length of the rod from the butt of the rack and the tube or NPS pipe.
        /// </summary>
        public Length RodOffsetFromElementLength { get; set; } = new Length(1, LengthUnits.DecimalInches);

        /// <summary>
        /// Rack Hanger -> The additional length for the attachment (weld or bolt) on each side in addition to the RodButtDistancetoElement
        /// </summary>
        public Length AttachmentExtensionLength { get; set; } = new Length(1, LengthUnits.DecimalInches);

        #endregion

        #region Methods

        /// <summary>
        /// Clones this object
        /// </summary>
        public RackHangerCuts_Settings Clone()
        {
            // Lengths are cloned so edits to the copy's lengths do not reach this instance; a null
            // length stays null.
            return new RackHangerCuts_Settings()
            {
                RodOffsetFromElementLength = this.RodOffsetFromElementLength?.Clone(),
                AttachmentExtensionLength = this.AttachmentExtensionLength?.Clone()
            };
        }

        #endregion
    }
}
