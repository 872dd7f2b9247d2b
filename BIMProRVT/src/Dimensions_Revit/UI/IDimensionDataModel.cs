/*
 * Builds the dimension rule view models shown in the settings UI and the dimension type choices
 * offered for them. The constructor wraps each stored rule in its matching view model and creates
 * default rules for each map key that has none. It adds those new rules to Settings.DimensionRules
 * too, then sorts everything by BradeLiaDimension. Type lists are built lazily on first read from
 * the subclass's model types plus any type names the rules use that the model lacks. They are then
 * cached, so later rule edits do not refresh them.
 */
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Dimensions.DimensionRules;
using Dimensions.UI.DataModels;
using ObroLix.BRADELIA.WPF;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;

namespace Dimensions_Revit.UI
{
    public abstract class IDimensionDataModel : IViewModel
    {
        public ObservableCollection<IDimensionRule_ViewModel> Rules { get; set; } = new ObservableCollection<IDimensionRule_ViewModel>();

        private Lazy<List<ComboBoxViewItem>> _allDimensionTypes;
        public List<ComboBoxViewItem> AllDimensionTypes => _allDimensionTypes.Value;
        
        /// <summary>
        /// Supplied by the subclass and only evaluated on first read of ModelDimensionTypes or
        /// AllDimensionTypes.
        /// </summary>
        private protected abstract Lazy<List<ModelDimensionType>> _modelDimensionTypes { get; set; }
        public List<ModelDimensionType> ModelDimensionTypes => _modelDimensionTypes.Value;

        private Lazy<List<ComboBoxViewItem>> _linearDimensionTypes;
        public List<ComboBoxViewItem> LinearDimensionTypes => _linearDimensionTypes.Value;

        private Lazy<List<ComboBoxViewItem>> _angularDimensionTypes;
        public List<ComboBoxViewItem> AngularDimensionTypes => _angularDimensionTypes.Value;

        internal IDimesnionSettings Settings { get; set; }
        internal abstract IMSUITE_DimensionType AngularDimensionType { get; }
        internal abstract IMSUITE_DimensionType LinearDimensionType { get; }

        public IEnumerable<IDimensionRule_ViewModel> SelectedRules => Rules.Where(x => x.IsSelected);

        private protected IDimensionDataModel(IDimesnionSettings settings)
        {
            // These lazies are created before Settings is assigned, which works because their
            // factories run only on first access.
            _allDimensionTypes = new Lazy<List<ComboBoxViewItem>>(getAllDimensionTypes);
            _linearDimensionTypes = new Lazy<List<ComboBoxViewItem>>(() => getFilteredDimensionTypes(BradeliaDimensionStyleType.Linear));
            _angularDimensionTypes = new Lazy<List<ComboBoxViewItem>>(() => getFilteredDimensionTypes(BradeliaDimensionStyleType.Angular));

            // A null settings argument falls back to a fresh DimensionSettings, and a null rule
            // list to an empty one, so the rest of the constructor can enumerate and add without
            // null checks.
            Settings = settings ?? new DimensionSettings();
            if (Settings.DimensionRules == null) Settings.DimensionRules = new List<IDimensionRule>();

            List<IDimensionRule_ViewModel> existingRulesList
                = createExistingDimensionRules();

            Rules = existingRulesList.ToObservableCollectionWithBase<IDimensionRule_ViewModel, IBIMProSettingsRuleBase>();

            // This must run after Rules is assigned, because createMissingDimensionRules checks
            // Rules to decide which dimensions still lack a rule.
            List<IDimensionRule_ViewModel> missingRulesList
                = createMissingDimensionRules();

            foreach (IDimensionRule_ViewModel missingRulesView in missingRulesList)
            {
                Rules.Add(missingRulesView);
            }

            // The new default rules are added to the settings as well, so the settings hold the
            // same rule set the UI shows.
            foreach (IDimensionRule_ViewModel missingRulesView in missingRulesList)
            {
                Settings.DimensionRules.Add(missingRulesView.DimensionRule);
            }

            // This builds a new collection, so the CollectionChanged subscription below must come
            // after it or the handler would sit on the discarded one.
            Rules = new ObservableCollection<IDimensionRule_ViewModel>(Rules.OrderBy(x => (int)x.BradeLiaDimension)); //final reordering

            Rules.CollectionChanged += Rules_CollectionChanged;
        }

        #region Functions

        private List<ComboBoxViewItem> getAllDimensionTypes()
        {
            // Example: model types "B" and "A" plus a missing "C" give the list "<None>", "A",
            // "B", "C". The default entry always stays first and the rest are sorted by
            // DisplayValue.
            string noDimenTypeKey = "<None>";
            var defaultItem = new ComboBoxViewItem { DisplayValue = noDimenTypeKey, SelectedValue = noDimenTypeKey, ToolTip = "The default Dimension Type will be used." };
            var remainingItems = ModelDimensionTypes.Concat(getMissingDimensionTypes()).OrderBy(x => x.DisplayValue);

            var allDimensionTypes = new List<ComboBoxViewItem> { defaultItem };
            allDimensionTypes.AddRange(remainingItems);

            return allDimensionTypes;
        }

        /// <summary>
        /// Keeps every entry that is not a ModelDimensionType, which covers "&lt;None&gt;" and the
        /// missing-type entries, plus model types of the requested style. Missing types therefore
        /// appear in both the linear and the angular lists.
        /// </summary>
        private List<ComboBoxViewItem> getFilteredDimensionTypes(BradeliaDimensionStyleType type) =>
            AllDimensionTypes.Where(x => IsExistingDimensionType(x) || IsDimensionType(x, type)).ToList();

        /// <summary>
        /// Rules naming "&lt;None&gt;" or a type whose Name is found in the model are skipped.
        /// GroupBy collapses duplicates, so two rules naming the same absent type "X" produce one
        /// entry.
        /// </summary>
        private IEnumerable<ComboBoxViewItem> getMissingDimensionTypes() => Settings
                .DimensionRules
                .Where(x => x.DimensionType != "<None>" && !ModelDimensionTypes.Any(type => type.Name == x.DimensionType))
                .GroupBy(x => x.DimensionType)
                .Select(x => createMissingTypeView(x.Key));

        /// <summary>
        /// The entry stays selectable but is drawn in dark goldenrod, with a tooltip saying the
        /// default type will be used instead.
        /// </summary>
        private ComboBoxViewItem createMissingTypeView(string type) =>
            new ComboBoxViewItem
            {
                DisplayValue = type,
                SelectedValue = type,
                Enabled = true,
                Foreground = Brushes.DarkGoldenrod,
                ToolTip = $"\"{type}\" does not exist in this model. The default Dimension Type will be used"
            };

        /// <summary>
        /// Returns true for any non-empty item that is not a ModelDimensionType. Despite the name,
        /// that means the "&lt;None&gt;" entry and the entries for types absent from the model.
        /// </summary>
        private bool IsExistingDimensionType(ComboBoxViewItem x) =>
            !string.IsNullOrEmpty(x?.DisplayValue) && !(x is ModelDimensionType);

        private bool IsDimensionType(ComboBoxViewItem viewItem, BradeliaDimensionStyleType styleType) =>
            viewItem is ModelDimensionType type && type.DimensionStyleType == styleType;

        /// <summary>
        /// Raises a change for the Rules property itself on any add, remove or move inside the
        /// collection.
        /// </summary>
        private void Rules_CollectionChanged(object sender, EventArgs e) => NotifyPropertyChanged(nameof(Rules));

        #endregion

        #region Factory Pattern
        private List<IDimensionRule_ViewModel> createExistingDimensionRules()
        {
            List<IDimensionRule_ViewModel> rules = new List<IDimensionRule_ViewModel>();

            // The first matching branch wins. A rule matching no branch gets no view model but
            // stays in Settings.DimensionRules.
            foreach (IDimensionRule dimensionRule in Settings.DimensionRules)
            {
                if (dimensionRule is DimensionRule_Angles anglesRule)
                {
                    rules.Add(new DimensionRule_Angles_ViewModel(anglesRule));
                }
                else if (dimensionRule is DimensionRule_Rotations rotationsRule)
                {
                    rules.Add(new DimensionRule_Rotations_ViewModel(rotationsRule));
                }
                else if (dimensionRule is DimensionRule_GridToGrid gridToGridRule)
                {
                    rules.Add(new DimensionRule_GridToGrid_ViewModel(gridToGridRule));
                }
                else if (dimensionRule is DimensionRule_Layout layoutRule)
                {
                    rules.Add(new DimensionRule_Layout_ViewModel(layoutRule));
                }
                else if (dimensionRule is DimensionRule_Straights straightRule)
                {
                    rules.Add(new DimensionRule_Straights_ViewModel(straightRule));
                }
                else if (dimensionRule is DimensionRule_Hangers hangersRule)
                {
                    rules.Add(new DimensionRule_Hangers_ViewModel(hangersRule));
                }
                else if (dimensionRule is DimensionRule_Taps tapsRule)
                {
                    rules.Add(new DimensionRule_Taps_ViewModel(tapsRule));
                }
                else if (dimensionRule is DimensionRule_Offsets offsetRule)
                {
                    rules.Add(new DimensionRule_Offsets_ViewModel(offsetRule));
                }
                else if (dimensionRule is DimensionRule_OLets oLetRule)
                {
                    rules.Add(new DimensionRule_OLets_ViewModel(oLetRule));
                }
                else if (dimensionRule is DimensionRule_OverallRun overallRunRule)
                {
                    rules.Add(new DimensionRule_OverallRun_ViewModel(overallRunRule));
                }
                else if (dimensionRule is DimensionRule_OverallEdgeToEdge overallEdgeToEdgeRule)
                {
                    rules.Add(new DimensionRule_OverallEdgeToEdge_ViewModel(overallEdgeToEdgeRule));
                }
                else if (dimensionRule is DimensionRule_RollingOffsets rollingOffsetRule)
                {
                    rules.Add(new DimensionRule_RollingOffsets_ViewModel(rollingOffsetRule));
                }
            }

            return rules;
        }

        private  List<IDimensionRule_ViewModel> createMissingDimensionRules()
        {
            // Each DimensionRuleMap key is compared with the BradeLiaDimension of the view models
            // already in Rules. For every key without a match, its factory is invoked to make a
            // default rule. The query is deferred and runs in the loop below, before any of these
            // rules are added to Rules.
            var rules = DimensionExtensions.DimensionRuleMap
                .Keys.Where(x => !Rules.Any(y => x == y.BradeLiaDimension))
                .Select(x => DimensionExtensions.DimensionRuleMap[x]());

            List<IDimensionRule_ViewModel> view_rules = new List<IDimensionRule_ViewModel>();

            // Factory results that match none of these types are dropped and never reach Rules or
            // the settings.
            foreach (IDimensionRule dimensionRule in rules)
            {
                if (dimensionRule is DimensionRule_Angles)
                {
                    view_rules.Add(new DimensionRule_Angles_ViewModel(dimensionRule as DimensionRule_Angles));
                }
                else if (dimensionRule is DimensionRule_Rotations)
                {
                    view_rules.Add(new DimensionRule_Rotations_ViewModel(dimensionRule as DimensionRule_Rotations));
                }
                else if (dimensionRule is DimensionRule_GridToGrid)
                {
                    view_rules.Add(new DimensionRule_GridToGrid_ViewModel(dimensionRule as DimensionRule_GridToGrid));
                }
                else if (dimensionRule is DimensionRule_Layout)
                {
                    view_rules.Add(new DimensionRule_Layout_ViewModel(dimensionRule as DimensionRule_Layout));
                }
                else if (dimensionRule is DimensionRule_Straights)
                {
                    view_rules.Add(new DimensionRule_Straights_ViewModel(dimensionRule as DimensionRule_Straights));
                }
                else if (dimensionRule is DimensionRule_Hangers)
                {
                    view_rules.Add(new DimensionRule_Hangers_ViewModel(dimensionRule as DimensionRule_Hangers));
                }
                else if (dimensionRule is DimensionRule_Taps)
                {
                    view_rules.Add(new DimensionRule_Taps_ViewModel(dimensionRule as DimensionRule_Taps));
                }
                else if (dimensionRule is DimensionRule_Offsets)
                {
                    view_rules.Add(new DimensionRule_Offsets_ViewModel(dimensionRule as DimensionRule_Offsets));
                }
                else if (dimensionRule is DimensionRule_OLets)
                {
                    view_rules.Add(new DimensionRule_OLets_ViewModel(dimensionRule as DimensionRule_OLets));
                }
                else if (dimensionRule is DimensionRule_OverallRun)
                {
                    view_rules.Add(new DimensionRule_OverallRun_ViewModel(dimensionRule as DimensionRule_OverallRun));
                }
                else if (dimensionRule is DimensionRule_OverallEdgeToEdge)
                {
                    view_rules.Add(new DimensionRule_OverallEdgeToEdge_ViewModel(dimensionRule as DimensionRule_OverallEdgeToEdge));
                }
                else if (dimensionRule is DimensionRule_RollingOffsets)
                {
                    view_rules.Add(new DimensionRule_RollingOffsets_ViewModel(dimensionRule as DimensionRule_RollingOffsets));
                }
            }

            // The list is materialized here, so adding its items to Rules afterward cannot change
            // which rules it holds.
            return view_rules;
        }
        #endregion
    }
}
