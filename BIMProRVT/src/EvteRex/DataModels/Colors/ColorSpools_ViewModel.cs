/*
 * Builds the bindable list of color selections for a settings form from saved XML settings. The
 * constructor keeps the settings wrapper and passes the stored settings to
 * convertSettingToSelection on ColorSelectionsFromSettings. It then wraps each entry of that list
 * in a ColorSelection_ViewModel to fill ColorSelections.
 */
using BradeLia.XMLSettings;

using ZalraVel;

using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace EvteRex.DataModels.Colors
{
    public class ColorSpools_ViewModel : IViewModel, IColorViewModel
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


        internal SettingsXML<ColorSpoolsSettings> Settings { get; set; }

        public ColorSpools_ViewModel(SettingsXML<ColorSpoolsSettings> settings)
        {
            Settings = settings;

            ColorSelectionsFromSettings.convertSettingToSelection(settings.XMLSettings.Settings);

            // The collection is built from the list only once, so entries added to
            // ColorSelectionsFromSettings afterwards do not appear here.
            ColorSelections = new ObservableCollection<ColorSelection_ViewModel>(ColorSelectionsFromSettings.Select(x => new ColorSelection_ViewModel(x)));
        }
    }
}
