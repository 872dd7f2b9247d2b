/*
 * Indexes a set of Revit elements once, at construction, so searches can look up which of them
 * share a category, level, scope box, trade, ITM dimension or property. The constructor resolves
 * the ids to live elements, builds an ElementDataPool over them, then fills each map in turn. The
 * scope box step reuses GetElements against the resolved list, so Elements must be set before it
 * runs. Maps keyed by name also keep the integer id of the named model object. GetElements and
 * GetElementsAbove also search the whole model or the active view.
 */
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Updaters;
using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// What the searched elements hold, read once: their categories, levels, scope boxes,
    /// trades and ITM dimensions by name, and their properties by kind. Each name maps to the
    /// elements that have it and, where the model has one, the id of the model object.
    /// </summary>
    internal class ModelSearchData
    {
        #region Properties

        internal Document Document { get; }

        /// <summary>
        /// The valid elements searched, in the order given.
        /// </summary>
        internal List<Element> Elements { get; }

        internal ElementDataPool ElementPool { get; }

        /// <summary>
        /// Category name to the elements in that category and the category's integer id; the id
        /// kept is the one from the first element seen under that name.
        /// </summary>
        internal Dictionary<string, (HashSet<ElementId> ElementIds, int Id)> CategoryNameIds { get; } = new Dictionary<string, (HashSet<ElementId>, int)>();
        internal Dictionary<string, (HashSet<ElementId> ElementIds, int Id)> LevelMappings { get; } = new Dictionary<string, (HashSet<ElementId>, int)>();
        internal Dictionary<string, (HashSet<ElementId> ElementIds, int Id)> ScopeBoxMappings { get; } = new Dictionary<string, (HashSet<ElementId>, int)>();
        /// <summary>
        /// An element appears under every trade that its built-in category maps to.
        /// </summary>
        internal Dictionary<Trade, HashSet<ElementId>> TradeCategoryMappings { get; } = new Dictionary<Trade, HashSet<ElementId>>();
        internal Dictionary<string, HashSet<ElementId>> ITMDimensionMappings { get; } = new Dictionary<string, HashSet<ElementId>>();
        internal IEnumerable<string> ITMDimensionsNameIds => ITMDimensionMappings.Keys;

        /// <summary>
        /// Each property kind has its own map from property settings to the elements that carry
        /// that property.
        /// </summary>
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> ParamItemPropertyToElementIdsMappings { get; } = new Dictionary<ItemProperty_Settings, HashSet<ElementId>>();
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> CustomDataMappings { get; } = new Dictionary<ItemProperty_Settings, HashSet<ElementId>>();
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> FabPartPropertyMappings { get; } = new Dictionary<ItemProperty_Settings, HashSet<ElementId>>();
        internal Dictionary<ItemProperty_Settings, HashSet<ElementId>> HangerDataMappings { get; } = new Dictionary<ItemProperty_Settings, HashSet<ElementId>>();

        #endregion

        #region Constructors

        internal ModelSearchData(Document document, IEnumerable<ElementId> elementIds)
        {
            Document = document;
            // A null id list is treated as empty; duplicate ids and ids that resolve to no valid
            // element are dropped, so Elements holds each valid element once.
            Elements = (elementIds ?? Enumerable.Empty<ElementId>())
                .Distinct()
                .Select(id => document.GetElement(id))
                .Where(e => e != null && e.IsValidObject)
                .ToList();

            // The pool must exist before readProperties runs, since that step reads each element's
            // data set from it.
            ElementPool = new ElementDataPool(document, ElementDataPool.Include.All, Elements);

            readCategories();
            readLevels();
            readScopeBoxes();
            readTrades();
            readITMDimensions();
            readProperties();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The elements of the scope whose bounding box lies at or above the level's elevation;
        /// none for a missing level.
        /// </summary>
        internal List<Element> GetElementsAbove(Level level, SelectionType selectionType)
        {
            if (level == null)
                return new List<Element>();

            // Elements with no bounding box are left out. The test uses the box's bottom, so an
            // element whose box starts at 3.0 counts as above a level at 3.0 but not one at 3.5.
            return getScope(selectionType)
                .Where(e => e.get_BoundingBox(null) is BoundingBoxXYZ box && box.Min.Z >= level.Elevation)
                .ToList();
        }

        /// <summary>
        /// The elements of the scope whose bounding box center lies inside the box; none for a
        /// missing box.
        /// </summary>
        internal List<Element> GetElements(BoundingBoxXYZ boundingBox, SelectionType selectionType)
        {
            if (boundingBox == null)
                return new List<Element>();

            return getScope(selectionType)
                .Where(e => e.get_BoundingBox(null) is BoundingBoxXYZ box && isInside((box.Min + box.Max) / 2.0, boundingBox))
                .ToList();
        }

        private IEnumerable<Element> getScope(SelectionType selectionType)
        {
            switch (selectionType)
            {
                case SelectionType.Model:
                    // Every non-type element in the document, not just the searched ones.
                    return new FilteredElementCollector(Document).WhereElementIsNotElementType().ToElements();
                case SelectionType.View:
                    return new FilteredElementCollector(Document, Document.ActiveView.Id).WhereElementIsNotElementType().ToElements();
                default:
                    // SpecificElements, and any other value, searches only the elements given at
                    // construction.
                    return Elements;
            }
        }

        private static bool isInside(XYZ point, BoundingBoxXYZ box)
        {
            return point.X >= box.Min.X && point.X <= box.Max.X
                && point.Y >= box.Min.Y && point.Y <= box.Max.Y
                && point.Z >= box.Min.Z && point.Z <= box.Max.Z;
        }

        private static void add<TKey>(Dictionary<TKey, HashSet<ElementId>> map, TKey key, ElementId elementId)
        {
            // Creates the id set the first time a key is used; duplicate element ids collapse in
            // the set.
            if (!map.TryGetValue(key, out var ids))
            {
                ids = new HashSet<ElementId>();
                map[key] = ids;
            }
            ids.Add(elementId);
        }

        private static void add(Dictionary<string, (HashSet<ElementId> ElementIds, int Id)> map, string name, int id, ElementId elementId)
        {
            // Entries with no name are skipped. For a name seen before, only the element id is
            // added and the stored id stays the first one given.
            if (string.IsNullOrEmpty(name))
                return;

            if (!map.TryGetValue(name, out var entry))
            {
                entry = (new HashSet<ElementId>(), id);
                map[name] = entry;
            }
            // The tuple is a copy, but its set is the same object as the one in the map, so adding
            // here updates the stored entry.
            entry.ElementIds.Add(elementId);
        }

        private void readCategories()
        {
            foreach (var element in Elements)
            {
                if (element.Category != null)
                    add(CategoryNameIds, element.Category.Name, element.Category.Id.GetValue_Integer(), element.Id);
            }
        }

        /// <summary>
        /// An element belongs to its own level, or, without one, to the highest level at or below
        /// the bottom of its bounding box.
        /// </summary>
        private void readLevels()
        {
            // Sorted by ascending elevation so that LastOrDefault below picks the highest
            // qualifying level.
            var levels = new FilteredElementCollector(Document).OfClass(typeof(Level)).Cast<Level>().OrderBy(l => l.Elevation).ToList();
            if (levels.Count == 0)
                return;

            foreach (var element in Elements)
            {
                var level = element.LevelId != null && element.LevelId != ElementId.InvalidElementId
                    ? Document.GetElement(element.LevelId) as Level
                    : null;

                // With levels at 0, 10 and 20 and a box bottom at 12, the level at 10 is chosen. A
                // box below every level, or no box at all, leaves the element without a level.
                if (level == null && element.get_BoundingBox(null) is BoundingBoxXYZ box)
                    level = levels.LastOrDefault(l => l.Elevation <= box.Min.Z);

                if (level != null)
                    add(LevelMappings, level.Name, level.Id.GetValue_Integer(), element.Id);
            }
        }

        private void readScopeBoxes()
        {
            // Reads the scope boxes of the whole document, not only those near the searched
            // elements.
            var scopeBoxes = new FilteredElementCollector(Document).OfCategory(BuiltInCategory.OST_VolumeOfInterest).WhereElementIsNotElementType().ToElements();
            foreach (var scopeBox in scopeBoxes)
            {
                var box = scopeBox.get_BoundingBox(null);
                if (box == null)
                    continue;

                // An element belongs to every scope box that holds its bounding box center, so it
                // can appear under several.
                foreach (var element in GetElements(box, SelectionType.SpecificElements))
                    add(ScopeBoxMappings, scopeBox.Name, scopeBox.Id.GetValue_Integer(), element.Id);
            }
        }

        private void readTrades()
        {
            var categoryTrades = CategoryHelpers.GetCategoryTradeMappings();
            foreach (var element in Elements)
            {
                // Skips elements with no category, or whose category has no trades.
                if (element.Category == null || !categoryTrades.TryGetValue(element.Category.BuiltInCategory, out var trades))
                    continue;

                foreach (var trade in trades)
                    add(TradeCategoryMappings, trade, element.Id);
            }
        }

        private void readITMDimensions()
        {
            foreach (var fabricationPart in Elements.OfType<FabricationPart>())
            {
                // Only fabrication parts are read here; every dimension name returned for a part
                // lists that part.
                foreach (var dimensionName in ITMUpdater.GetValues(Document, fabricationPart).Keys)
                    add(ITMDimensionMappings, dimensionName, fabricationPart.Id);
            }
        }

        /// <summary>
        /// Parameters, fabrication custom data and hanger properties go to their own maps; class
        /// and calculated properties count as fabrication properties on fabrication parts only.
        /// </summary>
        private void readProperties()
        {
            foreach (var element in Elements)
            {
                var dataSet = ElementPool.GetElementDataSet(element);
                // An element the pool has no data set for adds no properties.
                if (dataSet == null)
                    continue;

                foreach (var property in dataSet.ItemProperties)
                {
                    Dictionary<ItemProperty_Settings, HashSet<ElementId>> map;
                    if (property is ItemProperty_Parameter)
                        map = ParamItemPropertyToElementIdsMappings;
                    else if (property is ItemProperty_FabCustomData)
                        map = CustomDataMappings;
                    else if (property is ItemProperty_HangerProperty)
                        map = HangerDataMappings;
                    else if (element is FabricationPart && (property is ItemProperty_Class || property is ItemProperty_CalculatedValue))
                        map = FabPartPropertyMappings;
                    else
                        continue;

                    add(map, new ItemProperty_Settings(property), element.Id);
                }
            }
        }

        #endregion
    }
}
