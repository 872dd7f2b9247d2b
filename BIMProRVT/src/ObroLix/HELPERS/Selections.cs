/*
 * Gathers Revit elements for calculations and connector traversal, from the user's selection,
 * explicit id lists, the active view or a bounding-box region. The picking helpers forward to
 * ElementSelections, and the methods in the first region wrap their results into
 * BIMProElement_Revit or ITraversable_Revit objects from a pool the caller supplies. Before
 * wrapping, elements pass a category gate: the category must be in AssemblyCategories and not in
 * InvalidCatsForCalcs. The shortest-path method collects the connectable elements around a
 * selection, finds their open connectors and hands both to the traversal library.
 * BIMProElementFilter applies the same gate during interactive picking.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using static BradeLia.Revit.Traversal.Selections;
using BradeLia.Revit.Utilities;
using BradeLia.Traversal;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObroLix.HELPERS
{
    public static class Selections
    {
        #region Traversable & BIMPro Elements


        /// <summary>
        /// Returns non-type, view-independent elements whose bounding boxes intersect bounds, that
        /// have a connector manager and whose category is in MEPTraversableCategories. With a null
        /// view the whole document is searched; otherwise only elements collected for that view are
        /// searched.
        /// </summary>
        internal static List<Element> GetAllTraversableElements(Document doc, View view, BoundingBoxXYZ bounds)
        {
            List<Element> elements = null;
            var outline = new Outline(bounds.Min, bounds.Max);
            // A degenerate or invalid outline gives no usable intersection filter, so an empty
            // list is returned without running a collector.
            if (outline.IsEmpty || !outline.IsValidObject) return [];
            BoundingBoxIntersectsFilter bboxFilter = new BoundingBoxIntersectsFilter(outline);
            if (view == null)
            {
                elements = new FilteredElementCollector(doc)
                    .WhereElementIsNotElementType()
                    .WhereElementIsViewIndependent()
                    .WherePasses(bboxFilter)
                    .ToElements().Where(p => p.GetConnectorManager() != null && p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer()))
                    .ToList();
            }
            else
            {
                elements = new FilteredElementCollector(doc, view.Id)
                    .WhereElementIsNotElementType()
                    .WhereElementIsViewIndependent()
                    .WherePasses(bboxFilter)
                    .ToElements().Where(p => p.GetConnectorManager() != null && p.Category != null && CategoryHelpers.MEPTraversableCategories.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer()))
                    .ToList();
            }
            return elements;
        }
        /// <summary>
        /// Returns null when the element's category fails the gate or when Create yields nothing. A
        /// non-null result means the element can be wrapped, which BIMProElementFilter relies on.
        /// </summary>
        internal static BIMProElement_Revit GetBIMProElement(BIMProElementPool elementPool, Element element, bool setGeometry)
        {
            bool cancondition1 = element.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer()) && !CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)element.Category.Id.GetValue_Integer());

            BIMProElement_Revit b_p_element = null;

            if (cancondition1)
            {
                b_p_element = BIMProElement_Revit.Create(element, elementPool);
                if (b_p_element == null) return null;
            }
            return b_p_element;
        }

        internal static List<BIMProElement_Revit> GetBIMProElements(BIMProElementPool elementPool, UIDocument uiDoc, bool setGeometry)
        {
            return GetBIMProElements(elementPool, GetElementsByUserSelection(uiDoc), setGeometry);
        }

        internal static List<BIMProElement_Revit> GetBIMProElements(BIMProElementPool elementPool, Document doc, IEnumerable<ElementId> elementIds, bool setGeometry)
        {
            return GetBIMProElements(elementPool, GetElements(doc, elementIds), setGeometry);
        }

        /// <summary>
        /// Elements that fail the category gate are dropped before Create is called. Wrapped
        /// elements whose FormType is Ignore or Point are left out of the result.
        /// </summary>
        internal static List<BIMProElement_Revit> GetBIMProElements(BIMProElementPool elementPool, IEnumerable<Element> elements, bool setGeometry)
        {
            List<BIMProElement_Revit> bimProElements = [];

            // The filter is materialized with ToList before the loop, so the predicate runs once
            // per element.
            foreach (Element element in elements.Where(p => p.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer()) && !CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)p.Category.Id.GetValue_Integer())).ToList())
            {
                try
                {
                    BIMProElement_Revit b_p_element = BIMProElement_Revit.Create(element, elementPool);
                    if (b_p_element == null) continue;
                    if (b_p_element.FormType == FormType.Ignore || b_p_element.FormType == FormType.Point) continue;
                    bimProElements.Add(b_p_element);
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e);
                }
            }

            // Distinct uses BIMProElement_Revit's equality to drop repeated entries before
            // returning.
            return bimProElements.Distinct().ToList();
        }

        /// <summary>
        /// With exactly one selected element, only that element's traversable is returned, if the
        /// spool check allows it. Otherwise the method searches a region around the selection for
        /// traversables in the active view and adds the traversal result to the selected items.
        /// </summary>
        internal static List<ITraversable_Revit> GetActiveViewElementsByShortestPathTraversal(global::Creation.ObjectPool<ITraversable> elementPool, Document doc, List<Element> selectedElements, ElementId selectedSpoolId, bool includeTapsAndOlets = false)
        {
            List<ITraversable_Revit> traversables = [];

            if (selectedElements.Count == 1)
            {
                if (elementPool[selectedElements.FirstOrDefault()] is ITraversable_Revit traversable)
                {
                    // A null spool id means no spool restriction. With a spool id, the element
                    // qualifies if it is in that assembly or in no assembly at all. For example,
                    // an element in a different assembly is rejected.
                    if (selectedSpoolId == null)
                    {
                        traversables.Add(traversable);
                    }
                    else if ((selectedSpoolId != ElementId.InvalidElementId && traversable.Element.AssemblyInstanceId == selectedSpoolId) ||
                        traversable.Element.AssemblyInstanceId == ElementId.InvalidElementId)
                    {
                        traversables.Add(traversable);
                    }
                }
                return traversables;
            }

            // The search region is the combined bounding box of the selection, grown by 10 through
            // GetEnlargedBBox, so that nearby connecting elements are included.
            BoundingBoxXYZ boudningBox = GeometryUtils_4_4_2_2.GetElementsBBox(selectedElements).GetEnlargedBBox(10);
            var allBoxElements = GetAllTraversableElements(doc, doc.ActiveView, boudningBox);

            var _viewTraversables = allBoxElements.Select(p => elementPool[p]).OfType<ITraversable_Revit>().ToList();
            var _tryElements = _viewTraversables.Select(p => p.Element);

            // Each unconnected connector is paired with the view traversable whose Id string
            // matches its owner's id, and pairs that Create rejects are dropped. The query is
            // deferred, so each enumeration rebuilds the connector data.
            var _unConnectedConnectors = ElementUtils.GetUnconnectedConnectors(_tryElements.ToList()).Select(p => ConnectorData_Revit.Create(elementPool, _viewTraversables.FirstOrDefault(q => q.Id == p.Owner.Id.ToString()), p)).Where(p=>p!=null);
            _unConnectedConnectors.Where(p => p.ConnectedConnector != null && p.ConnectedConnector.Owner == null && p.ConnectedConnector is ConnectorData_Revit && ((ConnectorData_Revit)p.ConnectedConnector).Connector != null).Select(p => p.ConnectedConnector).OfType<ConnectorData_Revit>().ToList();

            // Selected elements that the pool does not map to an ITraversable_Revit are dropped.
            // The remaining ones are added first, so they lead the result.
            var _connTraversables = selectedElements.Select(p => elementPool[p]).OfType<ITraversable_Revit>().ToList();
            traversables.AddRange(_connTraversables);

            // The spool id is passed as a string, or as null when no spool is selected.
            foreach (var connTraversable in BradeLia.Traversal.Traversal.GetActiveViewElementsByShortestPathTraversal(elementPool, _connTraversables.OfType<ITraversable>().ToList(), _viewTraversables.OfType<ITraversable>().ToList(), _unConnectedConnectors.OfType<ConnectorData>().ToList(), selectedSpoolId != null ? selectedSpoolId.ToString() : null, includeTapsAndOlets).OfType<ITraversable_Revit>().ToList())
            {
                traversables.Add(connTraversable);
            }
            // Distinct removes items that appear both among the selected traversables and in the
            // traversal output.
            return traversables.Distinct().ToList();
        }


        /// <summary>
        /// Among olets and taps, reports an element when none of its connectors is connected, or
        /// when a connected connector references no Curve-type connector. For example, a tap whose
        /// only link is to a fitting's End connector is reported.
        /// </summary>
        internal static List<BIMProElement_Revit> GetDisconnectedOLetOrTaps(IEnumerable<BIMProElement_Revit> bimproElements)
        {
            List<BIMProElement_Revit> disConnectedBimProElements = [];

            foreach (BIMProElement_Revit elementData in bimproElements.Where(p => p.IsOLetOrTap))
            {
                var elemCon = elementData.ConnectorDatas.OfType<ConnectorData_Revit>();
                if (elemCon.All(p => !p.Connector.IsConnected))
                {
                    disConnectedBimProElements.Add(elementData);
                    continue;
                }
                foreach (Connector connector in elemCon.Select(p => p.Connector))
                {
                    if (connector.IsConnected)
                    {
                        // AllRefs holds the connectors this one is joined to. If none of them is
                        // of type Curve, the tap is not attached along a curve connector.
                        if (connector.AllRefs.Cast<Connector>().All(p => (p).ConnectorType != Autodesk.Revit.DB.ConnectorType.Curve))
                        {
                            disConnectedBimProElements.Add(elementData);
                            // Breaking after the first match keeps the element from being added
                            // once per qualifying connector.
                            break;
                        }
                    }
                }
            }
            return disConnectedBimProElements;
        }

        #endregion

        #region Element Picking Sub Methods
        /// <summary>
        /// The methods in this region forward to ElementSelections, apart from the selection
        /// helpers that can filter out invalid elements.
        /// </summary>
        internal static List<Element> GetElementsByUserSelection(UIDocument uiDoc)
        {
            return ElementSelections.GetElementsByUserSelection(uiDoc);
        }

        internal static List<Element> GetElements(Document doc, IEnumerable<ElementId> elementIds, bool addMembersOfSelectedAssemblies = false)
        {
            return ElementSelections.GetElements(doc, elementIds, addMembersOfSelectedAssemblies);
        }

        internal static List<Element> GetElements(Document doc, IEnumerable<ElementId> elementIds, BuiltInCategory category, bool addMembersOfSelectedAssemblies = false)
        {
            return ElementSelections.GetElements(doc, elementIds, category, addMembersOfSelectedAssemblies);
        }

        internal static List<Element> GetActiveViewElements(Document doc)
        {
            return ElementSelections.GetActiveViewElements(doc);
        }

        internal static List<Element> GetActiveViewElements(Document doc, BuiltInCategory category)
        {
            return ElementSelections.GetActiveViewElements(doc, category);
        }

        internal static List<Element> GetElements(Document doc, Type type)
        {
            return ElementSelections.GetElements(doc, type);
        }

        internal static List<Element> GetElements(Document doc, BuiltInCategory category)
        {
            return ElementSelections.GetElements(doc, category);
        }

        /// <summary>
        /// A List&lt;ElementId&gt; argument binds to this overload rather than the IEnumerable one,
        /// and both reach the same ElementSelections call.
        /// </summary>
        internal static List<Element> GetElements(Document doc, List<ElementId> elementIds, bool addMembersOfSelectedAssemblies = false)
        {
            return ElementSelections.GetElements(doc, elementIds, addMembersOfSelectedAssemblies);
        }
        internal static List<Element> GetModelElements(Document doc)
        {
            return ElementSelections.GetModelElements(doc);
        }

        public static List<Element> GetSelectedElements(UIDocument uiDoc, BuiltInCategory category, bool addMembersOfSelectedAssemblies = false)
        {
            return ElementSelections.GetSelectedElements(uiDoc, category, addMembersOfSelectedAssemblies);
        }

        /// <summary>
        /// An empty selection gives an empty list without querying the document. The
        /// invalid-element filter runs only when excludeInvalidElements is set.
        /// </summary>
        public static List<Element> GetSelectedElements(UIDocument uiDoc, bool addMembersOfSelectedAssemblies = false, bool excludeInvalidElements = false)
        {
            ICollection<ElementId> selection = uiDoc.Selection.GetElementIds();
            List<Element> elements = selection.Any() ? GetElements(uiDoc.Document, selection, addMembersOfSelectedAssemblies) : [];

            if (!excludeInvalidElements)
                return elements;

            return filterOutInvalidElements(elements);
        }

        /// <summary>
        /// An extension on UIDocument. When nothing is selected, it falls back to every element
        /// that GetActiveViewElements returns for the document.
        /// </summary>
        public static List<Element> GetSelectedOrActiveViewElements(this UIDocument uiDoc, bool addMembersOfSelectedAssemblies = false, bool excludeInvalidElements = false)
        {
            ICollection<ElementId> selection = uiDoc.Selection.GetElementIds();
            List<Element> elements = selection.Any() ? GetElements(uiDoc.Document, selection, addMembersOfSelectedAssemblies) : GetActiveViewElements(uiDoc.Document);

            if (!excludeInvalidElements)
                return elements;

            return filterOutInvalidElements(elements);
        }

        /// <summary>
        /// Keeps elements that pass IsValidForCalcs and are not inserted BIMPro families.
        /// </summary>
        private static List<Element> filterOutInvalidElements(List<Element> elements)
        {
            return elements.Where(x => x.IsValidForCalcs() && !x.IsInsertedBIMProFamily()).ToList();
        }

        public static List<Element> GetSelectedOrActiveViewElements(UIDocument uiDoc, ElementFilter filter)
        {
            return ElementSelections.GetSelectedOrActiveViewElements(uiDoc, filter);
        }
        #endregion

        /// <summary>
        /// Selection filter for interactive picking. An element is pickable only when
        /// GetBIMProElement wraps it successfully and the optional extra rule, if given, also
        /// accepts it. Wrapping happens on each AllowElement call.
        /// </summary>
        internal class BIMProElementFilter(BIMProElementPool elementPool, Func<Element, bool> extraSelectionRule = null) : ISelectionFilter
        {
            private readonly BIMProElementPool _elementPool = elementPool;
            private readonly Func<Element, bool> _extraSelectionRule = extraSelectionRule;

            public bool AllowElement(Element element)
            {
                if (GetBIMProElement(_elementPool, element, false) == null)
                    return false;

                return _extraSelectionRule == null || _extraSelectionRule(element);
            }

            public bool AllowReference(Reference reference, XYZ position)
            {
                // References are not restricted, so any reference on an allowed element can be
                // picked.
                return true;
            }
        }
    }
}
