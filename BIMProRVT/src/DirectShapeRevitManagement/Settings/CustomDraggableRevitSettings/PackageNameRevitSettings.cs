/*
 * Reads the package name property from the first MEP element that the base class finds for the
 * hanger settings, and returns an empty string when no such element exists.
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
    internal class PackageNameRevitSettings : DraggableRevitSetting
    {
        public PackageNameRevitSettings() :
            base(DraggableSettings.PackageName)
        {
        }

        public PackageNameRevitSettings(PackageNameRevitSettings example) :
            base(example)
        {
        }



        /// <summary>
        /// The DirectShape is only used to reach its document. The text comes from the MEP
        /// element's property, not from the hanger shape.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            if (!TryGetFirstMEP(shape.Document, settings, out Element mepElement))
            {
                return string.Empty;
            }

            return m_package_name.RetrieveProperty(mepElement).AsStringSafe();
        }

    }
}
