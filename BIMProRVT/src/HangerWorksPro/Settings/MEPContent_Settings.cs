namespace HangerWorksPro.Settings
{
    using System;
    using HangerWorksPro.Spacing;

    /// <summary>
    /// The mep content settings.
    /// </summary>
    public class MEPContent_Settings : ICloneable
    {
        #region Properties

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the material.
        /// </summary>
        public string Material { get; set; }

        /// <summary>
        /// Gets or sets the offset form type.
        /// </summary>
        public OffsetFormType OffsetFormType { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Clones this object
        /// </summary>
        object ICloneable.Clone()
        {
            // Explicit interface implementation, so ICloneable callers get the same field copy as
            // the typed Clone.
            return Clone();
        }

        /// <summary>
        /// Clones this instance of <see cref="MEPContent_Settings"/>
        /// </summary>
        public MEPContent_Settings Clone()
        {
            // All copied members are strings or an enum value, so this shallow copy is fully
            // independent of the source.
            return new MEPContent_Settings()
            {
                Key = this.Key,
                Name = this.Name,
                Material = this.Material,
                OffsetFormType = this.OffsetFormType,
            };
        }

        #endregion
    }
}
