/*
 * Exposes one service definition's Name and FillWeight for binding. Both read and write straight
 * through to the wrapped settings object, which Model returns.
 */
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Wraps ServiceDefinition_Settings for binding its name and fill weight in the services grid.
    /// </summary>
    public class ServiceDefinition_ViewModel : IViewModel, ViewModel<ServiceDefinition_Settings>
    {
        internal ServiceDefinition_Settings Settings { get; set; }

        public ServiceDefinition_ViewModel(ServiceDefinition_Settings serviceDefinition_Settings)
        {
            // A null argument gets a default settings object, so the property getters never
            // dereference null.
            Settings = serviceDefinition_Settings ?? new ServiceDefinition_Settings();
        }

        public string Name
        {
            get => Settings.Name;
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }

        public string FillWeight
        {
            get => Settings.FillWeight;
            set => NotifyPropertyChanged(() => Settings.FillWeight = value);
        }

        public ServiceDefinition_Settings Model => Settings;
    }
}
