/*
 * Keeps one cache of hanger reference data for each open Revit document. Each element id maps to
 * an AlignedModel snap record and a HangerReferenceElementType. The four-argument AddOrUpdate also
 * stores a LinkedAlignedModel under the same id in a second dictionary. Instance finds or creates
 * the cache, AddOrUpdate fills it, and the TryGet methods, GetAlignedHangerIds and GetIdsByType
 * read it back.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils.Cache
{
    public class HangerReferenceCache
    {
        public Document Document { get; private set; }

        private Dictionary<ElementId, HangerReferenceData> _referenceData = new Dictionary<ElementId, HangerReferenceData>();

        /// <summary>
        /// Filled only by the four-argument AddOrUpdate. Count, Keys and ContainsKey look at
        /// _referenceData alone, so an id can be cached without any linked entry.
        /// </summary>
        private Dictionary<ElementId, LinkedAlignedModel> _referenceLinkedData = new Dictionary<ElementId, LinkedAlignedModel>();

        public int Count
        {
            get { return _referenceData.Count; }
        }

        public IEnumerable<ElementId> Keys
        {
            get { return _referenceData.Keys; }
        }

        private HangerReferenceCache(Document document)
        {
            this.Document = document;
        }

        #region Singleton

        /// <summary>
        /// Shared by every document in the process. The key joins the document path and the project
        /// information unique id, so repeated calls for the same document return the same instance.
        /// </summary>
        private static Dictionary<string, HangerReferenceCache> _instances = new Dictionary<string, HangerReferenceCache>();

        internal static HangerReferenceCache Instance(Document document)
        {
            var docKey = document.PathName + document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                return _instances[docKey];

            HangerReferenceCache instance = new HangerReferenceCache(document);
            _instances.Add(docKey, instance);
            return instance;
        }

        /// <summary>
        /// Only unregisters this instance and leaves its data in place, so the next Instance call
        /// for the document builds a new, empty cache. ClearData is the call that empties an
        /// instance that stays registered.
        /// </summary>
        internal void ClearCache()
        {
            var docKey = this.Document.PathName + this.Document.ProjectInformation.UniqueId;
            if (_instances.ContainsKey(docKey))
                _instances.Remove(docKey);
        }

        #endregion Singleton

        /// <summary>
        /// Replaces any earlier entry for the id with a new record, but leaves an existing linked
        /// entry for that id untouched.
        /// </summary>
        public void AddOrUpdate(ElementId elementId, AlignedModel snapInfo, HangerReferenceElementType elementType)
        {
            HangerReferenceData data = new HangerReferenceData(snapInfo, elementType);
            if (_referenceData.ContainsKey(elementId))
                _referenceData[elementId] = data;
            else
                _referenceData.Add(elementId, data);
        }

        public void AddOrUpdate(ElementId elementId, AlignedModel snapInfo, LinkedAlignedModel linkedSnapInfo, HangerReferenceElementType elementType)
        {
            HangerReferenceData data = new HangerReferenceData(snapInfo, elementType);
            if (_referenceData.ContainsKey(elementId))
                _referenceData[elementId] = data;
            else
                _referenceData.Add(elementId, data);

            _referenceLinkedData[elementId] = linkedSnapInfo;
        }

        public bool Remove(ElementId elementId)
        {
            this._referenceLinkedData.Remove(elementId);
            // The linked entry is removed whether or not it exists, and the result reports only
            // whether the main entry existed.
            return _referenceData.Remove(elementId);
        }

        public bool TryGetValue(ElementId elementId, out AlignedModel snapInfo)
        {
            HangerReferenceData data;
            // A true result only says the id is cached; the returned SnapInfo may still be null,
            // which GetAlignedHangerIds allows for.
            if (_referenceData.TryGetValue(elementId, out data))
            {
                snapInfo = data.SnapInfo;
                return true;
            }
            else
            {
                snapInfo = null;
                return false;
            }
        }

        public bool TryGetCachedData(ElementId elementId, out HangerReferenceData cachedData)
        {
            return _referenceData.TryGetValue(elementId, out cachedData);
        }

        public bool TryGetLinkedValue(ElementId elementId, out LinkedAlignedModel linkedSnapInfo)
        {
            return _referenceLinkedData.TryGetValue(elementId, out linkedSnapInfo);
        }

        /// <summary>
        /// Returns an empty list when the id is not cached, and reads linked records only when the
        /// entry's type is RevitLink. Example: SnapInfo lists a and b, and the linked models list b
        /// and c plus one null model, so the result holds a, b and c once each.
        /// </summary>
        public List<string> GetAlignedHangerIds(ElementId elementId)
        {
            List<string> alignedHangerIdsLst = new List<string>();
            if (_referenceData.TryGetValue(elementId, out HangerReferenceData data))
            {
                alignedHangerIdsLst.AddRange(data.SnapInfo?.AlignedDirectShapesUniqueId ?? new List<string>());

                if (data.ElementType == HangerReferenceElementType.RevitLink &&
                    _referenceLinkedData.TryGetValue(elementId, out LinkedAlignedModel linkedData) &&
                    linkedData != null)
                {
                    foreach (var item in linkedData.AlignedModels.Values)
                    {
                        alignedHangerIdsLst.AddRange(item?.AlignedDirectShapesUniqueId ?? new List<string>());
                    }
                }
            }

            return alignedHangerIdsLst.Distinct().ToList();
        }

        public IEnumerable<ElementId> GetIdsByType(HangerReferenceElementType elementType)
        {
            // Deferred query that runs when enumerated and reflects the dictionary at that moment;
            // changing the cache while enumerating it throws InvalidOperationException.
            return this._referenceData.Where(kvp => kvp.Value.ElementType == elementType).Select(kvp => kvp.Key);
        }

        public bool ContainsKey(ElementId elementId)
        {
            return _referenceData.ContainsKey(elementId);
        }

        public void ClearData()
        {
            _referenceData.Clear();
            _referenceLinkedData.Clear();
        }
    }
}
