/*
 * Keeps reference points on MEP elements up to date after edits. OnDocumentChanged narrows the
 * modified ids to ten pipe, duct, conduit and cable tray categories, resolves them to
 * BIMProElement_Revit wrappers, and stores them together with the pool it used. OnIdling then uses
 * that list and pool inside one transaction to refresh dimensionable references and add family
 * reference points, and afterwards empties the list. ReferencePointParentGroup ties an owner
 * element to a read-only list of its reference point instances, with duplicate ids removed.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI.Events;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ObroLix.Spools
{
    internal class ReferencePointEventHandler
    {
        private Document _doc;
        /// <summary>
        /// Built once from the static category set. Passing it to GetModifiedElementIds drops
        /// elements outside those categories before any lookup is done.
        /// </summary>
        private ElementFilter _validElementsFilter;
        /// <summary>
        /// Shared state between the two handlers: OnDocumentChanged fills it and OnIdling consumes
        /// and clears it, and OnIdling also needs the pool that produced these wrappers.
        /// </summary>
        private List<BIMProElement_Revit> _modifiedValteZoElements;
        private BIMProElementPool _elementPool;
        private static HashSet<BuiltInCategory> _supportedLayoutParentCategories = new HashSet<BuiltInCategory>()
        {
            BuiltInCategory.OST_PipeCurves,//Pipes
            BuiltInCategory.OST_PipeAccessory,//Pipefixtures: PipeAccessory:FlansboltSet
            BuiltInCategory.OST_PipeFitting,//Pipefittings

            BuiltInCategory.OST_DuctCurves,//Ducts
            BuiltInCategory.OST_DuctAccessory,//DuctAccessory
            BuiltInCategory.OST_DuctFitting,//DuctFittings

            BuiltInCategory.OST_Conduit,//Conduit
            BuiltInCategory.OST_ConduitFitting,//ConduitFittings 

            BuiltInCategory.OST_CableTray,//CableTrays
            BuiltInCategory.OST_CableTrayFitting//CableTrayFittings   
        };
        public ReferencePointEventHandler(Document doc)
        {
            _modifiedValteZoElements = new List<BIMProElement_Revit>();
            _doc = doc;
            _validElementsFilter = GetFilter();
        }
        /// <summary>
        /// Revit does not allow document changes from inside a DocumentChanged handler, so this
        /// method only records the work and the edit happens in OnIdling.
        /// </summary>
        public void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
        {
            List<ElementId> modifiedElementIds = e.GetModifiedElementIds(_validElementsFilter).ToList();
            if (modifiedElementIds.Count == 0)
            {
                return;
            }
            // A new pool and list are made for each event that has qualifying ids, so elements
            // still pending from an earlier event are replaced rather than merged.
            _elementPool = new BIMProElementPool(_doc);
            _modifiedValteZoElements = new List<BIMProElement_Revit>();
            ElementId eltId;
            for (int i1 =0; i1 < modifiedElementIds.Count; ++i1)
            {
                eltId = modifiedElementIds[i1];
                Element element = _doc.GetElement(eltId);
                if (element == null || !element.IsValidObject)
                {
                    continue;
                }
                BIMProElement_Revit foundValteZoElement = Selections.GetBIMProElement(_elementPool, element, false);
                // Several modified ids may resolve to the same wrapper; Contains keeps only one
                // entry for it.
                if (foundValteZoElement != null && !_modifiedValteZoElements.Contains(foundValteZoElement))
                {
                    _modifiedValteZoElements.Add(foundValteZoElement);
                }
            }
        }
        public void OnIdling(object sender, IdlingEventArgs e)
        {
            if (_doc == null || !_doc.IsValidObject)
            {
                return;
            }
            if (_modifiedValteZoElements.Count == 0)
            {
                return;
            }
            using (Transaction t = new Transaction(_doc, "Reference Point Updater"))
            {
                t.Start();
                try
                {
                    // Both calls run in one transaction, so an exception in either rolls them back
                    // together and is then logged.
                    ReferenceExtensions_4_4_2_2.SetDimensionableReferences(_modifiedValteZoElements, _elementPool, false, true);
                    DimensionableReference_4_4_2_2.AddFamilyReferencePoints(_doc, _modifiedValteZoElements);
                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }
            // The list is cleared whether or not the transaction committed, so elements that
            // failed are not retried on the next idle.
            _modifiedValteZoElements.Clear();
        }
        /// <summary>
        /// Combines one category filter per supported category with OR, so an element passes if it
        /// belongs to any of the ten.
        /// </summary>
        static public ElementFilter GetFilter()
        {
            List<ElementFilter> filters = new List<ElementFilter>();
            foreach (BuiltInCategory builtInCategory in _supportedLayoutParentCategories)
            {
                ElementFilter filter = new ElementCategoryFilter(builtInCategory);
                filters.Add(filter);
            }
            return new LogicalOrFilter(filters);
        }
    }
    internal class ReferencePointParentGroup : ElementGroup
    {
        internal Element Owner { get; private set; }
        internal ReadOnlyCollection<FamilyInstance> ReferencePoints { get; private set; }
        private ReferencePointParentGroup()
        {
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(new List<FamilyInstance>());
        }
        /// <summary>
        /// Keeps the first instance of each id in input order, tracked in the base's _componentIds:
        /// points with ids 5, 7, 5 give a list of 5 and 7.
        /// </summary>
        internal ReferencePointParentGroup(Element owner, List<FamilyInstance> referencePoints) : this()
        {
            Owner = owner;
            OwnerId = Owner.Id.GetValue_Integer();
            List<FamilyInstance> uniqueComponents = new List<FamilyInstance>();
            foreach (FamilyInstance component in referencePoints)
            {
                if (!_componentIds.Contains(component.Id.GetValue_Integer()))
                {
                    uniqueComponents.Add(component);
                    _componentIds.Add(component.Id.GetValue_Integer());
                }
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(uniqueComponents);
        }
        internal bool ContainsReferencePoint(FamilyInstance referencePoint)
        {
            if(referencePoint == null)
            {
                return false;
            }

            return _componentIds.Contains(referencePoint.Id.GetValue_Integer());
        }
        /// <summary>
        /// ReferencePoints is read-only, so adding copies it, appends the point if its id is new,
        /// and swaps in a new wrapper. Callers holding the old collection keep seeing the old
        /// contents.
        /// </summary>
        internal void AddReferencePoint(FamilyInstance referencePoint)
        {
            List<FamilyInstance> components = ReferencePoints.ToList();
            if (!ContainsReferencePoint(referencePoint))
            {
                components.Add(referencePoint);
                _componentIds.Add(referencePoint.Id.GetValue_Integer());
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(components);
        }
        /// <summary>
        /// Uses the same copy-and-replace as AddReferencePoint, with ids recorded as it goes, so
        /// duplicates within the argument itself are added only once.
        /// </summary>
        internal void AddReferencePoints(List<FamilyInstance> referencePoints)
        {
            List<FamilyInstance> components = ReferencePoints.ToList();
            foreach (FamilyInstance referencePoint in referencePoints)
            {
                if (!ContainsReferencePoint(referencePoint))
                {
                    components.Add(referencePoint);
                    _componentIds.Add(referencePoint.Id.GetValue_Integer());
                }
            }
            ReferencePoints = new ReadOnlyCollection<FamilyInstance>(components);
        }
    }
}
