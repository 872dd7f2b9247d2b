/*
 * Returns the hanger rod 1 length extension parameter stored on the DirectShape itself, as text,
 * for use as a name segment.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;
using BradeLia.Revit.ElementDistillation;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    internal class RodLengthExtensionRevitSetting : DraggableRevitSetting
    {
        public RodLengthExtensionRevitSetting() :
            base(DraggableSettings.RodLengthExtension)
        {
        }

        public RodLengthExtensionRevitSetting(RodLengthExtensionRevitSetting example) :
            base(example)
        {
        }

        /// <summary>
        /// The parameter is looked up by its shared GUID rather than by name. The value is used as
        /// stored, with none of the rounding or inch formatting that the rod length setting
        /// applies.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            return shape.get_Parameter(m_hanger_rod_1_length_extension.Guid).AsStringSafe();
        }

    }
}
