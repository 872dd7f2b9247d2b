/*
 * Groups the three kinds of hanger offset settings (start and end of run, joints, custom) behind a
 * selection type, handing each child view model the shared form data.
 */
using HangerWorksPro.FormData;
using HangerWorksPro.Settings;
using BradeLia.ViewModels;

namespace HangerWorksPro.ViewModels
{
        public class Offset_ViewModel : IViewModel
        {
            internal Offset_Settings Settings { get; }

            public HangerRuleFormData FormData { get; }

            /// <summary>
            /// Copied from the rule's single-hanger flag when this wrapper is built.
            /// </summary>
            public bool IsSingleHanger { get; set; }

            public Offset_ViewModel(Offset_Settings settings, HangerRuleFormData formData, bool isSingleHanger)
            {
                settings = settings ?? new Offset_Settings();

                Settings = settings;
                FormData = formData;
                IsSingleHanger = isSingleHanger;
                NotifyPropertyChanged(nameof(IsSingleHanger));
            }

            public OffsetSelectionType OffsetSelectionType { get => Settings.OffsetSelectionType; set => NotifyPropertyChanged(() => Settings.OffsetSelectionType = value); }

            /// <summary>
            /// Each read builds a new child wrapper over the stored sub-settings; assigning null
            /// clears that sub-settings, and a later read then wraps a fresh default that is not
            /// stored back.
            /// </summary>
            public Offset_StartEndOfRun_ViewModel Offset_StartEndOfRun { get => new Offset_StartEndOfRun_ViewModel(Settings.StartEndOfRun_Settings, FormData); set => Settings.StartEndOfRun_Settings = value?.Settings; }
            public Offset_Joints_ViewModel Offset_Joints { get => new Offset_Joints_ViewModel(Settings.Joints_Settings, FormData); set => Settings.Joints_Settings = value?.Settings; }
            public Offset_Custom_ViewModel Offset_Custom { get => new Offset_Custom_ViewModel(Settings.Custom_Settings, FormData); set => Settings.Custom_Settings = value?.Settings; }
        }
    }
