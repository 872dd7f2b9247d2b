using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using BradeLia.ViewModels;
using CydeVio.UserControls.ViewModels;
using BradeLia.Revit.Extensions;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// View model for BradeLia Revit's selection scopes
    /// </summary>
    public class SelectionScopeController : IViewModel
    {
        #region Properties
        /// <summary>
        /// Current selected scope. Defaults to the active view's scope.
        /// </summary>
        public SelectionScopeVM Scope { get; set; }

        /// <summary>
        /// All available scopes in current document
        /// </summary>
        public IEnumerable<SelectionScopeVM> AvailableScopes => _scopeElementIdMap.Keys;

        /// <summary>
        /// The Ids of given selection scope, if exists in <see cref="_scopeElementIdMap"/> otherwise, returns and empty list.
        /// </summary>
        public List<ElementId> ScopeIds => _scopeElementIdMap.ContainsKey(Scope) ? _scopeElementIdMap[Scope] : new List<ElementId>();

        #endregion

        #region Private Fields

        private Document _doc => _uiDoc?.Document;
        private protected UIDocument _uiDoc;
        private readonly Func<FilteredElementCollector, FilteredElementCollector> _newFecCallBack;

        private Dictionary<SelectionScopeVM, List<ElementId>> _scopeElementIdMap { get; } = new Dictionary<SelectionScopeVM, List<ElementId>>();

        #endregion

        #region Public Fileds

        /// <summary>
        /// List of open views that user can use in <see cref="SelectionScope.View"/>
        /// </summary>
        public Dictionary<ElementId, UIView> UiViews { get; private set; }

        /// <summary>
        /// Elements Ids in <see cref="SelectionScope.Project"/> Scope
        /// </summary>
        public List<ElementId> ModelIds { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="uiDoc"></param>
        public SelectionScopeController(UIDocument uiDoc, Func<FilteredElementCollector, FilteredElementCollector> newFecCallBack = null)
        {
            _uiDoc = uiDoc;
            _newFecCallBack = newFecCallBack;

            // Grouping by ViewId keeps only the first UIView for each view, so the dictionary
            // never receives a duplicate key.
            UiViews = _uiDoc.GetOpenUIViews()
                           .GroupBy(x => x.ViewId)
                           .ToDictionary(x => x.Key, x => x.FirstOrDefault());

            initializeScope();
        }

        #region Private Methods

        /// <summary>
        /// Creates a scope for the given view, named after the view.
        /// </summary>
        /// <param name="viewId"></param>
        /// <returns></returns>
        private SelectionScopeVM getViewScopeVM(ElementId viewId, SelectionScope scope = SelectionScope.View)
        {
            // Returns null for a null or invalid id, or when the document has no element with that
            // id, so callers can receive a null scope. The scope argument is not used; every scope
            // made here is a view scope.
            if (viewId == null || viewId == ElementId.InvalidElementId) return null;
            var view = _doc.GetElement(viewId);

            if (view == null) return null;

            return new SelectionScopeVM(viewId.GetValue_Integer(), view.Name);
        }

        /// <summary>
        /// Initiates the user selection model
        /// </summary>
        private void initializeScope()
        {
            var modelSendingScope = new SelectionScopeVM(SelectionScope.Project, "Model");

            // ModelIds and the map entry for the model scope are the same list object.
            ModelIds = getProjectFec().ToElementIds().ToList();
            _scopeElementIdMap[modelSendingScope] = ModelIds;

            // Views whose collector yields no ids get no entry, so a view can be listed in UiViews
            // but be absent from AvailableScopes.
            UiViews.Keys.Select(x => (getViewScopeVM(x, SelectionScope.View),
                                      getViewFec(x).ToElementIds().ToList()))

                        .Where(x => x.Item2?.Count > 0)
                        .ToList()
                        .ForEach(x => _scopeElementIdMap[x.Item1] = x.Item2);

            // Scope is set only after the map is filled. If the active view had no ids, or no
            // element, Scope has no map entry or is null, and ScopeIds then gives an empty list or
            // throws.
            Scope = getViewScopeVM(_uiDoc.ActiveView.Id, SelectionScope.View);
        }

        /// <summary>
        /// Retrieves the unfiltered <see cref="FilteredElementCollector"/> of given view.
        /// </summary>
        /// <param name="viewId">The view to retrieve the FEC of.</param>
        /// <returns></returns>
        private protected FilteredElementCollector getViewFec(ElementId viewId)
        {
            // The callback receives a fresh collector already bound to the view and may narrow it;
            // whatever it returns is used in its place.
            if (_newFecCallBack != null)
                return _newFecCallBack(new FilteredElementCollector(_doc, viewId));

            return new FilteredElementCollector(_doc, viewId);
        }

        /// <summary>
        /// Retrieves the unfiltered <see cref="FilteredElementCollector"/> of active document.
        /// </summary>
        /// <returns></returns>
        private FilteredElementCollector getProjectFec()
        {
            if (_newFecCallBack != null)
                return _newFecCallBack(new FilteredElementCollector(_doc));

            // Without a callback, OfClass(Element) gives the collector a filter so that it can be
            // iterated.
            return new FilteredElementCollector(_doc).OfClass(typeof(Element));
        }

        #endregion

        /// <summary>
        /// Checks if all of given Ids are elements in any open views, and returns the first view that satisfies the test.
        /// </summary>
        /// <param name="ids"></param>
        /// <returns>The view Id that all given elementIds are in its FEC, or -1 if there is none</returns>
        public int GetViewIdThatContainsElements(List<ElementId> ids)
        {
            // Only view scopes are searched, so the model scope is never returned. Every id must
            // be present in a view's list; with an empty ids list the first view scope in
            // dictionary order matches.
            var idsInOpenView = _scopeElementIdMap.Where(s => s.Key.ViewId != -1)
                                                  .Where(pair => ids.All(id => pair.Value.Contains(id)))
                                                  .Select(pair => pair.Key.ViewId)
                                                  .ToList();
            if (!idsInOpenView.Any())
                return -1;
            return idsInOpenView[0];
        }

        /// <summary>
        /// Tests if given list of elements are contatined in given view Id
        /// </summary>
        /// <param name="viewId"></param>
        /// <param name="elementsId"></param>
        /// <returns></returns>
        public bool IsViewContatinsTargetElements(int viewId, List<ElementId> elementsId)
        {
            // A missing pair comes back as a default KeyValuePair, so a null Key means no scope
            // has this view id.
            var view = _scopeElementIdMap.FirstOrDefault(s => s.Key.ViewId == viewId);
            if (view.Key == null) return false;

            // Contains is a linear search, so this costs about elements times scope size.
            return elementsId.All(element => view.Value.Contains(element));
        }
    }
}
