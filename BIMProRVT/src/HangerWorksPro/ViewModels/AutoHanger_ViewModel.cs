/*
 * Backs the list of auto-hanger rules saved in XML settings. The constructor builds shared form
 * data, registers every hanger already chosen by a saved rule, and then wraps each rule's settings
 * in an AutoHangerRule_ViewModel that shares that form data. AddSettingsItem appends a new rule
 * under a name not yet used.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using BradeLia.XMLSettings;
using SelectAllLike.Model;
using System.Data;
using System.Diagnostics.Eventing.Reader;
using System.Linq;

namespace HangerWorksPro.ViewModels
{
    public class AutoHanger_ViewModel : IViewModel, IBIMProSettingsListBoxOperator
    {
        internal SettingsXML<AutoHangerSettings> Settings { get; set; }
        
        internal HangerRuleFormData   HangerFormData { get; }
        private  ISelectAllLike_FormData SelectAllLikeFormData { get; }
        
        public ViewModelCollection<AutoHangerRule_ViewModel, AutoHangerRule_Settings> Rules { get; }

        public AutoHanger_ViewModel( SettingsXML<AutoHangerSettings> settings, IHangerFormData formData, ISelectAllLike_FormData selectAllLikeFormData )
        {
            this.Settings = settings;


            this.HangerFormData        = new HangerRuleFormData( formData, true );
            // This runs before Rules is built, so hangers saved in rules are already known to the
            // form data the rule view models receive; rules with no hanger are skipped, and a null
            // Settings, XMLSettings or Rules skips the whole chain.
            this.Settings?.XMLSettings?.Rules?.Select( x => x?.HangerRule?.HangerSelection.Hanger )
                                           .Where(    x => x != null )
                                           .ToList()
                                           .ForEach(  x => this.HangerFormData.AddHangerSetting( x ) );
            this.SelectAllLikeFormData = selectAllLikeFormData;


            // The factory reads HangerFormData and SelectAllLikeFormData, so both must be assigned
            // before it.
            this.Rules = this.Settings.XMLSettings.Rules.AsViewModelCollection<AutoHangerRule_ViewModel, AutoHangerRule_Settings>
                (
                    x => new AutoHangerRule_ViewModel( x, this.HangerFormData, this.SelectAllLikeFormData )
                );
        }

        public void AddSettingsItem()
        {
            // The existing rule names are passed along with the base name so that
            // GetNextAvailableName can avoid a clash.
            var name = this.Rules.Select( x => x.RuleName ).GetNextAvailableName( "New Auto Hanger Rule" );

            var rule = new AutoHangerRule_Settings() { Name = name };
            // The new rule starts with one blank search criterion to edit.
            rule.SelectAllLikeRule.SearchCriteria.Add( new SelectAllLike.Model.SearchCriteria() );
            
            this.Rules.Add( rule );
        }
    }
}
