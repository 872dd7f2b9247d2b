/*
 * Builds the quick tag view model from a list of rules and validates each rule for display. The
 * constructor wraps every rule, fills in watched parameters from the model's parameters, validates
 * all rules, and hands the distinct searches to the search form data. QuickTagValidator checks a
 * rule in a fixed order and stops at the first problem. That problem is shown as a status message
 * with a colour, and validity is written back to the model rule; warning box height is 22 for a
 * failure and 0 for a pass.
 */
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Views;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.ViewModels;
using SelectAllLike.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Tags.Model;
using ViewFrames;

namespace Tags.UI.ViewModel
{
	/// <summary>
	/// Controls the Quick Tag VM
	/// </summary>
	public class QuickTag_ViewModel : IViewModel
	{
		internal ISelectAllLike_FormData SALFormData { get; set; }
		internal IQuickTagFormData QuickTagFormData { get; set; }
		internal IQuickTagInteractionController InteractionModel { get; }
		public ViewModelCollection<QuickTagRule_ViewModel, QuickTagRule> QuickTagRules { get; set; }

		public QuickTag_ViewModel(List<QuickTagRule> rules, IQuickTagInteractionController interactionController)
		{
			InteractionModel = interactionController;
			QuickTagFormData = interactionController.QuickTagFormData;
			SALFormData = interactionController.SALFormData;
			// Each model rule is wrapped in a QuickTagRule_ViewModel that shares the same
			// interaction controller.
			QuickTagRules = rules.AsViewModelCollection(x => new QuickTagRule_ViewModel(x, InteractionModel));

			// Parameters are resolved before validation, so ParameterExists checks the matched
			// model parameter.
			updateMissingQuickTagDataFromModel();
			// Searches are reduced with Distinct, which uses Search's equality, before they go to
			// the form data.
			var searches = rules?.Select(x => x.SALRule).Distinct().ToList() ?? new List<Search>();
			SALFormData.GetSettingsSearchCriteria(searches);


		}		

		private void updateMissingQuickTagDataFromModel()
		{
			// Only rules whose watched parameter has a blank Key are matched, by exact
			// PropertyName, against the model parameters. A rule without a match keeps its
			// parameter. The filtered list is copied before the loop assigns to it.
			foreach (var rule in QuickTagRules.Where(rule => rule.ParameterToWatchForChanges != null && string.IsNullOrWhiteSpace(rule.ParameterToWatchForChanges.Key)).ToList())
			{
				var modelParameter = QuickTagFormData.ModelParameters.FirstOrDefault(x => x.PropertyName.Equals(rule.ParameterToWatchForChanges.PropertyName));
				if (modelParameter != null)
				{
					rule.ParameterToWatchForChanges = modelParameter;
				}
			}

			// Every rule is validated afterwards, including rules not changed here.
			QuickTagRules.ToList().ForEach(rule => { rule.Validator.Validate(); });
		}
	}

	/// <summary>
	/// Validates a Quick Tag Rule
	/// </summary>
	public class QuickTagValidator : IViewModel
	{
		public QuickTagRule Model { get; set; }
		public IQuickTagFormData FormData { get; set; }
		/// <summary>
		/// Names of other rules, used for the duplicate check. It starts empty, so no name counts
		/// as a duplicate until the list is filled.
		/// </summary>
		public List<string> CurrentRules { get; set; } = new List<string>();

		public QuickTagValidator(QuickTagRule model, IQuickTagFormData formData)
		{
			Model = model;
			FormData = formData;
		}
		public bool IsValidRule
		{
			get => Model.IsValidRule;
			// Writes through to the model's IsValidRule and raises notification under this
			// property's name.
			set { NotifyPropertyChanged(() => Model.IsValidRule = value, nameof(IsValidRule)); }
		}

		public string Status { get => Get<string>(nameof(Status)); set => SetNotify(value); }
		public double WarningBoxHeight { get => Get<double>(nameof(WarningBoxHeight)); set => SetNotify(value); }
		public System.Windows.Media.Brush StatusBrush { get => Get<System.Windows.Media.Brush>(nameof(StatusBrush)); set => SetNotify(value); }

		public void Validate()
		{
			// Checks run in order. The first failure sets Status, a brush and IsValidRule false,
			// then returns with the box at this height. Only a full pass clears Status and sets
			// the height to 0.
			WarningBoxHeight = 22;
			if (string.IsNullOrEmpty(Model.RuleName))
			{
				Status = "Please set Rule Name.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			// The trimmed name is compared with List.Contains, so matching is exact and
			// case-sensitive. "Pipes " clashes with "Pipes" but not with "pipes".
			if (CurrentRules.Contains(Model.RuleName.Trim()))
			{
				Status = "Duplicate Rule Name. Please create a unique Rule Name";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			// A null SALRule or criteria list gives a null count, which fails both comparisons, so
			// these two checks let such a rule pass.
			if (Model.IsBySearch && Model?.SALRule?.SearchCriteria?.Count == 0)
			{
				Status = "Please add Search Criteria.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			if (Model.IsBySearch && Model?.SALRule?.SearchCriteria?.Count > 0 && !resolveSALRule(Model.SALRule))
			{
				Status = "Please set Search Criteria values.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}


			// Annotation groups are required only for rules that are not driven by a search.
			if (!Model.IsBySearch)
			{
				if (Model.AnnotationGroups == null || Model.AnnotationGroups.Count == 0)
				{
					Status = "An Annotation Group must be selected.";
					StatusBrush = System.Windows.Media.Brushes.Red;
					IsValidRule = false;
					return;
				}
			}

			if (string.IsNullOrEmpty(Model.TagName))
			{
				Status = "Please select a Tag";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			// A missing tag or watched parameter is flagged in dark goldenrod rather than red. A
			// null FormData also fails these checks.
			if (FormData?.TagExists(Model.TagName) != true)
			{
				Status = $"Selected tag ({Model.TagName}) does not exist in model.";
				StatusBrush = System.Windows.Media.Brushes.DarkGoldenrod;
				IsValidRule = false;
				return;
			}

			if (Model.AnnotationPlacementType == AnnotationPlacementType.None)
			{
				Status = "Please select a Placement Type.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			// AvoidOverlaps is the only placement that may leave the position at None.
			if (Model.AnnotationPlacementType != AnnotationPlacementType.AvoidOverlaps &&
				Model.AnnotationPositionType == AnnotationPositionType.None)
			{
				Status = "Please select a Position.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			// A watched parameter is required only when a search-driven rule tags on value change.
			// For a search-driven rule, a named parameter is checked for existence even with
			// TagOnValueChange off.
			if (Model.IsBySearch && Model.TagOnValueChange && Model.ParameterToWatchForChanges == null)
			{
				Status = "Please select a field to track for changes, or uncheck On Change In.";
				StatusBrush = System.Windows.Media.Brushes.Red;
				IsValidRule = false;
				return;
			}

			if (Model.IsBySearch)
			{
				if (Model?.ParameterToWatchForChanges?.PropertyName != null)
				{
					if (FormData?.ParameterExists(Model.ParameterToWatchForChanges) != true)
					{
						Status = $"Selected \"On Change In\" parameter ({Model.ParameterToWatchForChanges.PropertyName}) does not exist in model.";
						StatusBrush = System.Windows.Media.Brushes.DarkGoldenrod;
						IsValidRule = false;
						return;
					}
				}
			}


			Status = "";
			WarningBoxHeight = 0;
			IsValidRule = true;
		}

		/// <summary>
		/// Returns false if any text-entry criterion has blank text, or if any other criterion has
		/// an empty Values list. For example, one text criterion holding only spaces fails the rule
		/// even when every other criterion has values.
		/// </summary>
		private bool resolveSALRule(Search salRule)
		{
			bool isCriteriaValid = true;
			bool isSearchCriteriaFieldverint = true;
			bool isTextEntry = salRule.SearchCriteria.Where(x => x.IsTextEntry).Any(x => string.IsNullOrWhiteSpace(x.TextEntryValue));
			if (isTextEntry)
			{
				isCriteriaValid = false;
			}
			bool criteriaValue = salRule.SearchCriteria.Where(x => !x.IsTextEntry).Any(x => x.Values.Count == 0);
			if (criteriaValue)
			{
				isSearchCriteriaFieldverint = false;
			}

			return isCriteriaValid && isSearchCriteriaFieldverint;
		}
	}
}
