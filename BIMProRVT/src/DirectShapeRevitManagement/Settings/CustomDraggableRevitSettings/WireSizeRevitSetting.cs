namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;

    /// <summary>
    /// Represents the hanger wire size hanger named segment with real value for save.
    /// </summary>
    internal class WireSizeRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WireSizeRevitSetting"/> class.
        /// </summary>
        public WireSizeRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.WireSize)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WireSizeRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public WireSizeRevitSetting(WireSizeRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the wire size from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger wire size from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // This segment is empty unless the hanger is wire based.
            if (!(settings is IWireBased wireBased))
            {
                return string.Empty;
            }
            // The left wire's size string is returned as is, with no rounding and no space
            // replacement.
            return wireBased.LeftWire.WireSize;
        }
    }
}
