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
    public class AbbreviationRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AbbreviationRevitSetting"/> class.
        /// </summary>
        public AbbreviationRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Abbreviation)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AbbreviationRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public AbbreviationRevitSetting(AbbreviationRevitSetting example) : base(example)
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
            // The abbreviation comes from HangerSettingsReceiver using the document, the hanger
            // settings and the naming configuration. This class adds no logic of its own.
            return HangerSettingsReceiver.GetHangerAbbreviation(shape.Document, settings, namingSettings);
        }
    }
}
