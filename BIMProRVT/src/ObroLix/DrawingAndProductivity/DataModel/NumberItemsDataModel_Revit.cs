/*
 * Prepares the Revit data behind an item-numbering screen for two element sets: the user's
 * selection and the active view. For each set it builds a per-element storage of property fields
 * and tag family names, plus a category/service/key tree of element ids with check states. The
 * SelectionActiveViewFlag setter fills the base model's FilterFields, LocalStorage and
 * ItemsListStructure from these caches, building each one the first time it is needed and reusing
 * it after that. The constructor builds the selection storage at once and reuses active-view data
 * and earlier trees passed in. It then sets the flag to true and loads numbering settings, which
 * OnClose writes back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Creation;
using BradeLia;
using BradeLia.Data;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.XMLSettings;
using Document = Autodesk.Revit.DB.Document;
using Spud = BradeLia.Revit.PropertyData.PropDefs;
using System.Linq;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public class NumberItemsDataModel_Revit : NumberItemsDataModel
    {
        public Document _doc;
        /// <summary>
        /// Built by the constructor from the selected elements and paired with
        /// SelectionViewLocalStorage.
        /// </summary>
        private List<FilterFieldWithSource> SelectionViewFilterFields;
        /// <summary>
        /// Set only from constructor arguments that are non-null and non-empty; otherwise it stays
        /// null until the setter first runs with false.
        /// </summary>
        public List<FilterFieldWithSource> ActiveViewFilterFields;
        private Dictionary<string, ItemTagPropInfo> SelectionViewLocalStorage { get; set; }
        /// <summary>
        /// Keyed by ItemDataSet key; null means the active-view storage has not been built or
        /// received yet.
        /// </summary>
        public Dictionary<string, ItemTagPropInfo> ActiveViewLocalStorage { get; set; }
        private List<Element> SelectionViewElements { get; set; }
        private List<Element> ActiveViewElements { get; set; }
        /// <summary>
        /// Either branch leaves FilterFields, LocalStorage and ItemsListStructure assigned,
        /// computing a missing cache with GenerateLocalStorage or GenerateStructure and storing it
        /// so later toggles reuse it.
        /// </summary>
        public override bool SelectionActiveViewFlag
        {
            get
            {
                return selectionActiveViewFlag;
            }
            set
            {
                if (value)
                {
                    #region Same For SelectionViewElements
                    if (ActiveViewLocalStorage == null)
                    {
                        if (SelectionViewFilterFields != null)
                        {
                            FilterFields = SelectionViewFilterFields;
                            LocalStorage = SelectionViewLocalStorage;
                        }
                        else
                        {
                            // GenerateLocalStorage returns the field list at index 0 and the
                            // storage dictionary at index 1; the as-casts depend on that order.
                            var list = GenerateLocalStorage(SelectionViewElements, _doc);
                            FilterFields = SelectionViewFilterFields = list[0] as List<FilterFieldWithSource>;
                            LocalStorage = SelectionViewLocalStorage = list[1] as Dictionary<string, ItemTagPropInfo>;
                        }
                    }
                    else
                    {
                        FilterFields = ActiveViewFilterFields;
                        LocalStorage = ActiveViewLocalStorage;
                    }
                    #endregion

                    // Reusing the cached tree keeps check states the user set before toggling, and
                    // any states restored in the constructor from an earlier tree.
                    if (SelectionViewStructure != null)
                    {
                        ItemsListStructure = SelectionViewStructure;
                    }
                    else
                    {
                        // With no earlier tree every node starts checked.
                        ItemsListStructure = SelectionViewStructure = GenerateStructure(SelectionViewElements, LocalStorage);
                    }
                }
                else if (!value)
                {
                    #region Same For ActiveViewElements
                    if (ActiveViewLocalStorage != null)
                    {
                        FilterFields = ActiveViewFilterFields;
                        LocalStorage = ActiveViewLocalStorage;
                    }
                    else
                    {
                        // Built from ActiveViewElements and _doc, so both must be set before the
                        // first toggle to false.
                        var list = GenerateLocalStorage(ActiveViewElements, _doc);
                        FilterFields = ActiveViewFilterFields = list[0] as List<FilterFieldWithSource>;
                        LocalStorage = ActiveViewLocalStorage = list[1] as Dictionary<string, ItemTagPropInfo>;
                    }
                    #endregion

                    if (ActiveViewStructure != null)
                    {
                        ItemsListStructure = ActiveViewStructure;
                    }
                    else
                    {
                        ItemsListStructure = ActiveViewStructure = GenerateStructure(ActiveViewElements, LocalStorage);
                    }
                }

                // The backing field changes only after the swaps, so the getter reports the
                // previous set while they run.
                selectionActiveViewFlag = value;
            }
        }

        #region Methods
        /// <summary>
        /// Walks every id in the current tree and looks each up in LocalStorage. It merges property
        /// fields and source names with Union, which drops duplicates by default equality. For
        /// fabrication parts it gathers distinct dimension names. It returns [sources, fields,
        /// joined names], where parts with "Diameter" and "Length" give "Diameter, Length", and no
        /// parts give "".
        /// </summary>
        public override ArrayList GetParamsObject()
        {
            var ids = GetIds(ItemsListStructure);
            var sourcesList = new List<string>();
            var filterFieldsList = new List<FilterFieldWithSource>();
            var diameterDimensions = new List<string>();
            foreach (string id in ids)
            {
                var metadata = LocalStorage[id];
                var filterFields = metadata.Props;
                filterFieldsList = filterFieldsList.Union(filterFields).ToList();
                sourcesList = sourcesList.Union(filterFields.Select(p => p.Source).ToList()).ToList();
                if (LocalStorage[id].Item is FabricationPart part)
                    foreach (var key in part.GetDimensions())
                        if (!diameterDimensions.Contains(key.Name))
                            diameterDimensions.Add(key.Name);
            }
            return new ArrayList { sourcesList, filterFieldsList, diameterDimensions.Count > 0 ? string.Join(", ", diameterDimensions) : "" };
        }

        /// <summary>
        /// Keeps, for the selected ids, only properties from the four instance sources whose first
        /// same-named parameter is a writable, visible, user-modifiable string. The first
        /// qualifying property with a given name wins, and later items with that name are skipped.
        /// Tag names from all items are merged with Union.
        /// </summary>
        protected override void GetParametersAndTagList(List<string> selectedIds, Dictionary<string, ItemTagPropInfo> localStorage)
        {
            var availableParameters = new List<string> { "BIMPro Parameter (Instance)", "Family Parameter (Instance)", "Built In Parameter (Instance)", "Shared Parameter (Instance)" };
            var itemsParametersList = new List<FilterFieldWithSource>();
            var fileTags = new List<string>();
            var parametersSources = new List<string>();
            var repeatingParameters = new List<string>();
            foreach (string selectedId in selectedIds)
            {
                var metadata = localStorage[selectedId];
                // A null entry means no data for that id, so it adds neither parameters nor tags.
                if (metadata == null) continue;
                foreach (var prop in metadata.Props)
                {
                    if (repeatingParameters.Contains(prop.Name) || !availableParameters.Contains(prop.Source)) continue; var item = metadata.Item as Element; var parameter = item.GetParameters(prop.Name);
                    // Only parameter[0] is tested, so with several same-named parameters the first
                    // decides whether the property is offered.
                    if (parameter.Count <= 0 || parameter[0].StorageType != StorageType.String || parameter[0].IsReadOnly || !(parameter[0].Definition as InternalDefinition).Visible || !parameter[0].UserModifiable) continue;
                    itemsParametersList.Add(prop);
                    repeatingParameters.Add(prop.Name);
                    if (!parametersSources.Contains(prop.Source)) parametersSources.Add(prop.Source);
                }
                fileTags = fileTags.Union(metadata.Tags).ToList();
            }
            ParametersSources = parametersSources;
            ItemsParametersList = itemsParametersList;
            AnnotateTags = fileTags;

            // A target chosen earlier is kept; only when none exists does it default to the
            // m_tag_number property, and only if that name passed the filters above.
            if (TargetParameter == null)
                if (itemsParametersList.Select(i => i.Name).Contains(Spud.BIMPro.m_tag_number.PropertyName))
                    TargetParameter = itemsParametersList.FirstOrDefault(i => i.Name == Spud.BIMPro.m_tag_number.PropertyName);
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Arguments for the active view and the old trees may be null or empty; they are then
        /// built lazily by the flag setter.
        /// </summary>
        public NumberItemsDataModel_Revit(Document doc, List<Element> selectedViewElements, List<Element> activeViewElements,
            Dictionary<string, ItemTagPropInfo> activeViewLocalStorage, List<FilterFieldWithSource> activeViewFilterFields,
            List<ItemStructure> oldSelectionViewStructure, List<ItemStructure> oldActiveViewStructure)
        {
            _doc = doc;
            DefaultTag = false;
            TargetAnnotationTagState = false;
            NumberOfSelectedItems_Number = 0;

            ActiveViewElements = activeViewElements;
            SelectionViewElements = selectedViewElements;
            // Active-view data is reused only when both the storage and the field list are present
            // and non-empty, so one without the other is ignored.
            if (activeViewLocalStorage != null && activeViewFilterFields != null && activeViewLocalStorage.Count != 0 && activeViewFilterFields.Count != 0)
            {
                ActiveViewFilterFields = activeViewFilterFields;
                ActiveViewLocalStorage = activeViewLocalStorage;
            }

            // Selection storage is always rebuilt here and never taken from arguments.
            var list = GenerateLocalStorage(selectedViewElements, doc);
            SelectionViewFilterFields = list[0] as List<FilterFieldWithSource>;
            SelectionViewLocalStorage = list[1] as Dictionary<string, ItemTagPropInfo>;

            // The old active-view tree is reused as it is. The old selection tree only supplies
            // check states to a freshly grouped tree, so nodes for elements no longer selected
            // disappear.
            if (oldActiveViewStructure != null && oldActiveViewStructure.Count != 0)
            {
                ActiveViewStructure = oldActiveViewStructure;
            }
            if (oldSelectionViewStructure != null && oldSelectionViewStructure.Count != 0)
            {
                SelectionViewStructure = GenerateStructure(selectedViewElements, SelectionViewLocalStorage, oldSelectionViewStructure);
            }

            // Runs the setter's true branch, which points the base properties at the selection
            // data before settings are loaded.
            SelectionActiveViewFlag = true;

            // A settings file tied to the document title takes priority over the shared one named
            // with an empty string.
            var activeDocNumberingPath = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ItemNumberingSettings, doc.Title);
            var documentPathName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.ItemNumberingSettings, string.Empty);
            if (File.Exists(activeDocNumberingPath))
            {
                Settings = ItemNumberingSettings.DeSerializeFromXml(activeDocNumberingPath);
            }
            else if (File.Exists(documentPathName))
            {
                Settings = ItemNumberingSettings.DeSerializeFromXml(documentPathName);
            }
            // Covers neither file existing, and a deserialize that yields null.
            if (Settings == null)
            {
                Settings = new ItemNumberingSettings();
            }
        }
        /// <summary>
        /// Leaves _doc, the element lists and the caches null, so the flag setter and helpers need
        /// them set first.
        /// </summary>
        public NumberItemsDataModel_Revit() { }
        #endregion

        #region Helpers
        /// <summary>
        /// Loads parameters, fabrication custom data and hanger properties for the elements into an
        /// ElementDataPool. For each item it records its property fields and element, keyed by the
        /// data set's Key. It then adds the tag family names that can tag the element's category.
        /// The result is [all fields, storage].
        /// </summary>
        private ArrayList GenerateLocalStorage(List<Element> elements, Document Doc)
        {
            var itemDataPool = new ElementDataPool(Doc, ElementDataPool.Include.FabCustomData | ElementDataPool.Include.HangerCalculatedProperties | ElementDataPool.Include.Parameters, elements);
            var filterFieldsList = new List<FilterFieldWithSource>();
            var valuePairs = new Dictionary<ItemDataSet, List<ItemProperty>>();
            var itemTagPropInfoStorages = new Dictionary<string, ItemTagPropInfo>();
            foreach (var item in itemDataPool.Objects)
            {
                // Dictionary.Add throws if the pool yields the same ItemDataSet twice.
                valuePairs.Add(item, item.ItemProperties);
            }

            foreach (var keyValuePair in valuePairs)
            {
                var mentionedProps = new List<string>();
                var filterFields = new List<FilterFieldWithSource>();

                foreach (var itemProperty in keyValuePair.Value)
                {
                    // A property name repeated within one item is kept once, with the source of
                    // its first occurrence.
                    if (mentionedProps.Contains(itemProperty.PropertyName)) continue;
                    mentionedProps.Add(itemProperty.PropertyName);
                    var fieldWithSource = new FilterFieldWithSource(itemProperty.PropertyName, false, itemProperty.Source);
                    filterFields.Add(fieldWithSource);
                    // Deduplication is per item only, so the returned field list holds one entry
                    // per item per property name.
                    filterFieldsList.Add(fieldWithSource);
                }

                var itemTagPropInfo = new ItemTagPropInfo();
                itemTagPropInfo.Props = filterFields;
                itemTagPropInfo.Item = keyValuePair.Key.Item;
                // Two data sets with the same Key would make Add throw.
                itemTagPropInfoStorages.Add(keyValuePair.Key.Key, itemTagPropInfo);
            }

            foreach (var storageItem in itemTagPropInfoStorages)
            {
                var allTagNamesForItem = new List<string>();
                // Non-element items and elements without a category keep INVALID and end with an
                // empty tag list.
                var catId = BuiltInCategory.INVALID;
                if (storageItem.Value.Item is Element &&
                    (storageItem.Value.Item as Element).Category != null)
                    catId = (BuiltInCategory)(storageItem.Value.Item as Element).Category.Id.GetValue_Integer();

                var matchingTagCategory = BuiltInCategory.INVALID;
                if (catId != BuiltInCategory.INVALID && TagUtils.ElementTagCategoryMappings.ContainsKey(catId))
                    matchingTagCategory = TagUtils.ElementTagCategoryMappings[catId];

                if (matchingTagCategory != BuiltInCategory.INVALID)
                {
                    // Lists the tag types of the mapped tag category plus multi-category tags,
                    // taking one family name per type, so a family with several types appears
                    // several times.
                    var tagFamilySymbols = new FilteredElementCollector(_doc).OfClass(typeof(FamilySymbol)).OfCategory(matchingTagCategory).Cast<FamilySymbol>().ToList();
                    var multiCategorySymbols = new FilteredElementCollector(_doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_MultiCategoryTags).Cast<FamilySymbol>().ToList();
                    tagFamilySymbols.AddRange(multiCategorySymbols);
                    var names = tagFamilySymbols.Select(t => t.FamilyName);
                    allTagNamesForItem.AddRange(names);
                }
                storageItem.Value.Tags = allTagNamesForItem;
            }
            return new ArrayList() { filterFieldsList, itemTagPropInfoStorages };
        }


        /// <summary>
        /// Keeps elements that have an ElementType and a category in AssemblyCategories but not in
        /// InvalidCatsForCalcs, then groups them by category, service and key. Node ids concatenate
        /// the path, so "Family", "Doors" and "D1" give the ids "Family", "FamilyDoors" and
        /// "FamilyDoorsD1". The ids are matched against oldStructure to restore check states.
        /// </summary>
        private List<ItemStructure> GenerateStructure(List<Element> elements, Dictionary<string, ItemTagPropInfo> storage, List<ItemStructure> oldStructure = null)
        {
            const bool defaultCheck = true;
            var structureViewable = elements.Where(e => (e.Document.GetElement(e.GetTypeId()) is ElementType) && e.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)e.Category.Id.GetValue_Integer()) && !CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)e.Category.Id.GetValue_Integer())).
                Select(item =>
                {
                    var id = item.Id.ToString();
                    string category, service, key;
                    if (item is FabricationPart part)
                    {
                        category = part.Category.Name;
                        // The service name is read by reflection from a property named ServiceName
                        // on the part.
                        service = (string)item.GetType().GetProperty("ServiceName").GetValue(item);
                        // Fabrication parts are keyed by form type plus ItemCustomId, so parts
                        // sharing both land in one leaf.
                        key = $"{part.GetFormType()}_{part.ItemCustomId}";
                    }
                    else
                    {
                        category = "Family";
                        // The Category property is read by reflection only for a valid object, and
                        // a missing value falls back to the "Other" service and key.
                        dynamic itemCategory = item.IsValidObject ? item?.GetType()?.GetProperty("Category")?.GetValue(item) : null;
                        if (itemCategory != null)
                        {
                            service = itemCategory.Name;
                            var familyInstance = item as FamilyInstance;
                            // Family instances are keyed by instance name plus form type; other
                            // elements use their category name as the key.
                            key = familyInstance == null ? itemCategory.Name : $"{familyInstance.Name}_{familyInstance.GetFormType()}";
                        }
                        else
                        {
                            service = "Other";
                            key = "Other";
                        }
                    }
                    return new { id, key, category, service };
                }
            );

            var rootLevel = new List<ItemStructure>();
            foreach (var categoryGroup in structureViewable.GroupBy(item => item.category))
            {
                // Old nodes are matched by id, level by level, so a category renamed or moved gets
                // the default check state.
                var any = oldStructure != null ? oldStructure.FirstOrDefault(n => n.Id == categoryGroup.Key) : null;
                var categoryStructure = new ItemStructure(categoryGroup.Key, categoryGroup.Key, categoryGroup.Count(), new List<ItemStructure>(), null, any != null ? any.Selection : defaultCheck);
                foreach (var serviceGroup in categoryGroup.GroupBy(item => item.service))
                {
                    var oldServiceStructure = any?.Children?.FirstOrDefault(n => n.Id == categoryStructure.Id + serviceGroup.Key);
                    var serviceStructure = new ItemStructure(categoryStructure.Id + serviceGroup.Key, serviceGroup.Key, serviceGroup.Count(), new List<ItemStructure>(), categoryStructure,
                        oldServiceStructure != null ? oldServiceStructure.Selection :
                        (any != null ? (any.Selection.HasValue ? any.Selection : false) : defaultCheck));
                    foreach (var keyGroup in serviceGroup.GroupBy(item => item.key))
                    {
                        var oldKeyStructure = oldServiceStructure?.Children?.FirstOrDefault(n => n.Id == serviceStructure.Id + keyGroup.Key);
                        // A null key becomes an empty display name, while the id still uses the
                        // key as it stands.
                        var keyStructure = new ItemStructure(serviceStructure.Id + keyGroup.Key, keyGroup.Key ?? "", keyGroup.Count(), null, serviceStructure,
                            oldKeyStructure != null ? oldKeyStructure.Selection :
                            (oldServiceStructure != null ? (oldServiceStructure.Selection.HasValue ? oldServiceStructure.Selection : false) : (any != null ? (any.Selection.HasValue ? any.Selection : false) : defaultCheck)));
                        keyStructure.AddNewId(keyGroup.Select(i => i.id).ToList());
                        serviceStructure.Children.Add(keyStructure);
                    }
                    // Recomputing from the children lets a newly appearing child with a different
                    // state turn its restored parent indeterminate.
                    if (oldStructure != null)
                    {
                        RecalculateParentNodeState(serviceStructure);
                    }
                    // A parent's Ids are the concatenation of its leaves' ids, so each element id
                    // appears once per level.
                    serviceStructure.Ids = serviceStructure.Children.SelectMany(i => i.Ids).ToList();
                    categoryStructure.Children.Add(serviceStructure);
                }
                if (oldStructure != null)
                {
                    RecalculateParentNodeState(categoryStructure);
                }
                categoryStructure.Ids = categoryStructure.Children.SelectMany(i => i.Ids).ToList();
                rootLevel.Add(categoryStructure);
            }

            return rootLevel;
        }

        /// <summary>
        /// Sets the node to its children's common state when they all agree, including all null.
        /// Otherwise it sets the node to null. For example, children true and true give true, while
        /// true and false give null. Nodes without children are left unchanged.
        /// </summary>
        private void RecalculateParentNodeState(ItemStructure node)
        {
            if (node.Children != null && node.Children.Count != 0 && node.Children.Count >= 1)
            {
                var firstFlag = node.Children.FirstOrDefault()?.Selection;
                if (node.Children.All(x => x.Selection == firstFlag))
                {
                    if (node.Selection != firstFlag)
                    {
                        node.SetSelectionWithoutEvent(firstFlag);
                    }
                }
                else
                {
                    node.SetSelectionWithoutEvent(null);
                }
            }
        }

        /// <summary>
        /// Writes the current settings to both the shared path and the path for this document's
        /// title, so the constructor's first lookup finds the title-specific file next time.
        /// </summary>
        public override void OnClose()
        {
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ItemNumberingSettings, string.Empty));
            Settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(SettingsType.ItemNumberingSettings, _doc.Title));
        }
        #endregion
    }
}
