namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeModel.Hangers.Settings.Base;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using DirectShapeControl.DirectShapeUtils;

    /// <summary>
    /// Represents the hanger total toughwire length hanger named segment with real value for save.
    /// </summary>
    internal class TotalStrapLengthRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalStrapLengthRevitSetting"/> class.
        /// </summary>
        public TotalStrapLengthRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.TotalStrapLength)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalStrapLengthRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public TotalStrapLengthRevitSetting(TotalStrapLengthRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the total toughwire length from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger total toughwire length from the given context.</returns>
        public override string GetValue(
            DirectShape shape,
            HangerSettings settings,
            HangerNamingRevitConfiguration namingSettings)
        {
            // Only hangers that implement IStrapHanger have a total strap length. Every other
            // hanger type contributes an empty segment to the name.
            if (!(settings is IStrapHanger strapSettings))
            {
                return string.Empty;
            }

            // Rounding settings are read from the document of this shape on each call, so a change
            // to the stored settings shows up the next time a name is built.
            var revitRoundingSettings = RoundingSettings.GetSettings(shape.Document);
            var rodLength = strapSettings.TotalStrapLength;
            
            // The length is rounded with the rod rounding rules, then formatted as fractional
            // inches with spaces replaced by underscores.
            return RoundingUtils.GetRodRoundedLength(revitRoundingSettings, rodLength).FormatToFractionalInches();
        }
    }
}
