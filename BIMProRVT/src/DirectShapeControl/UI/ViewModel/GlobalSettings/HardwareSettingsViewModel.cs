using DirectShapeControl.Model;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    /// <summary>
    /// General settings related to default options with Hanger Hardware
    /// </summary>
    public class HardwareSettingsViewModel : IViewModel, ViewModel<HardwareSettings>
    {
        /// <summary>
        /// Exposes the same settings object as Settings, so each setter below writes straight into
        /// the shared settings.
        /// </summary>
        public HardwareSettings Model => Settings;

        /// <summary>
        /// Model
        /// </summary>
        public HardwareSettings Settings { get; }

        /// <summary>
        /// Option to add nut and washer at top of rod for Trapeze Hangers
        /// </summary>
        public bool TrapezeTopNutAndWasher
        {
            get => Settings.TrapezeTopNutAndWasher;
            set
            {
                // The value is stored in the settings before notifying, so bound views read the
                // updated value.
                Settings.TrapezeTopNutAndWasher = value;
                NotifyPropertyChanged(nameof(TrapezeTopNutAndWasher));
            }
        }

        public HardwareSettingsViewModel(HardwareSettings settings)
        {
            Settings = settings;
        }
    }
}
