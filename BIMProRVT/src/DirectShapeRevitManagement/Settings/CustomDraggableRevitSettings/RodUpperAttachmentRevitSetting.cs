/*
 * Turns a hanger shape into the upper-attachment piece of its name by reading one shared parameter
 * on the shape, found by its GUID, and returning its text as is. The hanger settings and naming
 * settings are ignored, so the piece matches whatever the parameter currently holds.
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
    /// <summary>
    /// Name piece holding the upper attachment of rod 1, read as text from the shape's parameter.
    /// </summary>
    internal class RodUpperAttachmentRevitSetting : DraggableRevitSetting
    {
        public RodUpperAttachmentRevitSetting() :
            base(DraggableSettings.RodUpperAttachment)
        {
        }

        public RodUpperAttachmentRevitSetting(RodUpperAttachmentRevitSetting example) :
            base(example)
        {
        }

        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            // Only rod 1 is read; the other rods of a trapeze hanger are not considered.
            return shape.get_Parameter(m_hanger_rod_1_upper_attachment.Guid).AsStringSafe();
        }
    }
}
