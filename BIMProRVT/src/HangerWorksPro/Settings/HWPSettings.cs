namespace HangerWorksPro.Settings
{
    using System;
    using System.Collections.Generic;
    using BradeLia.XMLSettings;

    /// <summary>
    /// The hangerworks pro settings file.
    /// </summary>
    public class HWPSettings : ISettingsXML
    {
        #region Properties

        /// <summary>
        /// Gets or sets the settings version of the HangerWorksPro Settings.
        /// </summary>
        public BRADELIA_Version SettingsVersion { get; set; }

        /// <summary>
        /// Gets or sets the global settings.
        /// </summary>
        public GlobalSettings GlobalSettings { get; set; } = GlobalSettings.Default;

        /// <summary>
        /// Gets or sets the Content Settings.
        /// </summary>
        public List<MEPContent_Settings> MEPContentSettings { get; set; } = new List<MEPContent_Settings>();

        /// <summary>
        /// Gets or sets the Service Definition IDs.
        /// </summary>
        public List<Guid> ServiceDefinitionIds { get; set; } = new List<Guid>();

        /// <summary>
        /// Gets or sets the Service Mapping Settings
        /// </summary>
        public List<ServiceMapping_Settings> ServiceMappingSettings { get; set; } = new List<ServiceMapping_Settings>();
        #endregion
    }
}
