namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.DirectShapeUtils;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the hanger hardware quantity hanger named segment with real value for save.
    /// </summary>
    internal class HardwareQuantityRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareQuantityRevitSetting"/> class.
        /// </summary>
        public HardwareQuantityRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.HardwareQuantity)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HardwareQuantityRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public HardwareQuantityRevitSetting(HardwareQuantityRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the hanger hardware quantity from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Hanger hardware quantity from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The parameter is read as an integer and then turned into text, so the segment is
            // always a number written in digits.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_hardware_quantity.Guid).AsIntegerSafe().ToString();
        }
    }
}
