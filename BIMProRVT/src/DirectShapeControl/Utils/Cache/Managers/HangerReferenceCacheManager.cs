/*
 * Keeps the HangerReferenceCache obtained for a document filled with elements hangers can
 * reference: MEP elements passing an MepFilter, floors, levels, reference planes and Revit link
 * instances. FillCache clears the cache and rebuilds it with one collector per kind. UpdateCache
 * applies a DocumentChangedEventArgs incrementally: it caches added elements, re-caches or drops
 * modified ones and removes deleted ids. Each entry holds aligned properties read through
 * HangerParametersUtils and an element type; links also carry linked aligned properties. The
 * static helpers run a fill or clear for every open non-family document.
 */
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using Galrinix;
using Galrinix.Revit.Filters;
using BradeLia.Revit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Document = Autodesk.Revit.DB.Document;
using Element = Autodesk.Revit.DB.Element;
using Level = Autodesk.Revit.DB.Level;
using ReferencePlane = Autodesk.Revit.DB.ReferencePlane;

namespace DirectShapeControl.Utils.Cache.Managers
{
    internal class HangerReferenceCacheManager
    {
        private readonly Document _document;
        private readonly HangerReferenceCache _cache;
        private readonly HangerDocumentInfo _documentInfo;
        
        /// <summary>
        /// Filters are built once per manager. _mepCategoryFilter is the category-level pass used
        /// on collectors before the per-element _mepFilter check, and _trackedElementsFilter
        /// matches floors, levels, reference planes and link instances.
        /// </summary>
        private readonly MepFilter _mepFilter;
        private readonly LogicalOrFilter _mepCategoryFilter;
        private readonly ElementFilter _trackedElementsFilter;
        /// <summary>
        /// ORs the MEP category filter with the tracked-elements filter; only the single-pass
        /// collector uses it.
        /// </summary>
        private readonly ElementFilter _combinedFilter;

        public HangerReferenceCacheManager(Document document)
        {
            _document = document ?? throw new ArgumentNullException(nameof(document));
            _cache = HangerReferenceCache.Instance(document);
            _documentInfo = new HangerDocumentInfo(document);
            _mepFilter = MepFilter.GetInstance(MepSystemShape.ANY);
            _mepCategoryFilter = MepFilter.CreateCategoryFilter();
            _trackedElementsFilter = CreateTrackedElementsFilter();
            _combinedFilter = new LogicalOrFilter(_mepCategoryFilter, _trackedElementsFilter);
        }

        /// <summary>
        /// Family documents are skipped. A new manager is built for each document, and each fill
        /// goes through its own RunSafe call with a message naming the document path.
        /// </summary>
        public static void FillCacheForAllDocuments(Application application)
        {
            foreach (Document document in application.Documents)
            {
                if (document.IsFamilyDocument)
                    continue;

                ExceptionsExtensions.RunSafe(() => new HangerReferenceCacheManager(document).FillCache(),
                    $"HRCM: Failed to fill HangerReferenceCache for document '{document.PathName}'");
            }
        }

        public static void ClearCacheForAllDocuments(Application application)
        {
            foreach (Document document in application.Documents)
            {
                if (document.IsFamilyDocument)
                    continue;

                ExceptionsExtensions.RunSafe(() => new HangerReferenceCacheManager(document).ClearCache(),
                    $"HRCM: Failed to clear HangerReferenceCache for document '{document.PathName}'");
            }
        }

        /// <summary>
        /// Added ids are handled first, then modified ones, then deleted ones. A null event
        /// argument does nothing.
        /// </summary>
        public void UpdateCache(Autodesk.Revit.DB.Events.DocumentChangedEventArgs e)
        {
            if (e is null)
                return;

            ProcessAddedElements(e.GetAddedElementIds());
            ProcessModifiedElements(e.GetModifiedElementIds());
            ProcessDeletedElements(e.GetDeletedElementIds());
        }

        public void FillCache()
        {
            // Clearing first drops entries for elements that no longer exist or qualify, since the
            // collectors only add entries.
            _cache.ClearData();
            CollectAndCacheAllTrackedElements();
        }

        public void ClearCache()
        {
            _cache.ClearData();
        }

        private void ProcessAddedElements(ICollection<ElementId> addedIds)
        {
            foreach (var addedId in addedIds)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        var element = _document.GetElement(addedId);
                        // Ids whose element cannot be fetched, or whose element fails both
                        // tracking checks, are ignored.
                        if (IsValidTrackedElement(element))
                        {
                            CacheElement(element);
                        }
                    }),
                    $"DSHI: Failed to add element {addedId.GetValue_Integer()} to HangerReferenceCache");
            }
        }

        private void ProcessModifiedElements(ICollection<ElementId> modifiedIds)
        {
            foreach (var modifiedId in modifiedIds)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        var element = _document.GetElement(modifiedId);
                        // A modified element that still qualifies is re-cached so its aligned
                        // properties are refreshed. One that no longer qualifies is removed if it
                        // was cached.
                        if (IsValidTrackedElement(element))
                        {
                            CacheElement(element);
                        }
                        else if (_cache.ContainsKey(modifiedId))
                        {
                            _cache.Remove(modifiedId);
                        }
                    }),
                    $"DSHI: Failed to update element {modifiedId.GetValue_Integer()} in HangerReferenceCache");
            }
        }

        private void ProcessDeletedElements(ICollection<ElementId> deletedIds)
        {
            foreach (var deletedId in deletedIds)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        // A deleted element can no longer be fetched, so removal works on the id
                        // alone without any tracking check.
                        _cache.Remove(deletedId);
                    }),
                    $"DSHI: Failed to remove element {deletedId.GetValue_Integer()} from HangerReferenceCache");
            }
        }

        private bool IsValidTrackedElement(Element element)
        {
            if (element is null)
                return false;

            // Null elements are rejected before either filter is consulted.
            return IsValidMepElement(element) || IsTrackedStructuralElement(element);
        }

        private bool IsValidMepElement(Element element)
        {
            // A null Category is rejected before the MEP filter sees the element.
            return element.Category is not null && _mepFilter.AllowElement(element);
        }

        private bool IsTrackedStructuralElement(Element element)
        {
            return _trackedElementsFilter.PassesFilter(element);
        }

        private void CacheElement(Element element)
        {
            var alignedProps = HangerParametersUtils.GetAlignedProperties(element, _documentInfo);
            var elementType = ResolveElementType(element);

            // Link instances store their linked aligned properties alongside the usual ones,
            // through the four-argument AddOrUpdate.
            if (element is RevitLinkInstance revitLink)
            {
                var linkedAlignedProps = HangerParametersUtils.GetLinkedAlignedProperties(revitLink);
                _cache.AddOrUpdate(element.Id, alignedProps, linkedAlignedProps, elementType);
            }
            else
            {
                _cache.AddOrUpdate(element.Id, alignedProps, elementType);
            }
        }

        /// <summary>
        /// Used by the bulk collectors, which pass the element type they already know, so
        /// ResolveElementType is not called here.
        /// </summary>
        private void CacheElements(IEnumerable<Element> elements, HangerReferenceElementType elementType)
        {
            foreach (var element in elements)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        var alignedProps = HangerParametersUtils.GetAlignedProperties(element, _documentInfo);
                        _cache.AddOrUpdate(element.Id, alignedProps, elementType);
                    }),
                    $"DSHI: Failed to cache element {element?.Id?.GetValue_Integer()}");
            }
        }

        /// <summary>
        /// Order matters: an element passing the MEP check is Mep even if a later case would also
        /// match. Floors are recognised by comparing the category id with OST_Floors. Anything
        /// unmatched falls back to Mep.
        /// </summary>
        private HangerReferenceElementType ResolveElementType(Element element)
        {
            if (IsValidMepElement(element))
            {
                return HangerReferenceElementType.Mep;
            }

            if (element is Level)
            {
                return HangerReferenceElementType.Level;
            }

            if (element is ReferencePlane)
            {
                return HangerReferenceElementType.ReferencePlane;
            }
            
            if (element is RevitLinkInstance)
            {
                return HangerReferenceElementType.RevitLink;
            }

            if (element.Category?.Id.GetValue_Integer() == (int)BuiltInCategory.OST_Floors)
            {
                return HangerReferenceElementType.Floor;
            }

            return HangerReferenceElementType.Mep;
        }

        #region Collect by specific types

        private void CollectAndCacheMepElements()
        {
            // The category filter narrows the collector first, and the per-element MEP filter then
            // runs in memory on those results.
            var mepElements = new FilteredElementCollector(_document)
                .WhereElementIsNotElementType()
                .WherePasses(_mepCategoryFilter)
                .ToElements()
                .Where(e => _mepFilter.AllowElement(e));

            CacheElements(mepElements, HangerReferenceElementType.Mep);
        }

        private void CollectAndCacheFloors()
        {
            var floors = new FilteredElementCollector(_document)
                .WhereElementIsNotElementType()
                .OfCategory(BuiltInCategory.OST_Floors)
                .ToElements();

            CacheElements(floors, HangerReferenceElementType.Floor);
        }

        private void CollectAndCacheLevels()
        {
            // OfClass(typeof(Level)) yields Level instances only, so no
            // WhereElementIsNotElementType step is used.
            var levels = new FilteredElementCollector(_document)
                .OfClass(typeof(Level))
                .ToElements();

            CacheElements(levels, HangerReferenceElementType.Level);
        }

        private void CollectAndCacheReferencePlanes()
        {
            var referencePlanes = new FilteredElementCollector(_document)
                .OfClass(typeof(ReferencePlane))
                .ToElements();

            CacheElements(referencePlanes, HangerReferenceElementType.ReferencePlane);
        }

        /// <summary>
        /// Links are collected apart from CacheElements because their entries also carry linked
        /// aligned properties.
        /// </summary>
        private void CollectAndCacheRevitLinks()
        {
            var linkedModels = new FilteredElementCollector(_document)
                .OfClass(typeof(RevitLinkInstance))
                .ToElements();

            foreach (var element in linkedModels)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        var alignedProps = HangerParametersUtils.GetAlignedProperties(element, _documentInfo);
                        var linkedAlignedProps = HangerParametersUtils.GetLinkedAlignedProperties(element as RevitLinkInstance);
                        _cache.AddOrUpdate(element.Id, alignedProps, linkedAlignedProps, HangerReferenceElementType.RevitLink);
                    }),
                    $"DSHI: Failed to cache element {element?.Id?.GetValue_Integer()}");
            }
        }

        private void CollectAndCacheAllTrackedElements()
        {
            CollectAndCacheMepElements();
            CollectAndCacheFloors();
            CollectAndCacheLevels();
            CollectAndCacheReferencePlanes();
            CollectAndCacheRevitLinks();
        }

        #endregion

        /// <summary>
        /// Single-pass variant: one collector with _combinedFilter resolves the element type per
        /// element and stores every entry through the three-argument AddOrUpdate.
        /// </summary>
        private void CollectAndCacheAllTrackedElementsInOne()
        {
            var trackedElements = new FilteredElementCollector(_document)
                .WhereElementIsNotElementType()
                .WherePasses(_combinedFilter)
                .ToElements();

            foreach (var element in trackedElements)
            {
                ExceptionsExtensions.RunSafe((() =>
                    {
                        var alignedProps = HangerParametersUtils.GetAlignedProperties(element, _documentInfo);
                        var elementType = ResolveElementType(element);
                        _cache.AddOrUpdate(element.Id, alignedProps, elementType);
                    }),
                    $"DSHI: Failed to cache element {element?.Id?.GetValue_Integer()}");
            }
        }
        
        /// <summary>
        /// Floors are matched by category and the other three kinds by class, all joined with OR.
        /// </summary>
        private static ElementFilter CreateTrackedElementsFilter()
        {
            return new LogicalOrFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_Floors),
                new ElementClassFilter(typeof(Level)),
                new ElementClassFilter(typeof(ReferencePlane)),
                new ElementClassFilter(typeof(RevitLinkInstance))
            });
        }

    }
}
