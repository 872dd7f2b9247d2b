/*
 * Wraps hanger selection settings for binding, handing out new hanger and support wrappers on each
 * read over the same shared settings. Assigning a hanger stores its settings and raises both
 * hanger-type flags. When the family-hanger kind changes, it also calls UpdateHangerSupports on
 * the form data and selects the first support.
 */
using System.Linq;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class HangerSelection_ViewModel : IViewModel, ViewModel<HangerSelectionSettings>
    {
        public const string MaterialPropertyKeyword = "Material";
        public const string ServicePropertyKeyword = "Service";

        internal HangerSelectionSettings Settings { get; }

        public HangerSelectionSettings Model => Settings;

        public HangerSelectionFormData FormData { get; }

        public bool IsBearerHanger => Hanger?.HangerType?.CanSupportMultiRun ?? false;

        public bool IsDirectShape => Hanger?.HangerType?.IsDirectShapeHanger ?? false;

        public HangerSelection_ViewModel(HangerSelectionSettings hangerRule, HangerSelectionFormData formData)
        {
            // A null argument becomes a default settings object, so Settings is never null
            // afterwards.
            hangerRule = hangerRule ?? new HangerSelectionSettings();

            Settings = hangerRule;
            FormData = formData;
        }

        public Hanger_ViewModel Hanger
        {
            get => new Hanger_ViewModel(Settings.Hanger);
            set
            {
                // True when old and new hanger agree on being a family hanger, including both
                // unknown; replacing a family hanger with a non-family one gives false and
                // triggers the refresh below.
                var isFamily =
                    Settings?.Hanger?.HangerType?.IsFamilyHanger == value?.HangerType?.IsFamilyHanger;

                Settings.Hanger = value?.Settings;
                NotifyPropertyChanged(nameof(IsBearerHanger));
                NotifyPropertyChanged(nameof(IsDirectShape));

                if (!isFamily)
                {
                    FormData.UpdateHangerSupports(value?.HangerType?.IsFamilyHanger);

                    // A support is chosen only when a real hanger was assigned and the rebuilt
                    // list is not empty; assigning null rebuilds the list but keeps the current
                    // support.
                    if (value?.Settings != null && FormData.HangerSupports.Count > 0)
                    {
                        HangerSupport = FormData.HangerSupports.FirstOrDefault();
                    }
                }
            }
        }
        
        public HangerSupport_ViewModel HangerSupport
        {
            get => new HangerSupport_ViewModel(Settings.Support);
            set => NotifyPropertyChanged(() => Settings.Support = value.Settings);
        }
    }
}
