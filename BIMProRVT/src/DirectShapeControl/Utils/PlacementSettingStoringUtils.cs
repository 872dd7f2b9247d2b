/*
 * Stores the hanger placement settings in a JSON file next to the add-in assembly, using the base
 * class's load and save with a new PlaceHangers_Settings as the default.
 */
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Newtonsoft.Json;
using System.IO;

namespace DirectShapeControl.Utils
{
    internal class PlacementSettingStoringUtils : SettingsStoringUtils<PlaceHangers_Settings>
    {
        /// <summary>
        /// Stays null when the assembly folder cannot be resolved.
        /// </summary>
        private static readonly string _placeHangers_Settings_Path;

        static PlacementSettingStoringUtils()
        {
            string dllFolder = System.IO.Path.GetDirectoryName(typeof(PlacementSettingStoringUtils).Assembly.Location);
            if (dllFolder != null)
                _placeHangers_Settings_Path = System.IO.Path.Combine(dllFolder, Constants.Names.PLACEMENT_SETTINGS_FILE);
        }

        protected override PlaceHangers_Settings DefaultSettings => new PlaceHangers_Settings();
        protected override string Path => _placeHangers_Settings_Path;

        protected override JsonConverter Settings => null;
    }
}
