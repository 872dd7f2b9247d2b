namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Represents the hanger level hanger named segment with real value for save.
    /// </summary>
    internal class LevelRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// This pattern matches the first run of one or more digits in the level name.
        /// </summary>
        private const string DIGITS_PATTERN = @"\d+";

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelRevitSetting"/> class.
        /// </summary>
        public LevelRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Level)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LevelRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public LevelRevitSetting(LevelRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger level from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger level from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // Only the first run of digits in the level name is kept. For example, "Level 03 East"
            // gives "L03", and "Roof" gives just "L".
            Match match = Regex.Match(settings.Level, DIGITS_PATTERN);
            var digits = match.Success ? match.Value : string.Empty;
            return $"L{digits}";
        }
    }
}
