namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the area hanger named segment with real value for save.
    /// </summary>
    public class AreaRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AreaRevitSetting"/> class.
        /// </summary>
        public AreaRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Area)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="setting">Named segment that overrides the settings.</param>
        public AreaRevitSetting(AreaRevitSetting setting) : base(setting)
        {
        }

        /// <summary>
        /// Method that updates the value with the area from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Area from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // This reads the shared area parameter straight from the element and ignores the
            // hanger settings. It goes through AsStringSafe, so an element without that parameter
            // does not throw.
            return shape.get_Parameter(PropDefs.BIMPro.m_area.Guid).AsStringSafe();
        }
    }
}
