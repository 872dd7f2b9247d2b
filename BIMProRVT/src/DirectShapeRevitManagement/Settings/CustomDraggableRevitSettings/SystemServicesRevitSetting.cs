/*
 * Gets the service abbreviation of the first MEP element that the base class finds for the hanger
 * settings, or an empty string when none is found.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeParameters;
using DirectShapeRevitManagement.Models.NamingConfigurations;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    public class SystemServicesRevitSetting : DraggableRevitSetting
    {
        public SystemServicesRevitSetting() :
            base(DraggableSettings.SystemServicesAbbreviation)
        {
        }

        public SystemServicesRevitSetting(SystemServicesRevitSetting example) :
            base(example)
        {
        }



        /// <summary>
        /// ServiceAbbreviationReceiver works out the abbreviation from the MEP element. Unlike in
        /// SystemAbbreviationRevitSetting, spaces in it are not replaced here.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            if (!TryGetFirstMEP(shape.Document, settings, out Element mepElement))
            {
                return string.Empty;
            }

            return ServiceAbbreviationReceiver.GetServiceAbbreviation(mepElement);
        }
    }
}
