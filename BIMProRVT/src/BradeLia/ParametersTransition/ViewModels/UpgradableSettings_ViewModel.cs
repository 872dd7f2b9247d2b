/*
 * Wraps one settings upgrader for the UI, showing its name and whether its settings exist, and
 * exposing its upgrade step as an Action.
 */
using BradeLia.ParametersTransition.Settings;
using BradeLia.ViewModels;
using System;

namespace BradeLia.ParametersTransition.ViewModels
{
    public class UpgradableSettings_ViewModel : IViewModel
    {
        public string SettingsName { get => Get<string>(); set => SetNotify(value); }
        public bool IsSelected { get => Get<bool>(); set => SetNotify(value); }
        public bool SettingsExist { get => Get<bool>(); set => SetNotify(value); }
        
        public Action UpgradeSettings { get; }

        public UpgradableSettings_ViewModel(SettingsUpgrade_Base settings)
        {
            // Name and existence are read once, here; later changes in the upgrader are not
            // reflected unless these properties are set again.
            SettingsName = settings.SettingsName;
            SettingsExist = settings.SettingsExsist;
            // The method group binds to this upgrader instance, so invoking the Action runs that
            // upgrader's UpgradeSettings.
            UpgradeSettings = settings.UpgradeSettings;
        }
    }
}
