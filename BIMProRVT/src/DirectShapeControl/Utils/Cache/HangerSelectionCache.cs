/*
 * Holds the selected hanger ids for each open Revit document. Instance reaches one instance per
 * document, and ClearCache drops it from the registry.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Cache
{
    public class HangerSelectionCache
    {
        public Document Document { get; private set; }

        /// <summary>
        /// Ids are stored as integers, and each get builds a new list of fresh ElementId objects.
        /// Editing the returned list does not change the cache; only assigning a whole list through
        /// the setter does.
        /// </summary>
        public List<ElementId> HangersIds
        {
            get { return _selectedHangersIds.Select(intId => ElementIdUtils.New(intId)).ToList(); }
            set { _selectedHangersIds = value.Select(id => id.GetValue_Integer()).ToList(); }
        }

        private List<int> _selectedHangersIds = new List<int>();

        private HangerSelectionCache(Document document)
        {
            this.Document = document;
        }

        #region Singleton

        private static Dictionary<string, HangerSelectionCache> _instances = new Dictionary<string, HangerSelectionCache>();

        internal static HangerSelectionCache Instance(Document document)
        {
            var docKey = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                return _instances[docKey];

            HangerSelectionCache instance = new HangerSelectionCache(document);
            _instances.Add(docKey, instance);

            return instance;
        }

        internal void ClearCache()
        {
            var docKey = this.Document.PathName + this.Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                _instances.Remove(docKey);
        }

        #endregion Singleton
    }
}
