/*
 * Builds the service color list view model from saved XML settings and wraps each ColorSelection
 * in a ColorSelection_ViewModel for binding.
 */
using BradeLia.XMLSettings;

using ZalraVel;

using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvteRex.DataModels.Colors
{
    public class ColorServices_ViewModel : IViewModel, IColorViewModel
    {
        public ObservableCollection<ColorSelection_ViewModel> ColorSelections
        {
            get => this.Get<ObservableCollection<ColorSelection_ViewModel>>($"{nameof(ColorSelections)}");
            set
            {
                SetNotify(value);
            }
        }

        public List<ColorSelection> ColorSelectionsFromSettings { get; set; } = new List<ColorSelection>();


        internal SettingsXML<ColorServicesSettings> Settings { get; set; }

        public ColorServices_ViewModel(SettingsXML<ColorServicesSettings> settings)
        {
            Settings = settings;

            // This must run before the collection below is built, because that collection copies
            // this list at that moment. Later additions to the list don't appear in
            // ColorSelections, but each wrapper shares its ColorSelection with the list, so edits
            // show in both.
            ColorSelectionsFromSettings.convertSettingToSelection(settings.XMLSettings.Settings);

            ColorSelections = new ObservableCollection<ColorSelection_ViewModel>(ColorSelectionsFromSettings.Select(x => new ColorSelection_ViewModel(x)));
        }
    }
}
