/*
 * Keeps one cache object per Revit document in a static dictionary, keyed by the document's path
 * name followed by its project information unique id. Instance returns the stored object for that
 * key, or creates and registers a new one. ClearCache drops the entry for the object's own
 * document, so the next Instance call for that document builds a fresh object.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace DirectShapeControl.Compatibility
{
    //Singletone implementation
    internal class CompatibilityManagerCache
    {
        private static Dictionary<string, CompatibilityManagerCache> _instances = new Dictionary<string, CompatibilityManagerCache>();
        public Document Document { get; private set; }

        /// <summary>
        /// Null on every newly created object until a caller assigns it; ClearCache discards any
        /// assigned value along with the dictionary entry.
        /// </summary>
        internal bool? IsUpToDate { get; set; }

        private CompatibilityManagerCache(Document document)
        {
            Document = document;
        }

        internal static CompatibilityManagerCache Instance(Document document)
        {
            string key = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                return _instances[key];
            }
            var newInstace = new CompatibilityManagerCache(document);
            _instances.Add(key, newInstace);
            return newInstace;
        }

        internal void ClearCache()
        {
            string key = Document.PathName + Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                _instances.Remove(key);
            }
        }
    }
}
