namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;

    /// <summary>
    /// Represents the abbreviation hanger named segment with real value for save.
    /// </summary>
    internal class ToughwireDeviceAbbreviationRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ToughwireDeviceAbbreviationRevitSetting"/> class.
        /// </summary>
        public ToughwireDeviceAbbreviationRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.ToughwireDeviceAbbreviation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToughwireDeviceAbbreviationRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public ToughwireDeviceAbbreviationRevitSetting(ToughwireDeviceAbbreviationRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger abbreviation value from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger abbreviation from the given context.</returns>
        public override string GetValue(
            DirectShape shape,
            HangerSettings settings,
            HangerNamingRevitConfiguration namingSettings)
        {
            // Only wire-based hangers have a locking device. The lookup uses the left wire's
            // device, and a device with no configured abbreviation produces an empty segment.
            if (!(settings is IWireBased wireBased))
            {
                return string.Empty;
            }

            var lockingDeviceAbbreviations = namingSettings.ToughwireDeviceAbbreviations;
            if (lockingDeviceAbbreviations.TryGetValue(wireBased.LeftWire.WireLockingDevice, out var abbreviation))
            {
                return abbreviation.Value;
            }
            return string.Empty;
        }
    }
}
