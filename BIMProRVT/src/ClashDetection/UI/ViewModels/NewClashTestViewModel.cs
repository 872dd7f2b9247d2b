/*
 * Backs the form that creates or edits a clash test: two category lists (A and B), each shown
 * through a grouped and filtered collection view with a group filter and summary title, two
 * severity thresholds, and a list of Revit models with a three-state include-linked switch.
 * Derived classes fill the categories and models through ReadCategories and ReadRevitModels.
 * Selections live on the child view models, so the public SelectionChanged methods are how this
 * class refreshes counts, titles, filters and the linked switch. Each change that can affect
 * validity ends in ValidateData, which rebuilds ErrorMessage and raises IsValid; rules can also be
 * saved to and loaded from JSON.
 */
using ClashDetection.UI.Models;
using ClashDetection.UI.Utils;
using EvteRex.Commands;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.ViewModels;
using ZalraVel.ImportExportUtilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Data;
using System.Windows.Input;

namespace ClashDetection.UI.ViewModels
{
    public abstract class NewClashTestViewModel : IViewModel
    {
        /// <summary>
        /// Group-filter titles for no selected group and for two or more; a single selected group
        /// shows its own name.
        /// </summary>
        private const string NoneCategoryGroupsTitle = "<None>";
        private const string MultipleCategoryGroupsTitle = "<Multiple>";

        /// <summary>
        /// Icon glyphs offered for a test; the first entry is the default and the fallback when an
        /// edited test's icon is not in the list.
        /// </summary>
        private static readonly List<string> supportedIconSymbol =
            new List<string>
            {
                 "\uE71E",
                 "\uE708",
                 "\uE70F",
                 "\uE713",
                 "\uE72E",
                 "\uE734",
                 "\uE754",
                 "\uE789",
                 "\uE7DE",
                 "\uE80A",
                 "\uE80F",
                 "\uE81E",
                 "\uE877",
                 "\uE8AE",
                 "\uE8BE",
                 "\uE90F",
                 "\uE945",
                 "\uE958",
                 "\uE9CA",
                 "\uE9E9",
                 "\uE9F5",
                 "\uEA80",
                 "\uEBD2",
                 "\uEC7A",
                 "\uECAD",
                 "\uECC6",
                 "\uEE94",
                 "\uF10E",
                 "\uF573",
                 "\uF57C"
            };

        #region Properties

        public bool IsEditMode { get => Get(nameof(IsEditMode), defaultValue: false); set => SetNotify(value); }
        /// <summary>
        /// Each name change revalidates, so an empty or whitespace name shows its error at once.
        /// </summary>
        public string Name { get => Get<string>(nameof(Name)); set { SetNotify(value); ValidateData(); } }

        public IEnumerable<string> SupportedIconSymbol => supportedIconSymbol;
        public string IconSymbol { get => Get<string>(nameof(IconSymbol)); set => SetNotify(value); }

        /// <summary>
        /// Each new search text reruns the view's filter through Refresh.
        /// </summary>
        public string SourceCategoriesSearchText
        {
            get => Get<string>(nameof(SourceCategoriesSearchText));
            set
            {
                SetNotify(value);
                SourceCategoriesView?.Refresh();
            }
        }
        public ObservableCollection<ClashElementCategoryViewModel> SourceCategories { get; private set; }
        public ICollectionView SourceCategoriesView { get; private set; }
        /// <summary>
        /// Computed on each read from the IsSelected flags, so the count reaches the UI only when
        /// CategoriesSelectionChanged raises its change.
        /// </summary>
        public IEnumerable<ClashElementCategoryViewModel> SelectedSourceCategories => SourceCategories.Where(c => c.IsSelected);
        public int SelectedSourceCategoriesCount => SelectedSourceCategories.Count();

        public ICollection<ClashCategoryGroupViewModel> SourceCategoryGroups { get; private set; }
        public string SourceCategoryGroupsTitle { get => Get<string>(nameof(SourceCategoryGroupsTitle)); set => SetNotify(value); }

        public string TargetCategoriesSearchText
        {
            get => Get<string>(nameof(TargetCategoriesSearchText));
            set
            {
                SetNotify(value);
                TargetCategoriesView?.Refresh();
            }
        }
        public ObservableCollection<ClashElementCategoryViewModel> TargetCategories { get; private set; }
        public ICollectionView TargetCategoriesView { get; private set; }
        public IEnumerable<ClashElementCategoryViewModel> SelectedTargetCategories => TargetCategories.Where(c => c.IsSelected);
        public int SelectedTargetCategoriesCount => SelectedTargetCategories.Count();

        public ICollection<ClashCategoryGroupViewModel> TargetCategoryGroups { get; private set; }
        public string TargetCategoryGroupsTitle { get => Get<string>(nameof(TargetCategoryGroupsTitle)); set => SetNotify(value); }

        public Length CriticalSeverity { get => Get<Length>(nameof(CriticalSeverity)); set { SetNotify(value); ValidateData(); } }
        public Length MinorSeverity { get => Get<Length>(nameof(MinorSeverity)); set { SetNotify(value); ValidateData(); } }

        /// <summary>
        /// Null means some but not all linked models are selected. Setting true or false selects or
        /// clears every linked model, null leaves them as they are, and an unchanged value returns
        /// early without touching any model.
        /// </summary>
        public bool? IncludeLinkedModels
        {
            get => Get<bool?>(nameof(IncludeLinkedModels));
            set
            {
                if (IncludeLinkedModels == value)
                    return;

                SetNotify(value);

                foreach (ClashDocumentViewModel revitModel in RevitModels)
                {
                    if (value.HasValue && revitModel.IsLinkedModel)
                    {
                        revitModel.IsSelected = value.Value;
                    }
                }
            }
        }
        public ObservableCollection<ClashDocumentViewModel> RevitModels { get; private set; }
        public IEnumerable<ClashDocumentViewModel> SelectedRevitModels => RevitModels.Where(c => c.IsSelected);

        public string ErrorMessage { get => Get<string>(nameof(ErrorMessage)); set => SetNotify(value); }
        /// <summary>
        /// Reflects the last ValidateData run, and its change notice comes only from ValidateData.
        /// </summary>
        public bool IsValid => isValid;

        private readonly StringBuilder errorBuilder = new StringBuilder();
        private bool isValid = true;

        public ICommand SelectAllSourceCategoriesCommand { get; private set; }
        public ICommand SelectAllTargetCategoriesCommand { get; private set; }
        public ICommand ImportClashRulesCommand { get; private set; }
        public ICommand ExportClashRulesCommand { get; private set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Order matters: ValidateData reads SourceCategories, TargetCategories and RevitModels,
        /// and the severity setters call it, so those collections are created before the severities
        /// are set. ReadCategories and ReadRevitModels are abstract calls made from this base
        /// constructor, so overrides run before any derived constructor body.
        /// </summary>
        public NewClashTestViewModel()
        {
            SourceCategoryGroups = new List<ClashCategoryGroupViewModel>();
            TargetCategoryGroups = new List<ClashCategoryGroupViewModel>();

            // One group view model per enum value on each side; the two sides get separate
            // instances so their filters stay independent.
            foreach (ClashCategoryGroup group in Enum.GetValues(typeof(ClashCategoryGroup)))
            {
                SourceCategoryGroups.Add(new ClashCategoryGroupViewModel(group));
                TargetCategoryGroups.Add(new ClashCategoryGroupViewModel(group));
            }

            SourceCategoryGroupsTitle = MultipleCategoryGroupsTitle;
            TargetCategoryGroupsTitle = MultipleCategoryGroupsTitle;

            SourceCategories = new ObservableCollection<ClashElementCategoryViewModel>();
            SourceCategoriesView = CollectionViewSource.GetDefaultView(SourceCategories);
            SourceCategoriesView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ClashElementCategoryViewModel.Group)));
            // An item passes only if its name contains the search text and it belongs to a
            // selected group; an item that is not a category is always shown.
            SourceCategoriesView.Filter = viewItem =>
            {
                if (viewItem is not ClashElementCategoryViewModel categoryViewModel)
                    return true;

                bool matchSearch = CategoryMatchSearch(categoryViewModel, SourceCategoriesSearchText);
                if (!matchSearch)
                    return false;

                return CategoryMatchFilters(categoryViewModel, SourceCategoryGroups);
            };

            TargetCategories = new ObservableCollection<ClashElementCategoryViewModel>();
            TargetCategoriesView = CollectionViewSource.GetDefaultView(TargetCategories);
            TargetCategoriesView.GroupDescriptions.Add(new PropertyGroupDescription(nameof(ClashElementCategoryViewModel.Group)));
            TargetCategoriesView.Filter = viewItem =>
            {
                if (viewItem is not ClashElementCategoryViewModel categoryViewModel)
                    return true;

                bool matchSearch = CategoryMatchSearch(categoryViewModel, TargetCategoriesSearchText);
                if (!matchSearch)
                    return false;

                return CategoryMatchFilters(categoryViewModel, TargetCategoryGroups);
            };

            RevitModels = new ObservableCollection<ClashDocumentViewModel>();

            SelectAllSourceCategoriesCommand = new Command(_ => SelectDeselectCategories(SourceCategoriesView));
            SelectAllTargetCategoriesCommand = new Command(_ => SelectDeselectCategories(TargetCategoriesView));

            ImportClashRulesCommand = new Command(_ => ImportClashRules());
            ExportClashRulesCommand = new Command(_ => ExportClashRules());

            IconSymbol = SupportedIconSymbol.First();

            ReadCategories();

            #region Default values for tolerance

            CriticalSeverity = Length.Zero;
            MinorSeverity = new Length(1, LengthUnits.FractionalFootInches);

            #endregion

            ReadRevitModels();

            // Setting the switch to true selects every linked model read above.
            IncludeLinkedModels = true;

            ValidateData();
        }

        /// <summary>
        /// Runs the default constructor first, then replaces its defaults with the stored test's
        /// values.
        /// </summary>
        public NewClashTestViewModel(string iconSymbol, string name, Length criticalSeverity, Length minorSeverity, IEnumerable<string> modelUniqueIds)
            : this()
        {
            IsEditMode = true;

            // An icon not found in the supported list falls back to the first one.
            IconSymbol = SupportedIconSymbol.FirstOrDefault(s => string.Equals(s, iconSymbol)) ?? SupportedIconSymbol.First();

            Name = name;

            CriticalSeverity = criticalSeverity.Clone();
            MinorSeverity = minorSeverity.Clone();

            // Selects exactly the models whose UniqueId is among the stored ids and clears the
            // rest; ModelsSelectionChanged then recomputes the linked switch from that selection.
            RevitModels.ForEach(c => c.IsSelected = modelUniqueIds.Any(id => string.Equals(c.UniqueId, id)));

            ModelsSelectionChanged();
        }

        #endregion Constructors}}

        #region Read_Categories_And_Revit_Models_Architecture_Methods

        protected abstract void ReadCategories();
        protected abstract void ReadRevitModels();

        #endregion

        #region Validate_Data

        /// <remarks>
        /// Normally we would not declare private methods in the middle of a public section, but since they are in fact closely related to each other we decided
        /// that having them grouped would make it easier to discover the interactions between these methods rather than having them spread over other declarations.
        /// </remarks>

        public void SourceCategoryGroupsSelectionChanged()
        {
            // Group selection changes the title and which categories pass the view filter, so the
            // view is refreshed before revalidating.
            SourceCategoryGroupsTitle = CategoryGroupsSelectionChanged(SourceCategoryGroups);

            SourceCategoriesView.Refresh();
            ValidateData();
        }

        public void TargetCategoryGroupsSelectionChanged()
        {
            TargetCategoryGroupsTitle = CategoryGroupsSelectionChanged(TargetCategoryGroups);

            TargetCategoriesView.Refresh();
            ValidateData();
        }

        /// <summary>
        /// Works only on the items the view currently shows after search and group filtering. If
        /// any shown item is unselected, all shown items get selected, otherwise all get cleared.
        /// Example: 3 shown and 2 selected gives 2 &lt; 3, so all 3 are selected; an empty view
        /// changes nothing.
        /// </summary>
        private void SelectDeselectCategories(ICollectionView categoriesView)
        {
            IEnumerable<ClashElementCategoryViewModel> categoryViews = categoriesView.OfType<ClashElementCategoryViewModel>();

            int selectedCategories = categoryViews.Where(c => c.IsSelected).Count();

            bool isSelected = selectedCategories < categoryViews.Count();

            foreach (ClashElementCategoryViewModel c in categoryViews)
            {
                c.IsSelected = isSelected;
            }

            CategoriesSelectionChanged();
        }

        /// <summary>
        /// The selected counts are computed properties, so their changes are raised here by name
        /// before revalidating.
        /// </summary>
        public void CategoriesSelectionChanged()
        {
            NotifyPropertyChanged(nameof(SelectedSourceCategoriesCount));
            NotifyPropertyChanged(nameof(SelectedTargetCategoriesCount));

            ValidateData();
        }

        /// <summary>
        /// Derives the switch value from the linked models. Example: 2 of 3 linked selected gives
        /// null; 0 of 3, or no linked models at all, gives false; 3 of 3 gives true. Setting the
        /// switch this way leaves every model's selection as it was, because true or false here
        /// already matches the linked models.
        /// </summary>
        public void ModelsSelectionChanged()
        {
            int totalLinkedModels = RevitModels.Where(m => m.IsLinkedModel).Count();

            int includedLinkedModels = RevitModels.Where(m => m.IsLinkedModel && m.IsSelected).Count();

            if (includedLinkedModels == 0)
            {
                IncludeLinkedModels = false;
            }
            else if (includedLinkedModels == totalLinkedModels)
            {
                IncludeLinkedModels = true;
            }
            else
            {
                IncludeLinkedModels = null;
            }

            ValidateData();
        }

        /// <summary>
        /// Runs every check instead of stopping at the first failure, so ErrorMessage lists each
        /// problem on its own line; TrimEnd drops the final line break.
        /// </summary>
        public void ValidateData()
        {
            isValid = true;

            errorBuilder.Clear();

            if (string.IsNullOrWhiteSpace(Name))
            {
                isValid = false;

                errorBuilder.AppendLine("Please provide a correct tab name.");
            }

            bool categoriesSelected = SourceCategories.Any(c => c.IsSelected) && TargetCategories.Any(c => c.IsSelected);
            if (!categoriesSelected)
            {
                isValid = false;

                errorBuilder.AppendLine("Please select at least one category for both Category A and Category B.");
            }

            // A null threshold also fails, because null?.IsValid is null and not true.
            if (CriticalSeverity?.IsValid != true || MinorSeverity?.IsValid != true)
            {
                isValid = false;

                errorBuilder.AppendLine("Please provide a correct tolerance values.");
            }

            bool modelsSelected = RevitModels.Any(c => c.IsSelected);
            if (!modelsSelected)
            {
                isValid = false;

                errorBuilder.AppendLine("Please select at least one Revit model.");
            }

            ErrorMessage = errorBuilder.ToString().TrimEnd();
            NotifyPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Returns the filter title: no selected group gives NoneCategoryGroupsTitle, one gives
        /// that group's name, and more give MultipleCategoryGroupsTitle.
        /// </summary>
        private string CategoryGroupsSelectionChanged(IEnumerable<ClashCategoryGroupViewModel> categoryGroups)
        {
            IEnumerable<ClashCategoryGroupViewModel> selectedGroups = categoryGroups.Where(g => g.IsSelected);

            int numSelectedGroups = selectedGroups.Count();

            if (numSelectedGroups == 0)
            {
                return NoneCategoryGroupsTitle;
            }

            if (numSelectedGroups == 1)
            {
                return selectedGroups.First().GroupName;
            }

            return MultipleCategoryGroupsTitle;
        }

        private bool CategoryMatchSearch(ClashElementCategoryViewModel categoryViewModel, string searchText)
        {
            // Null or empty search text matches every category.
            if (string.IsNullOrEmpty(searchText))
                return true;

            return categoryViewModel.Name.Contains(searchText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// With no group list every category passes; with groups present only categories in a
        /// selected group pass, so clearing all groups hides every category.
        /// </summary>
        private bool CategoryMatchFilters(ClashElementCategoryViewModel categoryViewModel, IEnumerable<ClashCategoryGroupViewModel> categoryGroups)
        {
            if (categoryGroups == null || !categoryGroups.Any())
                return true;

            return categoryGroups.Any(g => g.IsSelected && g.Group == categoryViewModel.Group);
        }

        #endregion

        #region Import_Export_Methods

        /// <summary>
        /// Stores categories by Id; a mixed linked-model switch (null) is saved as false by
        /// GetValueOrDefault.
        /// </summary>
        private void ExportClashRules()
        {
            ClashRulesDataModel clashRules = new ClashRulesDataModel
            {
                SelectedSourceCategoriesIds = SelectedSourceCategories.Select(ssc => ssc.Id).ToList(),
                SelectedTargetCategoriesIds = SelectedTargetCategories.Select(stc => stc.Id).ToList(),
                CriticalSeverity = CriticalSeverity.Clone(),
                MinorSeverity = MinorSeverity.Clone(),
                IncludeLinkedModels = IncludeLinkedModels.GetValueOrDefault()
            };

            JsonImportExport.Export(clashRules);
        }

        /// <summary>
        /// A null result ends the import with nothing changed. Categories are selected by Id
        /// membership, so categories whose ids are absent from the file are cleared and unknown ids
        /// are ignored; the severity setters revalidate, and the bool switch selects or clears
        /// every linked model.
        /// </summary>
        private void ImportClashRules()
        {
            ClashRulesDataModel clashRules = JsonImportExport.Import<ClashRulesDataModel>();

            if (clashRules == null)
                return;

            SourceCategories.ForEach(sc => sc.IsSelected = clashRules.SelectedSourceCategoriesIds.Contains(sc.Id));
            TargetCategories.ForEach(tc => tc.IsSelected = clashRules.SelectedTargetCategoriesIds.Contains(tc.Id));

            CriticalSeverity = clashRules.CriticalSeverity;
            MinorSeverity = clashRules.MinorSeverity;

            IncludeLinkedModels = clashRules.IncludeLinkedModels;
        }

        #endregion
    }
}
