/*
 * Wraps one Search for the rule editor, passing edits through to the model and raising change
 * notifications for bound properties. Criteria are exposed as SearchCriteria_ViewModel wrappers,
 * and adding one stamps it with the form's default filter type. Validation runs in two steps:
 * UpdateMissingData takes the parent's lists of names absent from the model, then
 * ComputeIsValidRule checks the criteria against them and sets IsValidRule, Status, StatusBrush
 * and WarningBoxHeight. Equality is by the view model's own ID, while IsEquivalentTo compares
 * model content.
 */
using BradeLia.Common.Enumerations;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace SelectAllLike.ViewModel
{
	public class Search_ViewModel : IViewModel, IBIMProSettingsRuleExpandable
		, ViewModel<Search>
	{
		public Search Settings { get; }
		public ISelectAllLike_FormData FormViewModel { get; }

		public Guid ID { get; set; } = Guid.NewGuid();

		#region Missing Model Data

		public List<string> MissingCategories { get; set; } = new List<string>();
		public List<string> MissingLevels { get; set; } = new List<string>();
		public List<string> MissingScopeBoxes { get; set; } = new List<string>();
		public List<string> MissingTrades { get; set; } = new List<string>();
		public List<string> MissingParameters { get; set; } = new List<string>();
		public List<string> MissingFabricationProperties { get; set; } = new List<string>();
		public List<string> MissingCustomDataProperties { get; set; } = new List<string>();


		public List<string> MissingHangerProperties { get; set; } = new List<string>();
		#endregion

		public Search_ViewModel(ISelectAllLike_FormData formViewModel, Search settingsDataModel)
		{
			// A null model is replaced by an empty Search so Settings is never null.
			settingsDataModel = settingsDataModel ?? new Search();
			FormViewModel = formViewModel;
			Settings = settingsDataModel;

			this.SearchCriteria = Settings.SearchCriteria.AsViewModelCollection(x => new SearchCriteria_ViewModel(formViewModel, x));


			this.SearchCriteria.CollectionChanged += SearchCriteria_CollectionChanged;
		}

		public ViewModelCollection<SearchCriteria_ViewModel, SearchCriteria> SearchCriteria { get; }

		private void SearchCriteria_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (e.Action == NotifyCollectionChangedAction.Add)
				foreach (var item in e.NewItems.OfType<SearchCriteria_ViewModel>())
				{
					// Only additions are touched; each new criterion starts at the form's default
					// filter type. Both display properties refresh on any change, since they
					// depend on the count or content.
					item.FilterType = FormViewModel.DefaultFilterType;
				}

			NotifyPropertyChanged(nameof(MatchTypeVisibility));
			NotifyPropertyChanged(nameof(SearchCriteriaDisplay));
		}
		#region Revit State Vars




		public string SearchName
		{
			get => Settings.SearchName;
			set
			{
				Settings.SearchName = value;
				NotifyPropertyChanged(nameof(SearchName));
			}
		}

		public bool IsSelected
		{
			get => Settings.IsSelected;
			set
			{
				Settings.IsSelected = value;
				NotifyPropertyChanged(nameof(IsSelected));
			}
		}

		/// <summary>
		/// Shown only with two or more criteria, when the AND/OR choice matters.
		/// </summary>
		public Visibility MatchTypeVisibility => this.SearchCriteria?.Count > 1 ? Visibility.Visible : Visibility.Collapsed;

		/// <summary>
		/// Inverse of MatchesAllCriteria with no storage of its own; setting it goes through
		/// MatchesAllCriteria's setter and its notifications.
		/// </summary>
		public bool MatchesAnyCriteria
		{
			get => !MatchesAllCriteria;
			set => MatchesAllCriteria = !value;
		}

		public bool MatchesAllCriteria
		{
			get => Settings.MatchesAllCriteria;
			set
			{
				Settings.MatchesAllCriteria = value;
				NotifyPropertyChanged(nameof(MatchesAllCriteria));
				NotifyPropertyChanged(nameof(MatchesAnyCriteria));
				NotifyPropertyChanged(nameof(CriteriaMatchTypeDisplay));
			}
		}


		public string SearchCriteriaDisplay
		{
			get
			{
				return Search_ViewModel.GetSearchCriteriaDisplay(Settings);
			}
		}
		
		/// <summary>
		/// Static so the text can be built from a bare model; one formatted line per criterion,
		/// joined by newlines, empty for no criteria.
		/// </summary>
		public static string GetSearchCriteriaDisplay(Search search)
		{
			return string.Join(Environment.NewLine, search.SearchCriteria.Select(x => SearchCriteria_ViewModel.GetFormattedCriteria(x)));
		}

		public Brush CriteriaMatchBrush => MatchesAnyCriteria ? Brushes.DarkGray : Brushes.Black;

		/// <summary>
		/// Empty for zero or one criterion, otherwise "AND" when all criteria must match and "OR"
		/// when any may.
		/// </summary>
		public string CriteriaMatchTypeDisplay => this.SearchCriteria.Count <= 1 ? String.Empty :
			MatchesAllCriteria ? "AND" : "OR";


		#endregion

		/// <summary>
		/// The clone wraps a content copy of the model, so it gets new IDs at both levels and
		/// starts in edit mode; its missing-data lists start empty.
		/// </summary>
		internal Search_ViewModel Clone()
		{
			Search_ViewModel clone = new Search_ViewModel(FormViewModel, this.Settings.Clone())
			{
				IsBeingEdited = true,
			};

			return clone;
		}

		public override bool Equals(object obj)
		{
			return
				obj is Search_ViewModel vm &&
				vm.ID == this.ID;
		}

		public bool IsEquivalentTo(Search_ViewModel other) => this.Settings.IsEquivalentTo(other.Settings);
		public bool IsEquivalentTo(Search other) => this.Settings.IsEquivalentTo(other);

		public override int GetHashCode()
		{
			return 1213502048 + ID.GetHashCode();
		}

		public bool IsValidRule
		{
			get => Settings.IsValidRule; 
			set
			{
				Settings.IsValidRule = value;
				NotifyPropertyChanged(nameof(IsValidRule));
			}
		}

		private string _status;
		private double _warningBoxHeight;
		private Brush _statusBrush;

		public string Status
		{
			get => _status; set
			{
				_status = value;
				NotifyPropertyChanged(nameof(Status));
			}
		}
		public double WarningBoxHeight
		{
			get => _warningBoxHeight;
			set
			{
				_warningBoxHeight = value;
				NotifyPropertyChanged(nameof(WarningBoxHeight));
			}
		}

		public Brush StatusBrush
		{
			get => _statusBrush;
			set
			{
				_statusBrush = value;
				NotifyPropertyChanged(nameof(StatusBrush));
			}
		}


		/// <summary>
		/// The warning look is set first and cleared only after every check passes, so any early
		/// return leaves a goldenrod box 22 high. Checks run in a fixed order and stop at the first
		/// failure, so Status names only the first failing filter type.
		/// </summary>
		public void ComputeIsValidRule()
		{
			this.IsValidRule = this.SearchCriteria
				.All(x => x.FilterType != SelectionFilterType.None);
			Status = IsValidRule ? "" : "Search contains invalid Filter Types (None)";

			this.StatusBrush = Brushes.Goldenrod;
			this.WarningBoxHeight = 22;
			if (!IsValidRule)
				return;

			if (!HasValidCriteria(SelectionFilterType.ByCategory, MissingCategories, "Categories"))
				return;
			if (!HasValidCriteria(SelectionFilterType.ByLevel, MissingLevels, "Levels"))
				return;
			if (!HasValidCriteria(SelectionFilterType.ByScopeBox, MissingScopeBoxes, "Scope Boxes"))
				return;
			if (!HasValidCriteria(SelectionFilterType.ByTrade, MissingTrades, "Trades"))
				return;
			if (!HasValidCriteria(SelectionFilterType.ByParameter, MissingParameters, "Parameters"))
				return;

			if (!HasValidCriteria(SelectionFilterType.ByFabPartProperties, MissingFabricationProperties, "Fabrication Properties"))
				return;

			if (!HasValidCriteria(SelectionFilterType.ByCustomData, MissingCustomDataProperties, "Custom Data Properties"))
				return;

			if (!HasValidCriteria(SelectionFilterType.ByHangerProperties, MissingHangerProperties, "Hanger Properties"))
				return;

			this.StatusBrush = Brushes.Black;
			this.WarningBoxHeight = 0;
		}


		private bool HasValidCriteria(SelectionFilterType filterType, List<string> missingValues, string filterTypeDescription)
		{
			var critiaTypes = this.SearchCriteria
				.Where(x => x.FilterType == filterType);

			if (critiaTypes.Any())
			{
				// Property-based filter types are checked by their property key, the others by the
				// display text of each selected value.
				var currentValues =
					filterType == SelectionFilterType.ByParameter ||
					filterType == SelectionFilterType.ByFabPartProperties ||
					filterType == SelectionFilterType.ByCustomData ||
					filterType == SelectionFilterType.ByHangerProperties
						? critiaTypes.Select(x => x.FilterTypeProperty.Key)
						: critiaTypes.SelectMany(x => x.SelectedValues.Select(y => y.DisplayValue));

				// AND fails if any checked value is missing; OR fails only when the missing count
				// equals the checked count. Example: OR with keys A and B and missing list [A]
				// gives 1 against 2, so it passes; under AND it fails.
				var missingValuesInSelection = currentValues.Intersect(missingValues)?.ToList();
				if (MatchesAllCriteria && missingValuesInSelection.Any()
					|| !MatchesAllCriteria && missingValuesInSelection.Count == currentValues.Count()
					)
				{
					// Clears IsValidRule even though the None check already passed.
					IsValidRule = false;
					Status = $"Selected \"{filterTypeDescription}\" are not in this model: ({string.Join(",", missingValuesInSelection)}).";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Assigns the parent's list objects, not copies, so validation reads whatever those lists
		/// hold at that time.
		/// </summary>
		public void UpdateMissingData(SelectAllLike_ViewModel searchData)
		{
			this.MissingCategories = searchData.MissingCategories;
			this.MissingLevels = searchData.MissingLevels;
			this.MissingScopeBoxes = searchData.MissingScopeBoxes;
			this.MissingTrades = searchData.MissingTrades;
			this.MissingParameters = searchData.MissingParameters;
			this.MissingFabricationProperties = searchData.MissingFabricationProperties;
			this.MissingCustomDataProperties = searchData.MissingCustomDataProperties;
			this.MissingHangerProperties = searchData.MissingHangerProperties;
		}





		#region IBIMProSettingsRuleExpandable
		System.Windows.Controls.UserControl IBIMProSettingsRuleExpandable.GetCollapsedCard()
				=> new View.Search_Collapsed();

		System.Windows.Controls.UserControl IBIMProSettingsRuleExpandable.GetExpandedCard()
				=> new View.Search_Expanded();

		/// <summary>
		/// Goes through Clone, so the copy also gets fresh IDs and IsBeingEdited set.
		/// </summary>
		IBIMProSettingsRuleBase ICloneable<IBIMProSettingsRuleBase>.Clone() => Clone();

		string IBIMProSettingsRuleBase.RuleName
		{
			get => this.SearchName;
			set => this.SearchName = value;
		}
		#endregion

		private bool isBeingEdited;
		public bool IsBeingEdited
		{
			get => isBeingEdited;
			set
			{
				isBeingEdited = value;
				NotifyPropertyChanged(nameof(IsBeingEdited));
			}
		}


		Search ViewModel<Search>.Model => this.Settings;
	}
}
