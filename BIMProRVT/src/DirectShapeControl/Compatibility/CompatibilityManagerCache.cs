/*
 * Keeps one cache object per document in a static dictionary, keyed by path name plus project
 * information unique id. Each object carries the nullable up-to-date flag that
 * CompatibilityManager fills and resets.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Compatibility
{
    internal class CompatibilityManagerCache
    {
        public Document Document { get; private set; }

        internal bool? IsUpToDate { get; set; }

        private CompatibilityManagerCache(Document document)
        {
            Document = document;
        }

        /// <summary>
        /// Creates the entry on first request. Any two documents producing the same key share one
        /// object.
        /// </summary>
        internal static CompatibilityManagerCache Instance(Document document)
        {
            string key = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                return _instances[key];
            }

            var cache = new CompatibilityManagerCache(document);
            _instances.Add(key, cache);
            return cache;
        }

        /// <summary>
        /// Removes this document's entry, so the next Instance call starts a fresh object whose
        /// IsUpToDate is null.
        /// </summary>
        internal void ClearCache()
        {
            string key = Document.PathName + Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                _instances.Remove(key);
            }
        }



        private static Dictionary<string, CompatibilityManagerCache> _instances = new Dictionary<string, CompatibilityManagerCache>();
    }
}
