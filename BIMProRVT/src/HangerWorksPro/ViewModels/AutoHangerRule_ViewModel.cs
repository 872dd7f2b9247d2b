/*
 * Binds one auto-hanger rule's settings to the rule editor cards. Simple properties read and write
 * AutoHangerRule_Settings directly and raise change notification. The nested view models for
 * search, hanger rule and hanger selection are rebuilt from the settings on every get, and their
 * setters store the child's settings back. The form data objects are shared with clones and
 * children rather than copied. WhenToRunDisplay turns the search criteria into a readable summary.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using HangerWorksPro.UI;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System.Linq;
using System.Windows.Controls;

using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;

namespace HangerWorksPro.ViewModels
{
    public class AutoHangerRule_ViewModel : IViewModel, ViewModel<AutoHangerRule_Settings>, IBIMProSettingsRuleExpandable
    {
        internal AutoHangerRule_Settings Settings { get; set; }

        public ISelectAllLike_FormData SelectAllLikeFormData { get; set; }
        public HangerRuleFormData      HangerFormData        { get; set; }

        public HangerSelection_ViewModel HangerSelection_ViewModel
        {
            // Each read builds a new view model, so any state kept only on a returned instance is
            // lost on the next get.
            get  => new HangerSelection_ViewModel( this.Settings.HangerRule.HangerSelection, this.HangerFormData.HangerSelectionFormData );
            set  => this.Settings.HangerRule.HangerSelection = value.Settings;
        }

        public AutoHangerRule_ViewModel( AutoHangerRule_Settings settings, HangerRuleFormData hangerFormData, ISelectAllLike_FormData selectAllLikeFormData )
        {
            // A null settings argument yields a fresh default rule, so later members can
            // dereference Settings.
            settings = settings ?? new AutoHangerRule_Settings();
            this.Settings = settings;

            this.HangerFormData        = hangerFormData;
            this.SelectAllLikeFormData = selectAllLikeFormData;
            // This assignment goes through the SelectAllLikeRule setter, which stores the new view
            // model's settings back into Settings.SelectAllLikeRule.
            this.SelectAllLikeRule     = new Search_ViewModel( this.SelectAllLikeFormData, this.Settings.SelectAllLikeRule );
        }


        public string RuleName
        {
            get => this.Settings.Name;
            set => this.NotifyPropertyChanged( () => this.Settings.Name = value );
        }
        public bool FilterBySearch
        {
            get => this.Settings.FilterBySearch;
            set
            {
                this.NotifyPropertyChanged( () => this.Settings.FilterBySearch = value );
                // WhenToRunDisplay depends on FilterBySearch, so its binding is told to refresh as
                // well.
                this.NotifyPropertyChanged( "WhenToRunDisplay" );
            }
        }
        public bool IsSelected
        {
            get => this.Settings.IsSelected;
            set => this.NotifyPropertyChanged( () => this.Settings.IsSelected = value );
        }

        /// <summary>
        /// Editing state lives on the view model rather than in Settings, so a view model made by
        /// Clone starts without it.
        /// </summary>
        public bool IsBeingEdited { get => this.Get<bool>(); set => this.SetNotify( value ); }


        // IBIMProSettingsRuleExpandable
        public bool HasExpandedCard { get; } = true;
        public AutoHangerRule_Settings Model => this.Settings;
        public UserControl GetCollapsedCard() => new AutoHanger_CollapsedCard();
        public UserControl GetExpandedCard() => new AutoHanger_ExpandedCard();
        /// <summary>
        /// The settings are cloned, but both form data objects are passed as they are, so the copy
        /// shares them with the original.
        /// </summary>
        public IBIMProSettingsRuleBase Clone() => new AutoHangerRule_ViewModel( this.Settings.Clone(), this.HangerFormData, this.SelectAllLikeFormData );

        public Search_ViewModel SelectAllLikeRule { get => new Search_ViewModel( this.SelectAllLikeFormData, this.Settings.SelectAllLikeRule ); set => this.Settings.SelectAllLikeRule = value?.Settings; }

        public HangerRule_ViewModel HangerRule { get => new HangerRule_ViewModel( this.Settings.HangerRule, this.HangerFormData ); set => this.Settings.HangerRule = value?.Settings; }

        public string WhenToRunDisplay => this.getRunsWhenDisplay();

        string getRunsWhenDisplay()
        {
            if( !this.FilterBySearch ) return "<No Filter Criteria>";

            var join_criteria = this.SelectAllLikeRule.MatchesAllCriteria ? "and" : "or";

            // With criteria A and B and MatchesAllCriteria true, the result is When A and,
            // followed by B on the next line; with no criteria the result is just When followed by
            // a space.
            return "When " + string.Join( " " + join_criteria + "\n", this.SelectAllLikeRule.SearchCriteria.Select( x => x.FormattedCriteria ) );
        }
    }
}
