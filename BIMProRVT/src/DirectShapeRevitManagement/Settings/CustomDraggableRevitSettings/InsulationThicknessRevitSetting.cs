namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the hanger insulation thickness hanger named segment with real value for save.
    /// </summary>
    internal class InsulationThicknessRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InsulationThicknessRevitSetting"/> class.
        /// </summary>
        public InsulationThicknessRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.InsulationThickness)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsulationThicknessRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public InsulationThicknessRevitSetting(InsulationThicknessRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger insulation thickness from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger insulation thickness from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The thickness parameter is used as stored, as a string, with no rounding or
            // conversion to inches, unlike the length segments.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_insulation_thickness.Guid).AsStringSafe();
        }
    }
}
