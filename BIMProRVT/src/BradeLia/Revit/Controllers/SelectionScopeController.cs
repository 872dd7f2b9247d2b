/*
 * Turns element ids into objects of type T through a builder function, caching one result per id.
 * The id sets (whole model or current scope) and the UI document come from the base controller.
 * The shorter constructor uses a plain cast to T as its builder. ISel is a selection filter that
 * accepts every element and reference.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.ElementDistillation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Controllers
{
    public class SelectionScopeController<T> : SelectionScopeController where T : class
    {
        private Func<Element,T> _objectGenerator;

        /// <summary>
        /// With the default builder, an element that is not a T yields null, and that null is
        /// cached like any other result.
        /// </summary>
        public SelectionScopeController(UIDocument uiDoc, Func<FilteredElementCollector, FilteredElementCollector>newFecCallBack = null ) : this(uiDoc, (x) => x as T, newFecCallBack) { }

        private Dictionary<ElementId, T> _elementCache = new Dictionary<ElementId, T>();
        public SelectionScopeController(UIDocument uiDoc, Func<Element, T> objectBuilder, Func<FilteredElementCollector, FilteredElementCollector> newFecCallBack = null) : base(uiDoc, newFecCallBack)
        {
            _objectGenerator = objectBuilder;
        }

        public List<T> GetAllItems() => getItemsById(ModelIds);

        public List<T> GetItems() => getItemsById(ScopeIds);
        public List<T> GetItems(List<ElementId> ids) => getItemsById(ids);

        /// <summary>
        /// Invalid ids are skipped, and the output keeps the order of the input ids.
        /// </summary>
        private List<T> getItemsById(IEnumerable<ElementId> ids) =>
            ids.Where(x => x.IsValid()).Select(x => getItem(x)).ToList();

        private T getItem(ElementId id)
        {
            if (_elementCache.ContainsKey(id)) return _elementCache[id];

            var elem = _uiDoc.Document.GetElement(id);
            // The result is cached even when null and is never evicted, so later edits to the
            // element are not reflected in the object returned.
            return _elementCache[id] = _objectGenerator(elem);
        }
    }

    internal class ISel : Autodesk.Revit.UI.Selection.ISelectionFilter {
        public bool AllowElement(Element elem) => true;

        public bool AllowReference(Reference reference, XYZ position) => true;
    }
}
