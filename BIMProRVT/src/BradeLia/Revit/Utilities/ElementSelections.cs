/*
 * Gathers Revit elements from the user's selection, interactive picks, the active view, a bounding
 * box, a class or a category, and returns them as lists, several of them sorted by Name. The
 * id-list overloads all lead into the category-filtering GetElements, which drops invalid or
 * unresolved ids and, when asked, expands assembly instances into their members through
 * GetMembers. The selection-based methods read the UIDocument's selected ids, and some fall back
 * to the active view when nothing is selected. The _Safe pick wrappers turn any exception from a
 * pick into null or an empty list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Revit.Utilities
{
    internal static class ElementSelections
    {
        /// <summary>
        /// Lets the user pick any number of elements and resolves each reference in the document; a
        /// cancelled or failed pick yields an empty list because PickObjects_Safe catches the
        /// exception.
        /// </summary>
        internal static List<Element> GetElementsByUserSelection(this UIDocument uiDoc)
        {
            return uiDoc.Selection.PickObjects_Safe(ObjectType.Element).Select(x => uiDoc.Document.GetElement(x)).ToList();
        }
        /// <summary>
        /// Passes INVALID as the category, which the main overload reads as no category restriction
        /// apart from dropping cameras.
        /// </summary>
        internal static List<Element> GetElements(this Document doc, IEnumerable<ElementId> elementIds, bool addMembersOfSelectedAssemblies = false)
        {
            return GetElements(doc, elementIds, BuiltInCategory.INVALID, addMembersOfSelectedAssemblies);
        }

        internal static List<Element> GetElements(this Document doc, IEnumerable<ElementId> elementIds, BuiltInCategory category, bool addMembersOfSelectedAssemblies = false)
        {
            // && binds before ||, so with category INVALID every non-camera element passes, and
            // with a real category an element passes only if its category matches; assembly
            // members are tested with the same rule.
            bool Predicate(Element x) => category == BuiltInCategory.INVALID && !ElementIdentification.CategoryEquals(x, BuiltInCategory.OST_Cameras) || ElementIdentification.CategoryEquals(x, category);
            // Invalid ids are dropped before lookup, and ids that no longer resolve come back null
            // and are filtered out, so a stale selection puts no nulls in the result.
            List<Element> selectedElements = elementIds
                .Where(x => ElementIdentification.IsValid(x))
                .Select(x => doc.GetElement(x))
                .Where(x => x != null)
                .Where(Predicate)
                .ToList();

            // Deferred query: members are collected only when the Union below enumerates it, so
            // nothing is gathered when addMembersOfSelectedAssemblies is false.
            IEnumerable<Element> uniqueAssemblyMembers = selectedElements
                .OfType<AssemblyInstance>()
                .SelectMany(x => GetMembers(x, x.Document))
                .Where(Predicate);

            // Without expansion an assembly instance stays in the list as a single element and its
            // members are not added.
            if (!addMembersOfSelectedAssemblies)
            {
                return selectedElements.OrderBy(x => x.Name).ToList();
            }

            // Union compares by element id, so a member that was also selected directly appears
            // once. For example, selecting assembly A with members P1 and P2, plus P1 itself,
            // gives A, P1 and P2, then sorted by Name.
            return uniqueAssemblyMembers.Union(selectedElements, ElementIdComparer.Instance).OrderBy(x => x.Name).ToList();
        }

        /// <summary>
        /// Returns non-type, view-independent elements whose bounding boxes intersect bounds,
        /// searching only ids when that list has entries and the whole document when it is null or
        /// empty; the result is not sorted.
        /// </summary>
        internal static List<Element> GetElements(this Document doc, BoundingBoxXYZ bounds, List<ElementId> ids = null)
        {
            // A null box or an empty outline returns an empty list without running the filter.
            if (bounds == null) return new List<Element>();

            Outline outline = new Outline(bounds.Min, bounds.Max);
            if (outline.IsEmpty) return new List<Element>();

            BoundingBoxIntersectsFilter filter = new BoundingBoxIntersectsFilter(outline);

            return (ids != null && ids.Count > 0
                ? new FilteredElementCollector(doc, ids)
                : new FilteredElementCollector(doc))
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .WherePasses(filter)
                .ToList();
        }

        internal static List<Element> GetActiveViewElements(this Document doc)
        {
            return GetActiveViewElements(doc, BuiltInCategory.INVALID);
        }

        /// <summary>
        /// Sorts the active view's elements by Name, then drops cameras; an element with no
        /// category yields a null id value, which never equals the camera code, so it is kept.
        /// </summary>
        internal static List<Element> GetActiveViewElements(this Document doc, BuiltInCategory category)
        {
            return (category == BuiltInCategory.INVALID
                ? new FilteredElementCollector(doc, doc.ActiveView.Id).OrderBy(p => p.Name)
                : new FilteredElementCollector(doc, doc.ActiveView.Id).OfCategory(category).OrderBy(p => p.Name))
                    .Where(x => x?.Category?.Id?.GetValue_Integer() != (int)BuiltInCategory.OST_Cameras).ToList();
        }

        /// <summary>
        /// A null type collects everything: the OR of the type and non-type filters matches every
        /// element, so the collector runs with a filter that removes nothing.
        /// </summary>
        internal static List<Element> GetElements(this Document doc, System.Type type)
        {
            List<Element> result = null;

            if (type == null)
            {
                result = new FilteredElementCollector(doc)
                    .WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)))
                    .OrderBy(p => p.Name)
                    .ToList();
            }
            else
            {
                result = new FilteredElementCollector(doc)
                    .OfClass(type)
                    .OrderBy(p => p.Name)
                    .ToList();
            }
            return result;
        }

        /// <summary>
        /// INVALID plays the same role as a null type above and returns every element and element
        /// type, sorted by Name.
        /// </summary>
        internal static List<Element> GetElements(this Document doc, BuiltInCategory category)
        {
            List<Element> result = null;

            if (category == BuiltInCategory.INVALID)
            {
                result = new FilteredElementCollector(doc)
                    .WherePasses(new LogicalOrFilter(new ElementIsElementTypeFilter(false), new ElementIsElementTypeFilter(true)))
                    .OrderBy(p => p.Name)
                    .ToList<Element>();
            }
            else
            {
                result = new FilteredElementCollector(doc)
                    .OfCategory(category)
                    .OrderBy(p => p.Name)
                    .ToList();
            }
            return result;
        }

        /// <summary>
        /// The cast sends the List into the IEnumerable overload with an explicit INVALID category,
        /// so both id-list overloads share one path.
        /// </summary>
        internal static List<Element> GetElements(this Document doc, List<ElementId> elementIds, bool addMembersOfSelectedAssemblies = false)
        {
            return GetElements(doc, (IEnumerable<ElementId>)elementIds, BuiltInCategory.INVALID, addMembersOfSelectedAssemblies);
        }

        /// <summary>
        /// Element types and view-specific elements are excluded, leaving instances that exist
        /// independently of any single view.
        /// </summary>
        internal static List<Element> GetModelElements(this Document doc)
        {
            return new FilteredElementCollector(doc)
                .WhereElementIsNotElementType()
                .WhereElementIsViewIndependent()
                .OrderBy(p => p.Name)
                .ToList();
        }

        /// <summary>
        /// An empty selection gives an empty list; ids go through the main id overload, so cameras
        /// are dropped and assemblies expand only when asked.
        /// </summary>
        public static List<Element> GetSelectedElements(this UIDocument uiDoc, bool addMembersOfSelectedAssemblies = false)
        {
            List<ElementId> elementIds = uiDoc.Selection.GetElementIds().ToList();
            return GetElements(uiDoc.Document, elementIds, addMembersOfSelectedAssemblies);
        }

        public static List<Element> GetSelectedElements(this UIDocument uiDoc, BuiltInCategory category, bool addMembersOfSelectedAssemblies = false)
        {
            List<ElementId> elementIds = uiDoc.Selection.GetElementIds().ToList();
            return GetElements(uiDoc.Document, elementIds, category, addMembersOfSelectedAssemblies);
        }
        /// <summary>
        /// When nothing is selected the whole active view is returned instead, and
        /// addMembersOfSelectedAssemblies has no effect on that branch.
        /// </summary>
        public static List<Element> GetSelectedOrActiveViewElements(this UIDocument uiDoc, bool addMembersOfSelectedAssemblies = false)
        {
            ICollection<ElementId> elementIds = uiDoc.Selection.GetElementIds();

            return elementIds.Any() ?
                GetElements(uiDoc.Document, elementIds, addMembersOfSelectedAssemblies)
                : GetActiveViewElements(uiDoc.Document);
        }

        /// <summary>
        /// Applies the caller's filter on both branches; the selection branch keeps collector order
        /// while the active-view branch sorts by Name, and neither removes cameras.
        /// </summary>
        public static List<Element> GetSelectedOrActiveViewElements(this UIDocument uiDoc, ElementFilter filter)
        {
            ICollection<ElementId> elementIds = uiDoc.Selection.GetElementIds();

            return elementIds.Any() ?
                GetElements(uiDoc.Document, elementIds.ToList(), filter)
                : GetActiveViewElements(uiDoc.Document, filter);
        }

        private static List<Element> GetElements(this Document doc, IEnumerable<ElementId> ids, ElementFilter filter)
        {
            return new FilteredElementCollector(doc, ids.ToList()).WherePasses(filter).ToList();
        }

        private static List<Element> GetActiveViewElements(this Document doc, ElementFilter filter)
        {
            return new FilteredElementCollector(doc, doc.ActiveView.Id).WherePasses(filter).OrderBy(p => p.Name).ToList();
        }

        /// <summary>
        /// Any exception from the pick, including the user pressing Escape, becomes null, so
        /// callers must check the returned reference.
        /// </summary>
        public static Reference PickObject_Safe(this Selection selection, ObjectType objectType)
        {
            try
            {
                return selection.PickObject(objectType);
            }
            catch
            {
                return null;
            }
        }

        public static Reference PickObject_Safe(this Selection selection, ObjectType objectType, string message)
        {
            try
            {
                return selection.PickObject(objectType, message);
            }
            catch
            {
                return null;
            }
        }

        public static Reference PickObject_Safe(this Selection selection, ObjectType objectType, ISelectionFilter selectionFilter)
        {
            try
            {
                return selection.PickObject(objectType, selectionFilter);
            }
            catch
            {
                return null;
            }
        }

        public static Reference PickObject_Safe(this Selection selection, ObjectType objectType, ISelectionFilter selectionFilter, string message)
        {
            try
            {
                return selection.PickObject(objectType, selectionFilter, message);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Any exception returns an empty list, so a cancelled pick cannot be told apart from a
        /// pick of nothing.
        /// </summary>
        public static List<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType)
        {
            try
            {
                return selection.PickObjects(objectType).ToList();
            }
            catch
            {
                return new List<Reference>();
            }
        }

        public static List<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType, string message)
        {
            try
            {
                return selection.PickObjects(objectType, message).ToList();
            }
            catch
            {
                return new List<Reference>();
            }
        }

        public static List<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType, ISelectionFilter filter, string message)
        {
            try
            {
                return selection.PickObjects(objectType, filter, message).ToList();
            }
            catch
            {
                return new List<Reference>();
            }
        }

        /// <summary>
        /// refs supplies references that start out already picked when the prompt opens.
        /// </summary>
        public static List<Reference> PickObjects_Safe(this Selection selection, ObjectType objectType, ISelectionFilter filter, string message, List<Reference> refs)
        {
            try
            {
                return selection.PickObjects(objectType, filter, message, refs).ToList();
            }
            catch
            {
                return new List<Reference>();
            }
        }

        /// <summary>
        /// Resolves each member id through _Doc, skipping ids that resolve to null or an invalid
        /// object, insulation elements and elements already collected; with includeAssemblyElement
        /// the assembly itself is appended after its members.
        /// </summary>
        public static List<Element> GetMembers(this AssemblyInstance _Spool, Document _Doc, bool includeAssemblyElement = false)
        {
            List<Element> members = new List<Element>();
            foreach (ElementId id in _Spool.GetMemberIds())
            {
                Element member = _Doc.GetElement(id);
                if (member != null && member.IsValidObject && !CategoryHelpers.IsInsulation(member.Category.BuiltInCategory)
                    && !members.Contains(member))
                {
                    members.Add(member);
                }
            }

            if (includeAssemblyElement) members.Add(_Spool);

            return members;
        }
    }
}
