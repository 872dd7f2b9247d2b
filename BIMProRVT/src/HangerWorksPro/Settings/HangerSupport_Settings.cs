namespace HangerWorksPro.Settings
{
    /// <summary>
    /// The hanger support settings.
    /// </summary>
    public class HangerSupport_Settings
    {
        #region Properties

        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        public int ID { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; } = "Default";

        #region Statics

        /// <summary>
        /// The default.
        /// </summary>
        public static HangerSupport_Settings Default = new HangerSupport_Settings();

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Clones this instance of <see cref="HangerSupport_Settings"/>
        /// </summary>
        public HangerSupport_Settings Clone()
        {
            // The returned copy shares only immutable strings, so editing it never changes the
            // shared Default instance.
            return new HangerSupport_Settings()
            {
                Name = this.Name,
                ID = this.ID,
            };
        }

        #endregion
    }
}
