namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the hanger type hanger named segment with real value for save.
    /// </summary>
    internal class HangerTypeRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HangerTypeRevitSetting"/> class.
        /// </summary>
        public HangerTypeRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.HangerType)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HangerTypeRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public HangerTypeRevitSetting(HangerTypeRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger type from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger type from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The hanger type comes from the element's shared parameter, not from the hanger
            // settings object, so it shows whatever was last written to that parameter.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_type.Guid).AsStringSafe();
        }
    }
}
