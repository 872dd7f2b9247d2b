/*
 * Top-level view model for the saved searches: it wraps each stored Search in a Search_ViewModel,
 * tracks which rules are selected and exposes the union or intersection choice. Through
 * ISAL_SearcherQuery it hands on only the selected searches and the union flag.
 */
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike.ViewModel
{
	public class SelectAllLike_ViewModel : IViewModel, ISAL_SearcherQuery
	{
		public SettingsXML<SelectAllLikeSettings> SAL_Settings { get; }
		public SelectAllLikeSettings Settings => SAL_Settings.XMLSettings;

		public List<string> MissingCategories { get; set; } = new List<string>();
		public List<string> MissingLevels { get; set; } = new List<string>();
		public List<string> MissingScopeBoxes { get; set; } = new List<string>();
		public List<string> MissingTrades { get; set; } = new List<string>();
		public List<string> MissingParameters { get; set; } = new List<string>();
		public List<string> MissingFabricationProperties { get; set; } = new List<string>();
		public List<string> MissingCustomDataProperties { get; set; } = new List<string>();
		public List<string> MissingHangerProperties { get; set; } = new List<string>();
		
		public ISelectAllLike_FormData FormData { get; set; }

		/// <summary>
		/// Constructor
		/// </summary>
		public SelectAllLike_ViewModel(SettingsXML<SelectAllLikeSettings> salSettings, ISelectAllLike_FormData revitSelectionManager)
		{
			SAL_Settings = salSettings;
			FormData = revitSelectionManager;

			// Each wrapper writes through to its Search object from the settings list.
			this.Searches = Settings.Searches.AsViewModelCollection(x => new Search_ViewModel(FormData, x));


			revitSelectionManager.GetSettingsSearchCriteria(Searches.ModelCollection.ToList());

			// Each view model takes this object's missing-data lists before validating, since
			// ComputeIsValidRule reads them; null entries are skipped.
			foreach (var vm in Searches.Where(x => x != null))
			{
				vm.UpdateMissingData(this);
				vm.ComputeIsValidRule();
			}

			// Collection changes refresh the two selection flags below.
			Searches.AddPropertyChangedEvent(OnSearchesCollectionChanged);
		}

		private void OnSearchesCollectionChanged()
		{
			NotifyPropertyChanged(nameof(MultipleRulesSelected));
			NotifyPropertyChanged(nameof(AnyRulesSelected));
		}

		#region Selected Search 

		/// <summary>
		/// Returns true when at least two rules are selected.
		/// </summary>
		public bool MultipleRulesSelected => Searches?.ModelCollection?.Where(x => x?.IsSelected ?? false).Count() > 1;
		/// <summary>
		/// True when at least one rule is selected; false when the collection or its model list is
		/// null.
		/// </summary>
		public bool AnyRulesSelected => Searches?.ModelCollection?.Any(x => x?.IsSelected ?? false) ?? false;
		
		public ViewModelCollection<Search_ViewModel, Search> Searches { get; }

		/// <summary>
		/// First selected search in list order, or null when none is selected.
		/// </summary>
		public Search SelectedSearch => Searches.ModelCollection.FirstOrDefault(x => x.IsSelected);

		#endregion

		#region Search Result Logic

		public bool UnionResults
		{
			get => Settings.UnionResults;
			set
			{
				// Besides the flag, both brushes and IntersectResults are refreshed, since all
				// three derive from it.
				NotifyPropertyChanged
				(() => Settings.UnionResults = value, nameof(UnionResults));

				NotifyPropertyChanged(nameof(MatchesAllBrush));
				NotifyPropertyChanged(nameof(MatchesAnyBrush));
				NotifyPropertyChanged(nameof(IntersectResults));
			}
		}

		/// <summary>
		/// Inverse of UnionResults with no storage of its own.
		/// </summary>
		public bool IntersectResults
		{
			get => !UnionResults;
			set => UnionResults = !value;
		}

		public System.Windows.Media.SolidColorBrush MatchesAnyBrush
			=> UnionResults ? System.Windows.Media.Brushes.LightBlue : System.Windows.Media.Brushes.Transparent;

		public System.Windows.Media.SolidColorBrush MatchesAllBrush
			=> UnionResults ? System.Windows.Media.Brushes.Transparent : System.Windows.Media.Brushes.LightBlue;

		#endregion


		bool ISAL_SearcherQuery.UnionResults => UnionResults;

		/// <summary>
		/// Only selected searches are exposed; unselected rules stay stored but are not passed on.
		/// </summary>
		IEnumerable<Search> ISAL_SearcherQuery.Searches => Searches.ModelCollection.Where(x => x.IsSelected);
	}
}
