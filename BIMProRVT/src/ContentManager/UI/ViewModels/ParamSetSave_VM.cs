/*
 * Backs a dialog that saves overrides either as a new named parameter set or over an existing one.
 * Setting NewName or SelectedExistingParameterSet re-runs checkValidity, which recomputes
 * SafeToSave, WarningText and WarningVisibility. The constructor runs it once, so the initial
 * state is already checked.
 */
using System.Linq;

namespace ContentManager.UI.ViewModels
{
    public class ParamSetSave_VM : BradeLia.ViewModels.IViewModel
    {
        public BradeLia.ViewModels.ViewModelCollection<ParameterSet_VM, ContentManager.Settings.ParameterSet> ParameterSets { get; set; }
        /// <summary>
        /// SaveAsString is named here because its text is derived from SaveAsNew.
        /// </summary>
        public bool SaveAsNew { get => Get<bool>(); set => SetNotify(value, nameof(SaveAsString)); }
        public string SaveAsString
        {
            get
            {
                return $"Save as {(SaveAsNew ? "New" : "Existing")} Parameter Set";
            }
        }

        public string NewName { get => Get<string>(); set { SetNotify(value); checkValidity(); } }

        public ParameterSet_VM SelectedExistingParameterSet { get => Get<ParameterSet_VM>(); set { SetNotify(value); checkValidity(); } }

        private void checkValidity()
        {
            if (SaveAsNew)
            {
                var emptyName = string.IsNullOrWhiteSpace(NewName);
                // The reserved names are matched ignoring case, so "custom" or "NONE" is rejected
                // as well.
                var nameInvalid = ("Custom".Equals(NewName, System.StringComparison.OrdinalIgnoreCase)
                                || "<Default>".Equals(NewName, System.StringComparison.OrdinalIgnoreCase)
                                || "None".Equals(NewName, System.StringComparison.OrdinalIgnoreCase));
                // A missing ParameterSets collection counts as no clash, and clashes are found
                // ignoring case.
                var nameUsed = ParameterSets?.Any(x => x.Name.Equals(NewName, System.StringComparison.OrdinalIgnoreCase)) == true;

                SafeToSave = !emptyName && !nameInvalid && !nameUsed;
                // Only the first failing check is reported, in the order empty, reserved, already
                // used.
                WarningText = emptyName ? "Please enter a valid name for the parameter set."
                                        : nameInvalid ? "Cannot use \"<Default>\", \"None\" or \"Custom\" as a name"
                                        : nameUsed ? "Name already in use"
                                        : null;
            }
            else
            {
                SafeToSave = SelectedExistingParameterSet != null;
                // The text is set even when a set is selected; it is hidden because the visibility
                // below collapses when saving is allowed.
                WarningText = "Please select a Parameter Set to overwrite.";
            }

            WarningVisibility = SafeToSave ? System.Windows.Visibility.Collapsed
                                           : System.Windows.Visibility.Visible;
        }

        public bool SafeToSave { get => Get<bool>(); set => SetNotify(value); }
        public System.Windows.Visibility WarningVisibility { get => Get(nameof(WarningVisibility), null, System.Windows.Visibility.Collapsed); set => SetNotify(value); }
        public string WarningText { get => Get<string>(); set => SetNotify(value); }
        /// <summary>
        /// Defaults to true, so the dialog counts as canceled until something sets it false.
        /// </summary>
        public bool Canceled { get => Get(nameof(Canceled), null, true); set => SetNotify(value); }

        public ParamSetSave_VM(bool saveAsNew, BradeLia.ViewModels.ViewModelCollection<ParameterSet_VM, ContentManager.Settings.ParameterSet> parameterSets)
        {
            ParameterSets = parameterSets;
            SaveAsNew = saveAsNew;
            checkValidity();
        }
    }
}
