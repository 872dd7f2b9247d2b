/*
 * Wraps a spool sheet tag rule for editing, with each setter writing straight into the model
 * through NotifyPropertyChanged and, unlike the quick tag rule view model, running no validation.
 * The constructor takes the rule together with caller-supplied tag names and optional text note
 * type names, which are exposed read-only for the editor's choices. Annotation group edits flow
 * back into the model through the collection change handler.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Linq;
using Tags.Model;

namespace Tags.UI.ViewModel
{
    public class SpoolSheetTagRule_ViewModel : IViewModel, ViewModel<SpoolSheetTagRule>
    {
        public SpoolSheetTagRule Model { get; set; }

        public ViewModelCollection<AnnotationGroup_ViewModel, AnnotationGroup> AnnotationGroups { get; set; }
        public List<string> TagNames { get; }
        public List<string> TextNoteTypes { get; }


        public SpoolSheetTagRule_ViewModel()
        { }

        /// <summary>
        /// The rule must not be null, because the constructor reads Model.AnnotationGroups on it;
        /// when textNoteTypes is omitted, TextNoteTypes stays null.
        /// </summary>
        public SpoolSheetTagRule_ViewModel(SpoolSheetTagRule rule, List<string> tags, List<string> textNoteTypes = null)
        {
            Model = rule;
            TagNames = tags;
            TextNoteTypes = textNoteTypes;


            // When the rule has no annotation group list, AnnotationGroups stays null and no
            // change handler is attached.
            AnnotationGroups = Model.AnnotationGroups?.AsViewModelCollection(x => new AnnotationGroup_ViewModel(x));
            // The handler is attached only here, so a collection assigned later through the
            // AnnotationGroups setter is not watched and its edits do not reach the model.
            if (AnnotationGroups != null)
                AnnotationGroups.CollectionChanged += AnnotationGroup_CollectionChanged;
        }

        /// <summary>
        /// There is no setter, so the rule name cannot be changed through this view model.
        /// </summary>
        public string RuleName
        {
            get => Model.RuleName;
        }

        public string TagName
        {
            get => Model.TagName;
            set
            {
                NotifyPropertyChanged(() => Model.TagName = value);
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

        /// <summary>
        /// Numeric is stored as the inverse of AlphabeticalJointTags, so the two options can never
        /// both be true.
        /// </summary>
        public bool NumericJointTags
        {
            get => !Model.AlphabeticalJointTags;
            set
            {
                NotifyPropertyChanged(() => Model.AlphabeticalJointTags = !value);
            }
        }

        /// <summary>
        /// Both joint-tag properties read the same model flag; for example, setting this to true
        /// makes NumericJointTags read false.
        /// </summary>
        public bool AlphabeticalJointTags
        {
            get => Model.AlphabeticalJointTags;
            set
            {
                NotifyPropertyChanged(() => Model.AlphabeticalJointTags = value);
            }
        }

        public bool UniqueJointTags
        {
            get => Model.UniqueJointTags;
            set
            {
                NotifyPropertyChanged(() => Model.UniqueJointTags = value);
            }
        }

        #region UnitNote

        public string TextNoteTypeName
        {
            get => Model.TextNoteTypeName;
            set
            {
                NotifyPropertyChanged(() => Model.TextNoteTypeName = value);
            }
        }

        public string Prefix
        {
            get => Model.Prefix;
            set
            {
                NotifyPropertyChanged(() => Model.Prefix = value);
            }
        }

        public string Suffix
        {
            get => Model.Suffix;
            set
            {
                NotifyPropertyChanged(() => Model.Suffix = value);
            }
        }

        #endregion

        /// <summary>
        /// Every change to the collection replaces the model's list with a fresh snapshot of the
        /// current groups.
        /// </summary>
        private void AnnotationGroup_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // The sender is the AnnotationGroups collection that the constructor subscribed to.
            var collection = sender as ViewModelCollection<AnnotationGroup_ViewModel, AnnotationGroup>;

            // Example: a collection holding the view models for groups A and B yields the list [A,
            // B], in the collection's order.
            var annoList = collection.Select(x => x.Model).ToList();

            // The change is raised through NotifyPropertyChanged, so bindings on the model's group
            // list refresh after every add or remove.
            NotifyPropertyChanged(() => Model.AnnotationGroups = annoList);
        }

        /// <summary>
        /// Enum value 0 is left out of the choices; a new list of view models is built on every
        /// read.
        /// </summary>
        public List<AnnotationGroup_ViewModel> AnnotationGroupOptions => EnumExtensions.GetEnumValues<AnnotationGroup>().Where(x => (int)x != 0).Select(x => new AnnotationGroup_ViewModel(x)).ToList();
    }
}
