/*
 * Saves a settings object of type T to a JSON file at a path the subclass supplies. Reading
 * returns the parsed file if it exists and the subclass's defaults if it does not.
 */
using Newtonsoft.Json;
using System.IO;

namespace DirectShapeControl.Utils
{
    abstract class SettingsStoringUtils<T>
    {
        #region Properties

        internal bool SettingsExist => File.Exists(Path);

        protected abstract T DefaultSettings { get; }

        protected abstract string Path { get; }

        protected abstract JsonConverter Settings { get; }

        #endregion

        #region Methods

        internal virtual T GetSettings()
        {
            if (SettingsExist)
            {
                // With no converter the plain overload is used; otherwise the converter is passed
                // to the deserializer.
                return Settings is null ? 
                    JsonConvert.DeserializeObject<T>(File.ReadAllText(Path))  :
                    JsonConvert.DeserializeObject<T>(File.ReadAllText(Path), Settings);
            }

            return DefaultSettings;
        }

        internal virtual void SaveSettings(T placeHangers_Settings) => File.WriteAllText(Path, JsonConvert.SerializeObject(placeHangers_Settings));

        #endregion
    }
}
