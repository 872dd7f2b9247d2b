/*
 * Supplies a fixed separator piece for a hanger name; it reads nothing from the shape, the
 * settings or the naming configuration.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings;
using DirectShapeRevitManagement.Models.NamingConfigurations;

namespace DirectShapeRevitManagement.Settings.CustomDraggableRevitSettings
{
    /// <summary>
    /// Name piece that always holds one underscore, used as a separator between other pieces.
    /// </summary>
    internal class UnderscoreRevitSetting : DraggableRevitSetting
    {
        public UnderscoreRevitSetting() :
            base(DraggableSettings.Underscore)
        {
        }

        /// <summary>
        /// The copy goes through the base only, since this piece holds no state of its own.
        /// </summary>
        public UnderscoreRevitSetting(UnderscoreRevitSetting example) :
            base(example)
        {
        }

        public override string GetValue(DirectShape shape, HangerSettings settings, HangerNamingRevitConfiguration namingSettings)
        {
            // The interpolated string has no holes, so it is the constant "_" for every hanger.
            return $"_";
        }

    }
}
