namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the hanger hardware hanger named segment with real value for save.
    /// </summary>
    internal class HardwareRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareRevitSetting"/> class.
        /// </summary>
        public HardwareRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Hardware)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public HardwareRevitSetting(HardwareRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger hardware from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger hardware from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The hardware text comes from the element's shared parameter. Through AsStringSafe, a
            // missing parameter gives a safe string instead of throwing.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_hardware.Guid).AsStringSafe();
        }
    }
}
