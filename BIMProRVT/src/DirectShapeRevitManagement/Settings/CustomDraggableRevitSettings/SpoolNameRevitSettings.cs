/*
 * Reads the spool name property from the first MEP element that the base class finds for the
 * hanger settings, or returns an empty string when there is none.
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
    internal class SpoolNameRevitSettings : DraggableRevitSetting
    {
        public SpoolNameRevitSettings() :
            base(DraggableSettings.SpoolName)
        {
        }

        public SpoolNameRevitSettings(SpoolNameRevitSettings example) :
            base(example)
        {
        }



        /// <summary>
        /// Only the shape's document is used here. The text in the name comes from the MEP
        /// element's property, not from the hanger itself.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            if (!TryGetFirstMEP(shape.Document, settings, out Element mepElement))
            {
                return string.Empty;
            }

            return m_spool_name.RetrieveProperty(mepElement).AsStringSafe();
        }

    }
}
