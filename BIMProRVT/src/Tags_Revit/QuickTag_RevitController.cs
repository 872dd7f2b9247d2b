/*
 * Places Revit tags in the active view for a list of Quick Tag rules. The constructor captures the
 * element selection once, along with a search engine, a saved-search list and a lookup of every
 * family type by full name; later calls reuse these snapshots. Each rule gets its elements either
 * from saved-search criteria or from annotation-group membership. Matching tags on those elements
 * are deleted, and new ones are placed either relative to each element or through a grid that
 * avoids overlaps. All placement for one call runs in a single transaction that is rolled back on
 * cancel or on any exception.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF;
using ObroLix.ProjectManagement;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Traversal;
using CydeVio.Dialogs.ViewModels.Message;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Tags.Model;
using Tags.UI;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;

namespace Tags_Revit
{
    public class QuickTag_RevitController : IQuickTagInteractionController
    {
        internal QuickTag_FormData_Revit QuickTag_FormData { get; set; }
        internal SelectAllLike_Revit.SelectAllLike_FormData_Revit SALFormData { get; set; }
        internal List<Element> ElementSelection { get; set; }
        /// <summary>
        /// True only when the user had elements selected. ElementSelection can still hold elements
        /// gathered by GetSelectedOrActiveViewElements when nothing was selected.
        /// </summary>
        internal bool HasElementSelection { get; set; }
        private Autodesk.Revit.UI.UIDocument uiDoc { get; }
        private SelectAllLike_Revit.SAL_Searcher sal_Searcher { get; set; }
        /// <summary>
        /// Built once in the constructor and used by placeTags for lookups by rule TagName. Family
        /// types loaded after construction are not in it.
        /// </summary>
        private Dictionary<string, FamilySymbol> tagFamiliesByName { get; set; }
        private List<Search> savedSALSearches { get; set; }

        //Implementation
        IQuickTagFormData IQuickTagInteractionController.QuickTagFormData => QuickTag_FormData;
        ISelectAllLike_FormData IQuickTagInteractionController.SALFormData => SALFormData;
        /// <summary>
        /// The order matters here: getElementSelection must run before the search data is built,
        /// because ModelSearchData and SAL_Searcher are seeded from ElementSelection's ids. Null
        /// entries in the saved searches are dropped so the import dialog never sees them.
        /// </summary>
        internal QuickTag_RevitController(Autodesk.Revit.UI.UIDocument uiDocument, List<QuickTagRule> rules, List<Search> searches)
        {
            uiDoc = uiDocument;
            QuickTag_FormData = new QuickTag_FormData_Revit(uiDoc, rules);
            getElementSelection();
            var salData = new SelectAllLike_Revit.ModelSearchData(uiDoc.Document, ElementSelection.Select(p => p.Id));
            SALFormData = new SelectAllLike_Revit.SelectAllLike_FormData_Revit(salData);
            SALFormData.IsEmbeddedSearch = true;
            sal_Searcher = new SelectAllLike_Revit.SAL_Searcher(salData);
            tagFamiliesByName = getTagFamiliesByName();
            savedSALSearches = searches?.Where(x => x != null)?.ToList() ?? new List<Search>();
        }

        //Dispatcher Commands
        public void PlaceTags(List<QuickTagRule> rules)
        {
            // Public entry point for the form. It forwards to placeTags, which owns the
            // transaction and the progress dialog.
            placeTags(rules);
        }

        //Implementation methods
        public SelectAllLike.Model.Search ImportSearch()
        {
            // Returns null unless the dialog ends with an explicit true result, so callers must
            // handle a cancelled import.
            var dlg = new ImportSearchDlg(savedSALSearches);
            dlg.ShowDialog();
            if (dlg.DialogResult != true) return null;
            return dlg.SelectedSearch;
        }

        //Non-Implementation Methods
        private void placeTags(List<QuickTagRule> rules)
        {
            // Returns before any dialog or transaction exists when there is nothing to place.
            if (rules.Count() == 0) return;
            if(!HasElementSelection)
            {
                var confirmDlg = new BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new BradeLiaMessage_ViewModel(), false, System.Windows.TextAlignment.Center);
                confirmDlg.ShowDialog();
                // Only an explicit false result cancels. A null DialogResult continues with the
                // whole-view element set.
                if (confirmDlg.DialogResult == false) return;
            }
            // Two progress steps, matched by the two Increment calls: one after the
            // relative-placement phase and one after the avoid-overlap phase.
            var progressForm = new ProgressForm($"BIMPro Quick Tag",$"Tag Placement{Environment.NewLine}", 2, true, true, true);
            using (Transaction trans = new Transaction(uiDoc.Document, "Quick Tag"))
            {
                trans.Start();
                try
                {
                    // Each cancel check rolls back the whole transaction, so deletions already
                    // made by earlier rules are undone too.
                    if (progressForm.IsCancelled) { trans.RollBack(); progressForm.Close(); return; }
                    foreach (var rule in rules.Where(x=>x.AnnotationPlacementType == AnnotationPlacementType.RelativeToElement))
                    {
                        var taggableElements = GetTaggableBIMProElementsFromRule(rule);
                        // A TagName missing from the dictionary throws here. The catch block below
                        // then rolls back every rule in this call, not just this one.
                        var tagSymbol = tagFamiliesByName[rule.TagName];
                        // Deletion happens before the category check. A rule skipped by the
                        // continue below has still removed its old tags.
                        deleteExistingTags(taggableElements, tagSymbol);
                        Log.Instance.Info($"{rule.RuleName} returned {taggableElements.Count()} elements to be tagged with {tagSymbol}.");
                        if (tagSymbol.Category != null)
                        {
                            var relevantElements = new List<BIMProElement_Revit>();
                            // For this one tag category id, every taggable element is kept without
                            // category filtering. For any other tag category, the mapping below
                            // turns it into the element category it tags, and only elements of
                            // that category are kept.
                            if(tagSymbol.Category.Id.GetValue_Integer() == -2005022) relevantElements.AddRange(taggableElements);
                            else
                            {
                                var bic = (BuiltInCategory)tagSymbol.Category.Id.GetValue_Integer();
                                if (!TagUtils.TagElementCategoryMappings.ContainsKey(bic)) continue;
                                var elementCategoryId = (int)TagUtils.TagElementCategoryMappings[bic];
                                relevantElements = taggableElements.Where(p => p.Element.Category != null && p.Element.Category.Id.GetValue_Integer() == elementCategoryId).ToList();
                            }
                            if (relevantElements.Count > 0)
                            {
                                if (rule.TagOnValueChange && rule?.ParameterToWatchForChanges != null)
                                {
                                    var elementSets = getElementSets(relevantElements);
                                    var tagCoords = getTagCoords(elementSets, rule.ParameterToWatchForChanges.PropertyName);
                                    // Only the Key of each coordinate pair is used here. The
                                    // positions from getTagCoords are discarded, and each chosen
                                    // element is tagged by PlaceElementRelativeTags.
                                    TagUtils.PlaceElementRelativeTags(uiDoc.ActiveView, tagCoords.Select(x=>x.Key), tagSymbol, rule.AddLeader, rule.AddLeaderElbow, rule.AddLeaderGap, rule.AnnotationPositionType);
                                }
                                else
                                {
                                    TagUtils.PlaceElementRelativeTags(uiDoc.ActiveView, relevantElements.Select(x => x.Element), tagSymbol, rule.AddLeader, rule.AddLeaderElbow, rule.AddLeaderGap, rule.AnnotationPositionType);
                                }
                            }
                        }
                    }
                    progressForm.Increment();
                    if (progressForm.IsCancelled) { trans.RollBack(); progressForm.Close(); return; }
                    var avoidOverlapRules = rules.Where(x => x.AnnotationPlacementType == AnnotationPlacementType.AvoidOverlaps);
                    ViewFrames_Revit.Views.BIMProViewGrid grid = null;
                    // One grid is built from all avoid-overlap rules and the full
                    // ElementSelection, then shared by every rule in the loop below. If there are
                    // no such rules, grid stays null and this phase does nothing.
                    if (avoidOverlapRules.Any()) grid = buildGrid(avoidOverlapRules, ElementSelection);
                    if (grid != null)
                    {
                        foreach (var rule in avoidOverlapRules)
                        {
                            var taggableElements = GetTaggableBIMProElementsFromRule(rule);
                            var tagSymbol = tagFamiliesByName[rule.TagName];
                            deleteExistingTags(taggableElements, tagSymbol);
                            Log.Instance.Info($"{rule.RuleName} returned {taggableElements.Count()} elements to be tagged with {tagSymbol}.");
                            if ( taggableElements.Count() > 0)
                            {
                                if (rule.TagOnValueChange && rule?.ParameterToWatchForChanges != null)
                                {
                                    var elementSets = getElementSets(taggableElements);
                                    var tagCoords = getTagCoords(elementSets, rule.ParameterToWatchForChanges.PropertyName);
                                    // The value-change path does not pass elements straight
                                    // through. It keeps the taggable elements whose ids appear as
                                    // keys in the computed coordinates, so each element is passed
                                    // at most once even if several coordinates point to it.
                                    var _filteredElementToTagIds = new HashSet<ElementId>(tagCoords.Select(p => p.Key.Id).Distinct());
                                    TagUtils.AddQuickTagNodeTags(taggableElements.Where(p => _filteredElementToTagIds.Contains(p.Element.Id)).ToList(), grid, tagSymbol, rule);
                                }
                                else
                                {
                                    TagUtils.AddQuickTagNodeTags(taggableElements, grid, tagSymbol, rule);
                                }
                            }
                        }
                    }
                    progressForm.Increment();
                    trans.Commit();
                    progressForm.Close();
                }
                catch (Exception e)
                {
                    // The exception is logged and swallowed, so PlaceTags returns normally after a
                    // rollback.
                    trans.RollBack();
                    Log.Instance.Error(e);
                    progressForm.Close();
                }
            }
        }

        /// <summary>
        /// Gathers the element data for the search's elements, skips null data sets and flattens
        /// their properties. It removes duplicate properties and returns one PropertyView per
        /// property, sorted by name.
        /// </summary>
        public List<PropertyView> GetParametersBySearch(Search search)
        {
            var elements = GetSearchElements(search);
            return new HashSet<ItemProperty>(QuickTag_FormData.ElementPool.ElementDataPool.GetElementDataSets(elements).Where(x=>x != null).SelectMany(x => x.ItemProperties).Distinct())
                .Select(p => new PropertyView(p, null))
                .OrderBy(p => p.PropertyName)
                .ToList();
        }
        internal List<BIMProElement_Revit> GetTaggableBIMProElementsFromRule(QuickTagRule rule)
        {
            // Search rules wrap each found element with BIMProElement_Revit.Create and drop
            // elements it returns null for. Annotation-group rules get their elements from the
            // FabPro objects built from ElementSelection.
            if(!rule.IsBySearch) return GetAnnotationGroupElements(rule.AnnotationGroups);
            else return GetSearchElements(rule.SALRule).Select(x=> BIMProElement_Revit.Create(x, QuickTag_FormData.ElementPool)).Where(p => p != null).ToList();
        }
        internal List<Element> GetSearchElements(Search search)
        {
            // Found ids are resolved in the document and kept only if their category is in
            // AssemblyCategories, is not in InvalidCatsForCalcs and is not the one excluded
            // category id.
            if (search == null) return new List<Element>();
            else return sal_Searcher.GetSearchCriteriaElementIds(search).Select(x => uiDoc.Document.GetElement(x)).Where(x => x.Category != null && CategoryHelpers.AssemblyCategories.Contains((BuiltInCategory)x.Category.Id.GetValue_Integer()) && !CategoryHelpers.InvalidCatsForCalcs.Contains((BuiltInCategory)x.Category.Id.GetValue_Integer()) && x.Category.Id.GetValue_Integer() != -2000267).ToList();
        }
        internal List<BIMProElement_Revit> GetAnnotationGroupElements(List<AnnotationGroup> annotationGroups)
        {
            // FabPro objects are built once and then matched against each group. Distinct applies
            // per group, so an element that matches two groups is added twice.
            var fabProObjects = new List<BIMProElement_Revit>();
            var settings = SpoolSheetSettings.GetFromModelOrUser(uiDoc.Document);
            var validFabProObjects = getFabProObjects(uiDoc.Document, settings);
            foreach (var annotationGroup in annotationGroups)
            {
                var matchingFabProObjects = validFabProObjects.Where(x => x != null && x.BimProElement != null && x.BimProElement.IsInAnnotationGroup(annotationGroup, settings.TreatNonBoughtOutOLetsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutCapsAsCuts)).Distinct().ToList();
                fabProObjects.AddRange(matchingFabProObjects.Select(x=>x.BimProElement));
            }
            return fabProObjects;
        }
        private List<FabProObject_Revit> getFabProObjects(Autodesk.Revit.DB.Document doc, SpoolSheetSettings settings)
        {
            // Copies the cut-treatment and end-prep options from the spool sheet settings and
            // always turns on calculated values.
            var settings_FabProObject = new Creation.FabProObjectSettings()
            {
                TreatNonBoughtOutCapsAsCuts = settings.TreatNonBoughtOutCapsAsCuts,
                TreatNonBoughtOutNipplesAsCuts = settings.TreatNonBoughtOutNipplesAsCuts,
                TreatNonBoughtOutOLetsAsCuts = settings.TreatNonBoughtOutOLetsAsCuts,
                UseCalculatedValues = true,
                UseInterpretedEndPreps = settings.UseInterpretedEndPreps
            };
            var factory = new FabProObjectFactory(doc, settings_FabProObject);
            // Each selected element is looked up in the factory's element pool. Lookups that are
            // not BIMProElement_Revit become null and are removed by OfType.
            var validatedElements = ElementSelection.Select(x=> (factory.ElementPool[x]) as BIMProElement_Revit).OfType<Elements.BIMProElement>().ToList();
            return factory.ReadOrCreateFabProObjects<FabProObject_Revit>(validatedElements).OfType<FabProObject_Revit>().ToList();
        }

        private Dictionary<string, FamilySymbol> getTagFamiliesByName()
        {
            // Collects every FamilySymbol in the document, not only tag types, keyed by the full
            // name built from the family name and the type name.
            var tagFamilies = new FilteredElementCollector(uiDoc.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            var tagFamiliesByName = new Dictionary<string, FamilySymbol>();
            foreach (var s in tagFamilies)
            {
                if(!string.IsNullOrWhiteSpace(s.Name))
                {
                    var name = BIMProFamilyName.GetFullName(s.FamilyName, s.Name);
                    // When two symbols give the same full name, the first one collected is kept.
                    if (!tagFamiliesByName.ContainsKey(name)) tagFamiliesByName.Add(name, s);
                }
            }
            return tagFamiliesByName;
        }
        /// <summary>
        /// Maps each directional element to the nearest neighbour found from each of its
        /// connectors, in connector order. For example, a tee with three connected runs yields a
        /// list of up to three neighbours, one per connector that finds one.
        /// </summary>
        private Dictionary<Element, List<Element>> getElementSets(IEnumerable<BIMProElement_Revit> bimproElements)
        {
            var pairs = new Dictionary<Element, List<Element>>();
            var directionalElements = bimproElements.Where(x => x.IsMultiDirection || x.IsReducerConcentric || x.FormType == FormType.ReducerEccentric).ToList();
            // When no multi-direction or reducer element is present, the first element becomes the
            // only key, so a non-empty input always gives at least one set.
            if (directionalElements.Count == 0 && bimproElements.Count() > 0) { directionalElements = new List<BIMProElement_Revit>() { bimproElements.FirstOrDefault() }; }
            foreach (var bimproElement in directionalElements)
            {
                if(!pairs.ContainsKey(bimproElement.Element)) pairs.Add(bimproElement.Element, new List<Element>());
                foreach (var connector in bimproElement.ConnectorDatas.OfType<ConnectorData_Revit>().ToList())
                {
                    // Searches at most five steps out from the connector. A straight neighbour is
                    // preferred; otherwise the first node that is not the element itself is used.
                    var nodes = Traversal.TraverseToDepth(connector, 5).OfType<BIMProElement_Revit>().ToList();
                    var nearestElement = nodes.FirstOrDefault(p => p.Element.Id != bimproElement.Element.Id && p.IsStraight);
                    if (nearestElement == null) nearestElement = nodes.FirstOrDefault(p => p.Element.Id != bimproElement.Element.Id);
                    if (nearestElement != null) pairs[bimproElement.Element].Add(nearestElement.Element);
                }
            }
            return pairs;
        }

        /// <summary>
        /// Chooses where value-change tags go. A set with no neighbours is tagged at its own first
        /// connector. A set with exactly one neighbour gives nothing. A set with two or more
        /// neighbours gives tags only when a neighbour's parameter value differs from the first
        /// neighbour's.
        /// </summary>
        private List<KeyValuePair<Element, XYZ>> getTagCoords(Dictionary<Element, List<Element>> elementSets, string parameterName)
        {
            var tagCoords = new List<KeyValuePair<Element, XYZ>>();
            foreach(var ese in elementSets)
            {
                if(ese.Value.Count == 0)
                {
                    var elementConnector = ese.Key.GetConnectorsSortedById(true).FirstOrDefault();
                    tagCoords.Add(new KeyValuePair<Element, XYZ>(ese.Key, elementConnector.Origin));
                }
                else if(ese.Value.Count >= 2)
                {
                    string parameterValue = string.Empty;
                    // The first neighbour is the reference. If it lacks the parameter or its value
                    // is blank, the set produces no coordinates.
                    var referenceParameter = ese.Value.FirstOrDefault().LookupParameter(parameterName);
                    if (referenceParameter != null)
                    {
                        // String parameters are compared by raw value and all others by their
                        // formatted display string, so units in the display text take part in the
                        // comparison.
                        parameterValue = referenceParameter.StorageType == Autodesk.Revit.DB.StorageType.String ? referenceParameter.AsString() : referenceParameter.AsValueString();
                        if (!string.IsNullOrWhiteSpace(parameterValue))
                        {

                            var changeFlag = false;
                            for (int i = 1; i < ese.Value.Count; i++)
                            {
                                var element = ese.Value[i];
                                var newValue = string.Empty;
                                var newParameter = element.LookupParameter(parameterName);
                                if (newParameter != null)
                                {
                                    newValue = newParameter.StorageType == Autodesk.Revit.DB.StorageType.String ? newParameter.AsString() : newParameter.AsValueString();
                                    // Blank or missing values on later neighbours are ignored, and
                                    // the comparison ignores case. For example, reference values
                                    // 2", 2" and 3" stop at index 2 with a change, while 2" and 2"
                                    // produce none.
                                    if (!string.IsNullOrWhiteSpace(newValue) && !newValue.Equals(parameterValue, StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        changeFlag = true;
                                        break;
                                    }
                                }
                            }
                            if (changeFlag)
                            {
                                var elementConnector = ese.Key.GetConnectorsSortedById(true).FirstOrDefault();
                                tagCoords.AddRange(_getChangeTagCoords(ese, elementConnector));
                            }
                        }
                    }
                }
            }
            // If no set produced anything, the first set's key is tagged at its first connector,
            // so a non-empty input always gives at least one coordinate.
            if(tagCoords.Count == 0 && elementSets.Count > 0)
            {
                var ese = elementSets.FirstOrDefault();
                var elementConnector = ese.Key.GetConnectorsSortedById(true).FirstOrDefault();
                tagCoords.Add(new KeyValuePair<Element, XYZ>(ese.Key, elementConnector.Origin));
            }
            return tagCoords;
        }

        /// <summary>
        /// Returns the connector nearest the node for every neighbour after the reference, whether
        /// or not its value differed. If any were found, the reference neighbour's nearest
        /// connector is added last.
        /// </summary>
        private List<KeyValuePair<Element, XYZ>> _getChangeTagCoords(KeyValuePair<Element, List<Element>> set, Connector nodeConnector)
        {
            var coords = new List<KeyValuePair<Element, XYZ>>();
            for (int i = 1; i < set.Value.Count; i++)
            {
                var element = set.Value[i];
                var bc = element.GetClosestConnector(nodeConnector.Origin);
                if (bc != null) coords.Add(new KeyValuePair<Element, XYZ>(element, bc.Origin));
            }
            if (coords.Count > 0)
            {
                var referenceConnector = set.Value.FirstOrDefault().GetClosestConnector(nodeConnector.Origin);
                coords.Add(new KeyValuePair<Element, XYZ>(set.Value.FirstOrDefault(), referenceConnector.Origin));
            }
            return coords;
        }


        private BIMProViewGrid buildGrid(IEnumerable<QuickTagRule> quickTagRules, List<Element> elements)
        {
            // Bounding boxes are taken in model coordinates (null view) and merged into one box,
            // whose center becomes the grid center.
            var bboxes = elements.Select(x => x.get_BoundingBox(null));
            var gridInput = GeometryUtils_4_4_2_2.MergeBBoxes(bboxes);
            var tagNames = new HashSet<string>(quickTagRules.Select(p => p.TagName).Distinct());
            var tagFamilySymbols = new FilteredElementCollector(uiDoc.Document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().Where(p => tagNames.Contains(BIMProFamilyName.GetFullName(p.FamilyName, p.Name))).Select(p => new FamilySymbolSize(p)).ToList();
            var gridHeight = 0d;
            var gridWidth = 0d;
            // The grid cell must fit the largest tag used by any avoid-overlap rule, so the
            // maximum height and width are taken separately at the active view's scale.
            foreach (var family in tagFamilySymbols)
            {
                var tagHeight = family.GetScaledHeight(uiDoc.ActiveView.Scale);
                if (tagHeight > gridHeight) gridHeight = tagHeight;
                var tagWidth = family.GetScaledWidth(uiDoc.ActiveView.Scale);
                if (tagWidth > gridWidth) gridWidth = tagWidth;
            }
            // Adds padding to each dimension. For example, a largest height of 0.4 and width of
            // 1.2 give cells 0.45 high and 1.25 wide.
            gridHeight += 0.05;
            gridWidth += 0.05;
            var grid = new BIMProViewGrid(uiDoc.ActiveView, GeometryUtils_4_4_2_2.GetBBoxCenter(gridInput), gridWidth, gridHeight);
            var bimProElements = elements.Select(x => BIMProElement_Revit.Create(x, QuickTag_FormData.ElementPool)).Where(p => p != null).ToList();
            grid.AssignContents(bimProElements);
            return grid;
        }
        private void getElementSelection()
        {
            // The filter accepts any element category that has a tag category mapped to it. The
            // same filter is reused below for assembly members.
            var filters = ObroLix.HELPERS.Annotations.TagUtils.ElementTagCategoryMappings.Keys.Select(p => new ElementCategoryFilter(p)).OfType<ElementFilter>().ToList();
            HasElementSelection = uiDoc.Selection.GetElementIds()?.Any() == true;
            ElementSelection = ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(uiDoc, new LogicalOrFilter(filters));
            // When every selected element is an assembly, the assemblies are replaced by their
            // member elements that pass the category filter. An empty selection also passes All,
            // but with no member ids the list stays empty.
            if(ElementSelection.All(x=>x is AssemblyInstance))
            {
                var elementIds = new List<ElementId>();
                foreach (var element in ElementSelection)
                {
                    var ids = ((AssemblyInstance)element).GetMemberIds().ToList();
                    elementIds.AddRange(ids);
                }
                if(elementIds.Count > 0)
                {
                    var elements = new FilteredElementCollector(uiDoc.Document, elementIds).WherePasses(new LogicalOrFilter(filters)).ToList();
                    ElementSelection = elements;
                }
            }
        }

        /// <summary>
        /// Deletes tags in the active view that match this family name and tag any of the rule's
        /// elements. A tag pointing at several of these elements adds its id repeatedly.
        /// </summary>
        private void deleteExistingTags(List<BIMProElement_Revit> bimProElements, FamilySymbol tagSymbol)
        {
            var bimProElementIds = bimProElements.Select(x => x.Element.Id).ToList();
            var toDeleteIds = new List<ElementId>();
            // The collector is limited to the active view. Tags are matched by comparing the tag's
            // Name with the symbol's FamilyName, not with the full name used for the dictionary
            // keys.
            foreach (IndependentTag tag in new FilteredElementCollector(uiDoc.Document, uiDoc.Document.ActiveView.Id).OfClass(typeof(IndependentTag)).Where(x=>x.Name.Equals(tagSymbol.FamilyName)))
            {
                var taggedIds = tag.GetTaggedLocalElementIds().ToList();
                foreach (var i in taggedIds) if (bimProElementIds.Contains(i)) toDeleteIds.Add(tag.Id);
            }
            // Document.Delete needs an open transaction, which placeTags provides before any rule
            // calls this.
            uiDoc.Document.Delete(toDeleteIds);
        }


    }
}
