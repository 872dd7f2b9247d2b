namespace DirectShapeRevitManagement.Settings
{
    using DirectShapeManagement.Models;
    using DirectShapeRevitManagement.ExtensibleStorage;
    using Autodesk.Revit.DB;
    using Newtonsoft.Json;

    /// <summary>
    /// Rounding settings is used to get rounding configuration as the method bellow.
    /// </summary>
    public static class RoundingSettings
    {
        /// <summary>
        /// Get rounding configuration.
        /// </summary>
        /// <param name="doc">The revit doc.</param>
        /// <returns></returns>
        public static RoundingConfiguration GetSettings(Document doc)
        {
            // Type names are ignored when reading, so the stored JSON cannot choose which .NET
            // type gets created. Only RoundingConfiguration and its declared members are filled.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
            serializerSettings.TypeNameHandling = TypeNameHandling.None;

            // When the stored JSON deserializes to null, a default RoundingConfiguration is
            // returned, so callers always get an object. The settings are read from the document
            // again on every call and are not cached.
            return JsonConvert.DeserializeObject<RoundingConfiguration>
                (RoundingConfigExtensibleStorage.Get(doc), serializerSettings) ?? new RoundingConfiguration();
        }
    }
}
