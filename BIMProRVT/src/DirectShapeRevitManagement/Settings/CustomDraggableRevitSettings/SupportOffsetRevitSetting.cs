/*
 * Returns the hanger tier 1 offset parameter stored on the DirectShape, as text, for use as a name
 * segment.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    internal class SupportOffsetRevitSetting : DraggableRevitSetting
    {
        public SupportOffsetRevitSetting() :
            base(DraggableSettings.SupportOffset)
        {
        }

        public SupportOffsetRevitSetting(SupportOffsetRevitSetting example) :
            base(example)
        {
        }

        /// <summary>
        /// The parameter is found by GUID and taken as stored, so the offset text keeps the
        /// parameter's own display, with no rounding here.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            return shape.get_Parameter(m_hanger_tier_1_offset.Guid).AsStringSafe();
        }
    }
}
