/*
 * Builds the list of settings kinds that the project-parameter upgrade offers. It creates one
 * upgrader per kind, all sharing one settings directory, and wraps each upgrader in a view model
 * for display and selection.
 */
using BradeLia.ParametersTransition.Settings;
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace BradeLia.ParametersTransition.ViewModels
{
    public class ProjectParameterUpgrade_ViewModel : IViewModel
    {
        public ObservableCollection<UpgradableSettings_ViewModel> SettingsToUpdate { get; }

        public string SettingsDirectory { get => Get<string>(); set => SetNotify(value); }
        public bool IsUpdateDataTabShouldBeOpened { get => Get<bool>(); set => SetNotify(value); }

        public ProjectParameterUpgrade_ViewModel(string settingsFilePath, bool isUpdateDataTabShouldBeOpened = false)
        {
            SettingsDirectory = settingsFilePath;
            IsUpdateDataTabShouldBeOpened = isUpdateDataTabShouldBeOpened;

            // The list's order (DataMapper, QuickTag, SAL) becomes the order of SettingsToUpdate.
            var updateList =
                new List<SettingsUpgrade_Base>
                {
                    new DataMapper_SettingsUpgrade(SettingsDirectory),
                    new QuickTag_SettingsUpgrade(SettingsDirectory),
                    new SAL_SettingsUpgrade(SettingsDirectory)
                };

            // Select is lazy; the ObservableCollection constructor enumerates it once, so each
            // wrapper view model is created exactly once.
            var collection = updateList.Select(x => new UpgradableSettings_ViewModel(x));

            SettingsToUpdate = new ObservableCollection<UpgradableSettings_ViewModel>(collection);
        }
    }
}
