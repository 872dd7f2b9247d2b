/*
 * Uses the system abbreviation held in the hanger settings as a name segment, with each space
 * turned into an underscore.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{   
    internal class SystemAbbreviationRevitSetting : DraggableRevitSetting
    {
        public SystemAbbreviationRevitSetting() :
            base(DraggableSettings.SystemAbbreviation)
        {
        }

        public SystemAbbreviationRevitSetting(SystemAbbreviationRevitSetting example) :
            base(example)
        {
        }

        /// <summary>
        /// No document lookup is needed. For an abbreviation "CHW S" the segment is "CHW_S", so
        /// this part adds no spaces to the final name.
        /// </summary>
        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            return settings.SystemAbbreviation.Replace(" ", "_");
        }
    }
}
