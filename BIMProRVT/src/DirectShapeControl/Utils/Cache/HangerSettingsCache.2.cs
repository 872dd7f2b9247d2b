/*
 * Holds hanger settings in memory for each document, keyed by element id string, and records which
 * entries changed so they can be written back in one pass. Instances are shared through a static
 * dictionary keyed by document path name plus project information UniqueId. Callers store entries
 * with AddHangerSettings or UpdateHangerSettings and read clones with GetHangerSettings.
 * ApplyCache then serializes each updated entry as JSON into the hanger's property and removes
 * this instance from the registry.
 */
using DirectShapeControl.Model.Hangers;
using static BradeLia.Revit.PropertyData.PropDefs.BIMPro;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Utils.Cache
{
    public class HangerSettingsCache
    {
        public Document Document { get; private set; }

        /// <summary>
        /// Stored values are clones of what callers pass in, and reads hand out clones too, so
        /// outside edits reach the cache only through another Add or Update call.
        /// </summary>
        private Dictionary<string, HangerSettings> _hangerSettings = new Dictionary<string, HangerSettings>();
        /// <summary>
        /// Ids whose settings ApplyCache will write; AddHangerSettings alone does not put an id
        /// here.
        /// </summary>
        private List<string> _updatedHangerSettings = new List<string>();
        private static Dictionary<string, HangerSettingsCache> _instances = new Dictionary<string, HangerSettingsCache>();

        private HangerSettingsCache(Document document)
        {
            Document = document;
        }

        internal static HangerSettingsCache Instance(Document document)
        {
            var key = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                return _instances[key];
            }
            else
            {
                var clientDest = new HangerSettingsCache(document);
                _instances.Add(key, clientDest);
                return clientDest;
            }
        }

        public void ApplyCache()
        {
            foreach (var id in _updatedHangerSettings)
            {
                // Ids that no longer resolve to a DirectShape in the document are skipped without
                // error.
                if (Document.GetElement(id) is DirectShape hanger)
                {
                    var setting = _hangerSettings[id];
                    directShapeProperties.RetrieveProperty(hanger)
                        .Set(JsonConvert.SerializeObject(setting));
                }
            }
            // After writing, the instance leaves the registry, so the next Instance call for this
            // document starts empty.
            ClearCache();
        }

        public HangerSettings GetHangerSettings(string id)
        {
            if (this._hangerSettings.ContainsKey(id))
            {
                return this._hangerSettings[id].Clone();
            }
            // An unknown id gives null.
            return null;
        }

        public void RemoveHangerSettings(string id)
        {
            if (string.IsNullOrEmpty(id) == false && this._hangerSettings.ContainsKey(id))
            {
                this._hangerSettings.Remove(id);
            }

            if (string.IsNullOrEmpty(id) == false && this._updatedHangerSettings.Contains(id))
            {
                this._updatedHangerSettings.Remove(id);
            }
        }

        public void AddHangerSettings(string id, HangerSettings hangerSettings)
        {
            if (this._hangerSettings.ContainsKey(id))
            {
                this._hangerSettings[id] = hangerSettings.Clone();
            }
            else
            {
                this._hangerSettings.Add(id, hangerSettings.Clone());
            }
        }

        /// <summary>
        /// Stores the settings the same way AddHangerSettings does and marks the id for ApplyCache
        /// only once, so repeated updates write just the latest settings.
        /// </summary>
        public void UpdateHangerSettings(string id, HangerSettings hangerSettings)
        {
            AddHangerSettings(id, hangerSettings);

            if (this._updatedHangerSettings.Contains(id) == false)
            {
                this._updatedHangerSettings.Add(id);
            }
        }

        internal void ClearCache()
        {
            var key = Document.PathName + Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                _instances.Remove(key);
            }
        }
    }
}
