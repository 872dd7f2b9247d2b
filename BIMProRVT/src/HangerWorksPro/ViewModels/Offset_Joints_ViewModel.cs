/*
 * Exposes the single joint offset length of an offset settings object for binding, writing each
 * new length into the wrapped settings.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
        public class Offset_Joints_ViewModel : IViewModel
        {
            internal Offset_Joints_Settings Settings { get; }

            public HangerRuleFormData FormData { get; }

            public Offset_Joints_ViewModel(Offset_Joints_Settings settings, HangerRuleFormData formData)
            {
                // Null settings become a default object held only by this wrapper.
                settings = settings ?? new Offset_Joints_Settings();

                Settings = settings;
                FormData = formData;
            }

            public Length Offset { get => Settings.Offset; set => NotifyPropertyChanged(() => Settings.Offset = value); }
        }
    }
