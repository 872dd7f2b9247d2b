namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    using Autodesk.Revit.DB;
    using DirectShapeControl.Model.Hangers;
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.Models.NamingConfigurations;
    using BradeLia.Revit.ElementDistillation;
    using BradeLia.Revit.PropertyData;

    /// <summary>
    /// Represents the top anchor hanger named segment with real value for save.
    /// </summary>
    public class AnchorRevitSetting : DraggableRevitSetting
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorRevitSetting"/> class.
        /// </summary>
        public AnchorRevitSetting() : base(DirectShapeManagement.Models.SettingsConfiguration.DraggableSettings.Anchor)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AnchorRevitSetting"/> class.
        /// Copy constructor.
        /// </summary>
        /// <param name="example">Named segment that overrides the settings.</param>
        public AnchorRevitSetting(AnchorRevitSetting example) : base(example)
        {
        }

        /// <summary>
        /// Method that updates the value with the anchor from the hanger with the real data.
        /// </summary>
        /// <param name="shape">Revit element shape.</param>
        /// <param name="settings">Hanger settings.</param>
        /// <param name="namingSettings">Hanger naming.</param>
        /// <returns>Anchor from the given context.</returns>
        public override string GetValue(
            DirectShape shape, 
            HangerSettings settings, 
            HangerNamingRevitConfiguration namingSettings)
        {
            // This reads the shared parameter for the first anchor name. The hanger settings and
            // naming configuration are ignored, and a missing parameter does not throw because
            // AsStringSafe is used.
            return shape.get_Parameter(PropDefs.BIMPro.m_hanger_anchor_1_name.Guid).AsStringSafe();
        }
    }
}
