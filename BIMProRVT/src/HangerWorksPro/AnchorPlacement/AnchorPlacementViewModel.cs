/*
 * Wraps anchor placement settings for the UI and exposes each rule as a view model that shares one
 * form data object.
 */
using BradeLia.ViewModels;

namespace HangerWorksPro.AnchorPlacement
{
    public class AnchorPlacementViewModel : IViewModel
    {
        private AnchorPlacementSettings Settings;
        public ViewModelCollection<AnchorRule_ViewModel, AnchorRule> Rules { get; }
        public AnchorPlacementViewModel(AnchorPlacementSettings anchorPlacementSettings, AnchorRule_FormData formData)
        {
            Settings = anchorPlacementSettings ?? new AnchorPlacementSettings();
            // A null settings object, or a null or empty rule list, falls back to the built-in
            // rules.
            if (!(Settings.Rules?.Count > 0))
                Settings.Rules = AnchorRule.BuiltInRules;

            this.Rules = Settings.Rules.AsViewModelCollection(x => new AnchorRule_ViewModel(x, formData));
        }
    }
}
