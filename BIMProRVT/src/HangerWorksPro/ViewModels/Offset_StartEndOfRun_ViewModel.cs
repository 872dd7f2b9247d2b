/*
 * Exposes start and end of run offsets over one settings object, each as an on/off flag and a
 * length.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.Maths.Units;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
        public class Offset_StartEndOfRun_ViewModel : IViewModel
        {
            internal Offset_StartEndOfRun_Settings Settings { get; }

            public HangerRuleFormData FormData { get; }

            public Offset_StartEndOfRun_ViewModel(Offset_StartEndOfRun_Settings settings, HangerRuleFormData formData)
            {
                settings = settings ?? new Offset_StartEndOfRun_Settings();

                Settings = settings;
                FormData = formData;
            }

            public bool HasStartOffset { get => Settings.HasStartOffset; set => NotifyPropertyChanged(() => Settings.HasStartOffset = value); }
            /// <summary>
            /// While the form data reports an auto hanger run, a new start offset is also passed
            /// through the EndOffset setter, so both lengths match and both raise change; setting
            /// the start to 6 sets the end to 6.
            /// </summary>
            public Length StartOffset { get => Settings.StartOffset; set { NotifyPropertyChanged(() => Settings.StartOffset = value); if (FormData.RunningAutoHanger) { EndOffset = value; } } }
            public bool HasEndOffset { get => Settings.HasEndOffset; set => NotifyPropertyChanged(() => Settings.HasEndOffset = value); }
            public Length EndOffset { get => Settings.EndOffset; set => NotifyPropertyChanged(() => Settings.EndOffset = value); }
        }
    }
