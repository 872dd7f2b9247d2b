/*
 * Keeps a list of selected hanger ids for each document, stored as integers and rebuilt as
 * ElementId objects on each read. Instances come from a static dictionary keyed by the document
 * path name plus the project information UniqueId. Every call for the same document therefore
 * returns the same object until ClearCache removes it.
 */
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace DirectShapeControl.Utils.Cache
{
    public class HangerSelectionCache
    {
        public Document Document { get; private set; }
        public List<ElementId> HangersIds
        {
            get
            {
                // Each get builds a new list, so adding to the returned list does not change the
                // cache; assign the property to store ids.
                return _selectedHangersIds.Select(intId => ElementIdUtils.New(intId)).ToList();
            }
            set
            {
                _selectedHangersIds = value.Select(id => id.GetValue_Integer()).ToList();
            }
        }

        private List<int> _selectedHangersIds = new List<int>();
        private static Dictionary<string, HangerSelectionCache> _instances = new Dictionary<string, HangerSelectionCache>();

        private HangerSelectionCache(Document document)
        {
            Document = document;
        }

        internal static HangerSelectionCache Instance(Document document)
        {
            var key = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(key))
            {
                return _instances[key];
            }
            else
            {
                var clientDest = new HangerSelectionCache(document);
                _instances.Add(key, clientDest);
                return clientDest;
            }
        }

        /// <summary>
        /// Only drops this instance from the registry, so the next Instance call for the document
        /// creates an empty cache.
        /// </summary>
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
