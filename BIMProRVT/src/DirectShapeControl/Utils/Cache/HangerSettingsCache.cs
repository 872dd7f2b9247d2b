/*
 * Collects hanger settings for each document, keyed by the hanger's unique id, and writes the
 * changed ones back to their DirectShape elements. Settings are cloned going in and coming out, so
 * callers never share an object with the cache. AddHangerSettings only stores a value, while
 * UpdateHangerSettings also marks the id for writing. ApplyCache serializes each marked setting to
 * JSON, stores it in the hanger's property, and then unregisters the cache.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Hangers;
using static BradeLia.Revit.PropertyData.PropDefs;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace DirectShapeControl.Utils.Cache
{
    public class HangerSettingsCache
    {
        public Document Document { get; private set; }

        private Dictionary<string, HangerSettings> _hangerSettings = new Dictionary<string, HangerSettings>();
        private List<string> _updatedHangerSettings = new List<string>();

        private HangerSettingsCache(Document document)
        {
            this.Document = document;
        }

        #region Singleton

        private static Dictionary<string, HangerSettingsCache> _instances = new Dictionary<string, HangerSettingsCache>();

        internal static HangerSettingsCache Instance(Document document)
        {
            var docKey = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                return _instances[docKey];

            HangerSettingsCache instance = new HangerSettingsCache(document);
            _instances.Add(docKey, instance);

            return instance;
        }

        #endregion Singleton

        public void ApplyCache()
        {
            foreach (var id in _updatedHangerSettings)
            {
                // GetElement with a string resolves a unique id; ids that no longer resolve to a
                // DirectShape are skipped without error.
                var hanger = this.Document.GetElement(id) as DirectShape;
                if (hanger != null)
                {
                    var hangerSettings = _hangerSettings[id];
                    BradeLia.Revit.PropertyData.PropDefs.BIMPro.directShapeProperties.RetrieveProperty(hanger).Set(JsonConvert.SerializeObject(hangerSettings));
                }
            }

            // After this, the next Instance call for the document starts from an empty cache.
            this.ClearCache();
        }

        public HangerSettings GetHangerSettings(string id)
        {
            if (_hangerSettings.ContainsKey(id))
                return _hangerSettings[id].Clone();

            return null;
        }

        public void RemoveHangerSettings(string id)
        {
            // Null or empty ids are ignored, which also keeps ContainsKey from throwing on null.
            if (!string.IsNullOrEmpty(id) && _hangerSettings.ContainsKey(id))
                _hangerSettings.Remove(id);

            if (!string.IsNullOrEmpty(id) && _updatedHangerSettings.Contains(id))
                _updatedHangerSettings.Remove(id);
        }

        public void AddHangerSettings(string id, HangerSettings hangerSettings)
        {
            if (_hangerSettings.ContainsKey(id))
                _hangerSettings[id] = hangerSettings.Clone();
            else
                _hangerSettings.Add(id, hangerSettings.Clone());
        }

        public void UpdateHangerSettings(string id, HangerSettings hangerSettings)
        {
            this.AddHangerSettings(id, hangerSettings);
            // The list check keeps an id from being written twice when it is updated repeatedly.
            if (!_updatedHangerSettings.Contains(id))
                _updatedHangerSettings.Add(id);
        }

        internal void ClearCache()
        {
            // Reading PathName or ProjectInformation from a closed document would throw, so an
            // invalid document ends the call here.
            if (this.Document == null || !this.Document.IsValidObject)
                return;//cache already cleared on document change.

            var docKey = this.Document.PathName + this.Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                _instances.Remove(docKey);
        }
    }
}
