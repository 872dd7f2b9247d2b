/*
 * Presents one QuickTagRule to the settings UI: its properties read from and write to the wrapped
 * model and raise change notices, and the setters that bear on the rule's validity rerun the
 * QuickTagValidator, which holds the same model. The interaction controller given to the main
 * constructor supplies form data, tag names and the parameter list derived from the rule's search.
 * Derived values, such as the placement text and the watch list, are re-announced when the
 * properties they depend on change. Clone returns an independent copy with a new ID.
 */
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using Newtonsoft.Json;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Tags.Model;
using ViewFrames;

namespace Tags.UI.ViewModel
{
    public class QuickTagRule_ViewModel : IViewModel, ViewModel<QuickTagRule>, IBIMProSettingsRuleExpandable, ICloneable<IBIMProSettingsRuleBase>, IEditable
    {
        public QuickTagRule Model { get; set; }
        public IQuickTagFormData FormData { get; set; }
        public ISelectAllLike_FormData SALFormData { get; set; }

        internal IQuickTagInteractionController InteractionModel { get; }
        public QuickTagValidator Validator { get; set; }
        public ViewModelCollection<AnnotationGroup_ViewModel, AnnotationGroup> AnnotationGroups { get; set; }
        
        /// <summary>
        /// Sets nothing, so Model, Validator and the interaction controller stay null; properties
        /// and Validate can only be used once a model and validator are assigned.
        /// </summary>
        public QuickTagRule_ViewModel()
        { }

        public QuickTagRule_ViewModel(QuickTagRule rule, IQuickTagInteractionController interactionController)
        {
            // A null rule is replaced by a default QuickTagRule, so later property reads always
            // have a model.
            Model = rule ?? new QuickTagRule();
            FormData = interactionController.QuickTagFormData;
            SALFormData = interactionController.SALFormData;
            InteractionModel = interactionController;
            TagNames = interactionController.QuickTagFormData.ModelTags;
            // The validator gets this same Model instance, so values written through the setters
            // are what the next Validate call checks.
            Validator = new QuickTagValidator(Model, FormData);
            this.AnnotationGroups = Model.AnnotationGroups.AsViewModelCollection(x => new AnnotationGroup_ViewModel(x));

            // Adding or removing a group changes no property setter, so this handler is what
            // revalidates the rule in that case.
            AnnotationGroups.CollectionChanged += AnnotationGroup_CollectionChanged;

            // Validates once at construction, so a loaded rule shows its state before any edit.
            Validate();
        }

        #region Properties

        public bool HasExpandedCard { get; } = true;

        public Guid ID
        {
            get => Model.ID;
            set
            {
                NotifyPropertyChanged(() => Model.ID = value);
            }
        }

        public string RuleName
        {
            get => Model.RuleName;
            set
            {
                NotifyPropertyChanged(() => Model.RuleName = value);
                Validate();
            }
        }

        public bool IsSelected
        {
            get => Model.IsSelected;
            set
            {
                NotifyPropertyChanged(() => Model.IsSelected = value);
            }
        }

        public bool IsBySearch
        {
            get => Model.IsBySearch;
            set
            {
                NotifyPropertyChanged(() => Model.IsBySearch = value);
                Validate();
            }
        }

        public SelectAllLike.ViewModel.Search_ViewModel SALRule
        {
            // Each read builds a new Search_ViewModel over the same Model.SALRule, so edits made
            // through it change this rule's search; Clone copies the criteria for that reason.
            get => new SelectAllLike.ViewModel.Search_ViewModel(SALFormData, Model.SALRule);
            set
            {
                NotifyPropertyChanged(() => Model.SALRule = value?.Settings);
                Validate();
                // The watch list is derived from the search, so it is re-announced when the search
                // changes, but only while TagOnValueChange is on.
                if (this.TagOnValueChange) NotifyPropertyChanged(nameof(ParametersToWatchForChanges));
            }
        }

        public bool TagOnValueChange
        {
            get => Model.TagOnValueChange;
            set
            {
                NotifyPropertyChanged(() => Model.TagOnValueChange = value);
                Validate();
                // Re-announced on every toggle, both on and off, so bound lists refresh either
                // way.
                NotifyPropertyChanged(nameof(ParametersToWatchForChanges));
            }
        }

        public List<PropertyView> ParametersToWatchForChanges
        {
            // Computed anew on each read by the interaction controller from the current search
            // settings.
            get => InteractionModel.GetParametersBySearch(this.SALRule.Settings);
            set => SetNotify(value, propertyName: nameof(ParametersToWatchForChanges));
        }

        public PropertyView ParameterToWatchForChanges
        {
            get => Model.ParameterToWatchForChanges;
            set
            {
                NotifyPropertyChanged(() => Model.ParameterToWatchForChanges = value);
                Validate();
            }
        }

        public string TagName
        {
            get => Model.TagName;
            set
            {
                NotifyPropertyChanged(() => Model.TagName = value);
                Validate();
            }
        }

        public bool AddLeader
        {
            get => Model.AddLeader;
            set
            {
                NotifyPropertyChanged(() => Model.AddLeader = value);
            }
        }

        public bool AddLeaderElbow
        {
            get => Model.AddLeaderElbow;
            set
            {
                NotifyPropertyChanged(() => Model.AddLeaderElbow = value);
            }
        }

        public bool AddLeaderGap
        {
            get => Model.AddLeaderGap;
            set
            {
                NotifyPropertyChanged(() => Model.AddLeaderGap = value);
            }
        }

        public AnnotationPlacementType AnnotationPlacementType
        {
            get => Model.AnnotationPlacementType;
            set
            {
                NotifyPropertyChanged(() => Model.AnnotationPlacementType = value);

                // Both values are derived from the placement type, so they must be re-announced
                // here or bound text would stay stale.
                NotifyPropertyChanged(nameof(this.IsRelativePlacement));
                NotifyPropertyChanged(nameof(this.TagPlacementDisplay));

                Validate();
            }
        }

        public AnnotationPositionType AnnotationPositionType
        {
            get => Model.AnnotationPositionType;
            set
            {
                NotifyPropertyChanged(() => Model.AnnotationPositionType = value);
                Validate();
            }
        }

        public bool IsBeingEdited
        {
            // Kept in the view model's own store, not in the QuickTagRule model.
            get => Get<bool>();
            set => SetNotify(value);
        }

        #endregion

        private void AnnotationGroup_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            Validate();
        }

        public List<string> TagNames { get; }

        /// <summary>
        /// The enum member with value 0 is left out, and fresh wrappers are built on every read.
        /// </summary>
        public List<AnnotationGroup_ViewModel> AnnotationGroupOptions => EnumExtensions.GetEnumValues<AnnotationGroup>().Where(x => (int)x != 0).Select(x => new AnnotationGroup_ViewModel(x)).ToList();
        /// <summary>
        /// An empty collection shows "None"; otherwise the names are joined, so two groups read as
        /// "first, second".
        /// </summary>
        public string AnnotationGroupString => (AnnotationGroups.Any()) ? string.Join(", ", this.AnnotationGroups.Select(x => x.Name).ToList()) : "None";

        public Dictionary<AnnotationPlacementType, string> AnnotationPlacementOptions => EnumExtensions.GetEnumValues<AnnotationPlacementType>().Where(x => (int)x != 0).ToDictionary(x => x, x => x.GetDescription());

        public Dictionary<AnnotationPositionType, string> AnnotationPositionOptions => EnumExtensions.GetEnumValues<AnnotationPositionType>().Where(x => (int)x != 0).ToDictionary(x => x, x => x.GetDescription());

        // This section is to determine how the tag locations were assigned
        public bool IsRelativePlacement => this.AnnotationPlacementType != AnnotationPlacementType.AvoidOverlaps;
        /// <summary>
        /// With AvoidOverlaps the placement type's description is shown; any other placement shows
        /// the position type's description instead.
        /// </summary>
        public string TagPlacementDisplay => this.IsRelativePlacement ? this.AnnotationPositionType.GetDescription() : this.AnnotationPlacementType.GetDescription();

        /// <summary>
        /// The validator holds the model reference, so this call checks the model's current values.
        /// </summary>
        protected override void Validate() => Validator.Validate();

        /// <summary>
        /// Builds a new model and passes it through the main constructor, so the copy gets its own
        /// validator and group collection and is validated once; the watch parameter is cloned only
        /// when set, and the group list copies enum values.
        /// </summary>
        public QuickTagRule_ViewModel Clone()
        {
            // The copy gets a new ID so it is not confused with the source rule, and its search
            // holds copies of the source's criteria, so editing one rule's search leaves the other's.
            var vm = new QuickTagRule_ViewModel(new QuickTagRule
            {
                ID = Guid.NewGuid(),
                RuleName = RuleName,
                IsSelected = IsSelected,
                IsBySearch = IsBySearch,
                SALRule = new SelectAllLike.Model.Search { SearchCriteria = SALRule.SearchCriteria.Select(x => x.Settings.Clone()).ToList() },
                TagOnValueChange = this.TagOnValueChange,
                ParameterToWatchForChanges = this.ParameterToWatchForChanges?.ClonePropertyView(),
                TagName = TagName,
                AddLeader = AddLeader,
                AddLeaderElbow = AddLeaderElbow,
                AddLeaderGap = AddLeaderGap,
                AnnotationPlacementType = AnnotationPlacementType,
                AnnotationPositionType = AnnotationPositionType,
                AnnotationGroups = AnnotationGroups.Select(x => x.Model).ToList()
            }, InteractionModel);
            // The returned copy always starts out in the editing state.
            vm.IsBeingEdited = true;
            return vm;
        }

        /// <summary>
        /// The interface call returns the same copy as the public Clone.
        /// </summary>
        IBIMProSettingsRuleBase ICloneable<IBIMProSettingsRuleBase>.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// A new control is created on each call.
        /// </summary>
        UserControl IBIMProSettingsRuleExpandable.GetCollapsedCard()
        {
            return new QuickTagCollapsed();
        }

        /// <summary>
        /// A new control is created on each call.
        /// </summary>
        UserControl IBIMProSettingsRuleExpandable.GetExpandedCard()
        {
            return new QuickTagExpanded();
        }

        public void updateParameters(Search search)
        {
            // Nothing is returned or kept here; any effect comes from what ConvertFromSearch does
            // with the search and the interaction controller.
            ParametersFromSearchConverter converter = new ParametersFromSearchConverter();
            converter.ConvertFromSearch(search, InteractionModel);
        }
    }
}
