using System.IO;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace ZalraVel.ImportExportUtilities
{
    /// <summary>
    /// Saves settings to, and reads them from, a JSON file the user picks. A cancelled dialog
    /// imports null and exports nothing.
    /// </summary>
    internal static class JsonImportExport
    {
        private const string FILTER = "JSON files (*.json)|*.json";

        internal static T Import<T>(JsonSerializerSettings settings = null)
        {
            var dialog = new OpenFileDialog { Filter = FILTER };
            if (dialog.ShowDialog() != true)
            {
                return default;
            }
            return JsonConvert.DeserializeObject<T>(File.ReadAllText(dialog.FileName), settings);
        }

        internal static void Export<T>(T value)
        {
            var dialog = new SaveFileDialog { Filter = FILTER, DefaultExt = ".json" };
            if (dialog.ShowDialog() != true)
            {
                return;
            }
            File.WriteAllText(dialog.FileName, JsonConvert.SerializeObject(value, Formatting.Indented));
        }
    }
}
