/*
 * Holds the shared view-model state for a data-mapping screen: the mapping rules, the automation
 * rules and the saved selection searches, which are loaded from two XML settings objects and
 * written back through them. The constructor copies the non-null stored items into observable
 * collections. It then reconciles each rule's search reference against the stored searches.
 * Subclasses supply the source and target property lists and the map-type table, which
 * ReconcileSettingsAndProperties merges into the rules. EditSearches merges newly added searches,
 * reconciles again, and saves the mapper settings when anything changed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using SelectAllLike.ExternalCommandIntegration;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Views;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    public abstract class DataMapperDataModel : IViewModel
    {
        public abstract ObservableCollection<PropertyOrTextView> AllSourceItems { get; set; }

        public abstract ObservableCollection<PropertyView> AllTargetItems { get; set; }

        /// <summary>
        /// EditSearches calls this before it reads Search_Settings, so any searches stored there by
        /// the override are picked up by the merge that follows.
        /// </summary>
        public abstract void AddSelectAllLikeSearch();

        internal SettingsXML<DataMapperSettings> Settings { get; set; }

        internal SettingsXML<SelectAllLike.Model.SelectAllLikeSettings> Search_Settings { get; set; }

        public BIMProSettingsCollection<DataMapperRule> DataMapperRules
        {
            // The collection is built by the factory on first read and is given the handler, so
            // changes to the collection raise NotifyPropertyChanged.
            get => Get(() => this.InitializeSettingsCollection<DataMapperRule>(DataMapperRules_CollectionChanged));
            set => SetNotify(value);
        }

        private void DataMapperRules_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            => NotifyPropertyChanged();

        public BIMProSettingsCollection<DataMapperAutomationRule> AutomationRules
        {
            get => Get(() => this.InitializeSettingsCollection<DataMapperAutomationRule>(AutomationRules_CollectionChanged));
            set => SetNotify(value);
        }

        private void AutomationRules_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            => NotifyPropertyChanged();


        /// <summary>
        /// The cast filter drops the enum member whose value is zero; each remaining value is
        /// mapped to its description text.
        /// </summary>
        public Dictionary<ElementSelectionOptions, string> SelectionOptions =>
            EnumExtensions.GetEnumValues<ElementSelectionOptions>().Where(x => (uint)x > 0).ToDictionary(x => x, x => x.GetDescription());

        abstract internal Dictionary<DataMapperMapTypes, List<DataMapper.DataComponentDefinition>> MapTypeToComponentMapping { get; }

        public Dictionary<DataMapperTypeOptions, string> DataMapperTypes =>
            EnumExtensions.GetEnumValues<DataMapperTypeOptions>().Where(x => (uint)x > 0).ToDictionary(x => x, x => x.GetDescription());

        /// <summary>
        /// FieldPoints and Spatial are never offered as map types.
        /// </summary>
        public List<DataMapperMapTypes> MapTypes
            => DataMapperMapTypes.AllDataMapperMapTypes.Where(x => x != DataMapperMapTypes.FieldPoints && x != DataMapperMapTypes.Spatial).ToList();

        public ObservableCollection<SelectAllLikeSearchView> SelectAllLikeSearches
        {
            get => Get(() => this.InitializeCollection<SelectAllLikeSearchView>(Searches_CollectionChanged));
            set => SetNotify(value);
        }
        private void Searches_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            => NotifyPropertyChanged();

        public List<string> FilterSourceItems
        {
            get => Get<List<string>>(null);
            set => SetNotify(value);
        }

        public List<string> FilterTargetItems
        {
            get => Get<List<string>>(null);
            set => SetNotify(value);
        }

        /// <summary>
        /// Only CreateSpools and ManageSpools_Rebuild are kept, and each is wrapped in an
        /// EnumViewer.
        /// </summary>
        public List<EnumViewer<DataMapperCommands>> BeforeAfterCommands { get; set; }
            = EnumExtensions.GetEnumValues<DataMapperCommands>()
                .Where(x => x == DataMapperCommands.CreateSpools
                         || x == DataMapperCommands.ManageSpools_Rebuild).Distinct()
                .Select(x => new EnumViewer<DataMapperCommands>(x == DataMapperCommands.ManageSpools_Rebuild ? DataMapperCommands.ManageSpools_Rebuild : x)).ToList();

        public DataMapperDataModel() { }
        /// <summary>
        /// Rules must be loaded before searchesReconciled runs, because it walks DataMapperRules;
        /// null entries in every stored list are skipped.
        /// </summary>
        public DataMapperDataModel(SettingsXML<DataMapperSettings> settings, SettingsXML<SelectAllLike.Model.SelectAllLikeSettings> searchSettings)
        {
            Settings = settings;
            Search_Settings = searchSettings;

            foreach (var x in Search_Settings.XMLSettings.Searches.Where(x => x != null))
            {
                this.SelectAllLikeSearches.Add(new SelectAllLikeSearchView(x));
            }

            foreach (var newRule in Settings.XMLSettings.DataMapperRules.Where(x => x != null))
            {
                DataMapperRules.Add(newRule);
            }

            foreach (var newAutomationRule in Settings.XMLSettings.AutomationRules.Where(x => x != null))
            {
                AutomationRules.Add(newAutomationRule);
            }

            if (this.searchesReconciled())
            {
                // Runs only when reconciliation reports that at least one rule's search was
                // updated from a stored search.
                Search_Settings.SerializeToXML();
            }
        }

        public void EditSearches()
        {
            // OKs can edit by updating current search.
            // Removals don't update the rules that use them. This resolves after command is run and settings
            // are re-loaded.
            AddSelectAllLikeSearch();
            var rulesUpdated = false;

            // Each stored search is wrapped in a new view and matched first by equality, then by
            // name. An unmatched search is appended; a matched one is updated in place.
            foreach (var newSearch
                in Search_Settings.XMLSettings.Searches.Where(x => x != null)
                                                      .Select(x => new SelectAllLikeSearchView(x)))
            {
                var found = this.SelectAllLikeSearches.FirstOrDefault(x => x.Equals(newSearch)) ??
                            this.SelectAllLikeSearches.FirstOrDefault(x => x.SearchName == newSearch.SearchName);
                var addedItem = false;
                if (found == null)
                {
                    this.SelectAllLikeSearches.Add(newSearch);
                    addedItem = true;
                }
                else
                {
                    addedItem = found.UpdateFrom(newSearch);
                }

                // This acts as a latch: once any search is added or reports an update, the flag
                // stays true.
                if (!rulesUpdated)
                {
                    rulesUpdated = addedItem;
                }
            }

            var addedInReconcile = searchesReconciled();

            // Both values are already computed, so reconciliation always runs. The mapper settings
            // are saved if either the merge or the reconcile reported a change.
            if (rulesUpdated | addedInReconcile)
            {
                Settings.SerializeToXML();
            }
        }
        
        /// <summary>
        /// Re-links each rule's search. A rule with no search, or with an empty ID, has its search
        /// cleared. Otherwise the search is looked up by ID, then by name, and the rule's copy is
        /// updated from the stored search. The method returns true if any update reported a change.
        /// When no stored search matches, the rule's own search is added to SelectAllLikeSearches
        /// once per ID and marked as not found. For example, two rules that both point to missing
        /// ID X add one list entry, and both rules get the description.
        /// </summary>
        private bool searchesReconciled()
        {
            var foundIds = new List<Guid>();
            var rulesUpdated = false;
            foreach (var rule in DataMapperRules)
            {
                // Covers both a null Search and an empty ID.
                if (rule.Search?.SearchID == Guid.Empty || rule.Search?.SearchID == null)
                {
                    rule.Search = null;
                    continue;
                }

                var search = GetSearchByID(rule.Search.SearchID) ?? GetSearchByName(rule.Search.SearchName);
                if (search == null)
                {
                    if (!foundIds.Contains(rule.Search.SearchID))
                    {
                        foundIds.Add(rule.Search.SearchID);
                        if (!this.SelectAllLikeSearches.Contains(rule.Search))
                        {
                            this.SelectAllLikeSearches.Add(rule.Search);
                        }
                    }

                    rule.Search.SearchDescription = "Search cannot be found.";
                }
                else
                {
                    var added = rule.Search.UpdateFrom(search);
                    if (!rulesUpdated)
                    {
                        rulesUpdated = added;
                    }
                }
            }
            return rulesUpdated;
        }

        /// <summary>
        /// A null or empty ID returns null without searching; null entries in the stored list are
        /// skipped by the null-conditional access.
        /// </summary>
        public SelectAllLike.Model.Search GetSearchByID(Guid? searchID)
        {
            if (searchID == null || searchID == Guid.Empty)
            {
                return null;
            }

            return Search_Settings.XMLSettings.Searches.FirstOrDefault(y => y?.ID == searchID);
        }

        /// <summary>
        /// A null or empty name returns null. Otherwise the first stored search whose name matches
        /// exactly (ordinal, case-sensitive) is returned.
        /// </summary>
        public SelectAllLike.Model.Search GetSearchByName(string searchName)
        {
            if (!string.IsNullOrEmpty(searchName))
            {
                return Search_Settings.XMLSettings.Searches.FirstOrDefault(y => y?.SearchName == searchName);
            }

            return null;
        }

        /// <summary>
        /// The XML is written from XMLSettings, so the current collections are copied into its
        /// lists first.
        /// </summary>
        public void UpdateSettingsAndSerialize()
        {
            Settings.XMLSettings.DataMapperRules = DataMapperRules.ToList();
            Settings.XMLSettings.AutomationRules = AutomationRules.ToList();
            this.Settings.SerializeToXML();
        }

        /// <summary>
        /// The order matters. Missing properties must be in AllSourceItems before their data can be
        /// copied from it. Sorting must come before the per-rule lists are built, so that those
        /// lists keep the sorted order, which Except preserves.
        /// </summary>
        public void ReconcileSettingsAndProperties()
        {
            addMissingProperties();
            updateSettingsPropertiesAndComponents();
            sortProperties();
            removeRedundentPropertiesPerRule();
        }

        private void addMissingProperties()
        {
            var comparer = new PropertyOrTextViewHasEqualPropertyEqualityComparer();
            // Nulls and text entries are left out. Items are matched by their underlying Property,
            // so a property used by several rules is added once.
            foreach (var missingSourceProperty in DataMapperRules.SelectMany(x => x.SourceItems)
                                        .Where(x => x != null && !x.IsTextEntry)
                                        .Distinct(comparer)
                                        .Except(AllSourceItems, comparer))
            {
                AllSourceItems.Add(missingSourceProperty);
            }

            // Targets are compared with PropertyView's default equality.
            foreach (var missingTargetProperty in DataMapperRules.Where(x => x.Target != null).Select(x => x.Target)
                                        .Distinct().Except(AllTargetItems))
            {
                AllTargetItems.Add(missingTargetProperty);
            }
        }

        private void updateSettingsPropertiesAndComponents()
        {
            var propertyOrTextViewMatchingPropertyComparer = new PropertyOrTextViewHasEqualPropertyEqualityComparer();
            // Each non-text source item in every rule takes its Source from the matching entry in
            // AllSourceItems and joins in that entry's components via JoinList. Items with no
            // match are left unchanged.
            foreach (var settingsProperty in DataMapperRules.SelectMany(dataMapperRule =>
                                            dataMapperRule.SourceItems.Where(propertyOrTextView => propertyOrTextView != null && !propertyOrTextView.IsTextEntry)))
            {
                var matchingModelProperty = this.AllSourceItems.FirstOrDefault(
                        modelProperty => propertyOrTextViewMatchingPropertyComparer.Equals(modelProperty, settingsProperty));

                if (matchingModelProperty != null)
                {
                    settingsProperty.Property.Source = matchingModelProperty.Source;
                    settingsProperty.Property.Components.JoinList(matchingModelProperty.Property.Components);
                }
            }
        }

        private void sortProperties()
        {
            // Null keys sort first under the default string ordering.
            var orderedTargetProperties = AllTargetItems.OrderBy(x => x?.PropertyName).ToList();
            var orderedSourceProperties = AllSourceItems.OrderBy(x => x?.Property?.PropertyName).ToList();
            // The lists are cleared and refilled rather than reassigned, which keeps the same
            // collection instances.
            AllTargetItems.Clear();
            AllSourceItems.Clear();

            orderedTargetProperties.ForEach(x => AllTargetItems.Add(x));
            orderedSourceProperties.ForEach(x => AllSourceItems.Add(x));
        }

        private void removeRedundentPropertiesPerRule()
        {
            var propertyOrTextViewMatchingPropertyComparer = new PropertyOrTextViewHasEqualPropertyEqualityComparer();
            foreach (var dataMapperRule in DataMapperRules)
            {
                // Each rule's available sources are all source items minus those the rule already
                // uses, matched by Property.
                var remainingSourceAvailablePropertyList =
                    this.AllSourceItems.Except(dataMapperRule.SourceItems, propertyOrTextViewMatchingPropertyComparer);

                dataMapperRule.AvailableSourceItems = new ObservableCollection<PropertyOrTextView>(remainingSourceAvailablePropertyList);
                // Every rule gets its own copy of the full target list, so adding or removing
                // entries in it does not change AllTargetItems.
                dataMapperRule.AvailableTargetItems = new ObservableCollection<PropertyView>(AllTargetItems);
            }
        }

        public void AddMapTypeToComponentMappingToRules()
        {
            foreach (var rule in DataMapperRules)
            {
                // Each rule receives whatever the subclass's MapTypeToComponentMapping returns at
                // the time of this call.
                rule.MapTypeToComponentMapping = this.MapTypeToComponentMapping;
            }
        }
    }
}
