namespace HangerWorksPro.Settings
{
    using System;

    /// <summary>
    /// Service Definition Settings
    /// </summary>
    public class ServiceDefinition_Settings
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the fill weight.
        /// </summary>
        public string FillWeight { get; set; }

        /// <summary>
        /// The Service Identifier **DO NOT CHANGE, see configs for more information**
        /// </summary>
        public Guid ID { get; set; } = Guid.NewGuid();

        #endregion
    }
}
