namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;

    /// <summary>
    /// Represents the hanger dash hanger named segment with dash value for save.
    /// </summary>
    internal class DashRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DashRevitSetting"/> class.
        /// </summary>
        public DashRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Dash)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DashRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public DashRevitSetting(DashRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with dash.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Dash.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // This is a fixed separator. The result is always "-", whatever the shape or settings.
            return "-";
        }
    }
}
