namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.DirectShapeUtils;
    using DirectShapeControl.Model;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;

    /// <summary>
    /// Represents the hanger wire length hanger named segment with real value for save.
    /// </summary>
    internal class WireLengthRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WireLengthRevitSetting"/> class.
        /// </summary>
        public WireLengthRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.WireLength)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WireLengthRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public WireLengthRevitSetting(WireLengthRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the wire length from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger wire length from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The rounding settings are read from the document before the type check, so even a
            // hanger that is not wire based causes one settings read.
            var revitRoundingSettings = RoundingSettings.GetSettings(shape.Document);

            if (!(settings is IWireBased wireBased))
            {
                return string.Empty;
            }

            // Only the left wire's length is used. It is rounded with the rod rounding rules and
            // then formatted as fractional inches with underscores.
            var wireLength = RoundingUtils
                .GetRodRoundedLength(revitRoundingSettings, wireBased.LeftWire.Length)
                .FormatToFractionalInches();

            return wireLength;
        }
    }
}
