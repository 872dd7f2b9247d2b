/*
 * Wraps MEP content settings so name, offset form type and material can be bound and edited, each
 * edit going into the wrapped settings; GetViewModel lets generic code build a wrapper for any
 * such settings object.
 */
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    public class MEPContent_ViewModel : IViewModel, ViewModel<MEPContent_Settings>
    {
        internal MEPContent_Settings Settings { get; set; }

        public MEPContent_ViewModel(MEPContent_Settings mepContent_Settings)
        {
            // A null argument becomes a default settings object, so the getters never read through
            // null.
            mepContent_Settings = mepContent_Settings ?? new MEPContent_Settings();

            Settings = mepContent_Settings;
        }

        public string Name
        {
            get => Settings.Name;
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }

        public Spacing.OffsetFormType OffsetFormType
        {
            get => Settings.OffsetFormType;
            set => NotifyPropertyChanged(() => Settings.OffsetFormType = value);
        }

        public string Material
        {
            get => Settings.Material;
            set => NotifyPropertyChanged(() => Settings.Material = value);
        }

        public MEPContent_Settings Model => Settings;

        public ViewModel<MEPContent_Settings> GetViewModel(MEPContent_Settings model)
        {
            return new MEPContent_ViewModel(model);
        }
    }
}
