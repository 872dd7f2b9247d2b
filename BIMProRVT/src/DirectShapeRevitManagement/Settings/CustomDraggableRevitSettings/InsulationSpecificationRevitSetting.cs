namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the hanger insulation specification hanger named segment with real value for save.
    /// </summary>
    internal class InsulationSpecificationRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InsulationSpecificationRevitSetting"/> class.
        /// </summary>
        public InsulationSpecificationRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.InsulationSpecification)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsulationSpecificationRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public InsulationSpecificationRevitSetting(InsulationSpecificationRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the insulation specification from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Insulation specification from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // The insulation specification is read from the element's shared parameter, not from
            // the settings. Spaces in the value are left as they are.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_insulation_specification.Guid).AsStringSafe();
        }
    }
}
