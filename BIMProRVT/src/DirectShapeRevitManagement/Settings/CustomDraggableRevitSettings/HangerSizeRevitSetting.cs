namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeParameters.ParametersAssigners;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Net.Extensions.Primitives;

    /// <summary>
    /// Represents the hanger size hanger named segment with real value for save.
    /// </summary>
    internal class HangerSizeRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HangerSizeRevitSetting"/> class.
        /// </summary>
        public HangerSizeRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.HangerSize)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerSizeRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public HangerSizeRevitSetting(HangerSizeRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger size from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger size from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // Spaces in the size text are replaced with underscores so the size stays a single
            // token inside a name, in the same way as the fractional-inch lengths.
            return AssignerUtils.GetHangerSize(settings, shape.Document).Replace(" ", "_");
        }
    }
}
