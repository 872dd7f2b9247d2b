namespace HangerWorksPro.Settings
{
    using BradeLia.XMLSettings;

    /// <summary>
    /// Settings for Quick Hangers
    /// </summary>
    public class QuickHangerSettings : ISettingsXML
    {
        #region Properties

        /// <summary>
        /// Gets or sets the settings version of the Quick Hanger Settings.
        /// </summary>
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// Gets or sets the hanger rule to use for Quick Hangers
        /// </summary>
        public HangerRule_Settings QuickHangerRule { get; set; }

        #endregion
    }
}
