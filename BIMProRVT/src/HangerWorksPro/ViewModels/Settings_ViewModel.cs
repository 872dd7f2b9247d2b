using System.Collections.Generic;
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
    /// <summary>
    /// Data context of the settings dialog: the settings being edited and the form's options. The
    /// service definitions shown in the grid are the form data's collection.
    /// </summary>
    public class Settings_ViewModel : IViewModel
    {
        internal HWPSettings Settings { get; }

        public SettingsFormData FormData { get; }

        public ViewModelCollection<ServiceDefinition_ViewModel, ServiceDefinition_Settings> ServiceDefinitions => FormData.ServiceDefinitions;

        public Settings_ViewModel(HWPSettings settings, ISettingsFormData formData)
        {
            Settings = settings;
            FormData = new SettingsFormData(formData)
            {
                ServiceDefinitions = new ViewModelCollection<ServiceDefinition_ViewModel, ServiceDefinition_Settings>(new List<ServiceDefinition_Settings>(), x => new ServiceDefinition_ViewModel(x))
            };
        }
    }
}
