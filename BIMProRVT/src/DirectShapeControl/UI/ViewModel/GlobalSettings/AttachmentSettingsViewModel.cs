/*
 * A view model that wraps an AttachmentSettings object and exposes its coupler jam nut option,
 * hanger-to-hanger mode and default rod-to-rod coupler name for binding. Each setter writes
 * straight through to the wrapped settings and raises a change notification, so the view model
 * keeps no copy of these values. The constructor loads the available coupler names once, and they
 * serve as the fallback for an unset default coupler.
 */
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeModel.Enums;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    /// <summary>
    /// General settings related to attachment options
    /// </summary>
    public class AttachmentSettingsViewModel : IViewModel, ViewModel<AttachmentSettings>
    {
        /// <summary>
        /// Returns the same settings object as Settings, so edits made through either reach the
        /// same model.
        /// </summary>
        public AttachmentSettings Model => Settings;

        /// <summary>
        /// Model
        /// </summary>
        public AttachmentSettings Settings { get; }

        /// <summary>
        /// Option to include a jam nut for Coupler attachments
        /// </summary>
        public bool UsingCouplerJamNut
        {
            get => Settings.UsingCouplerJamNut;
            set
            {
                Settings.UsingCouplerJamNut = value;
                NotifyPropertyChanged(nameof(UsingCouplerJamNut));
            }
        }

        /// <summary>
        /// Which coupler to use when using Rod To Rod mode
        /// </summary>
        public string DefaultRodToRodAttachmentCouplerName
        {
            // When no default is stored, the getter writes the first available coupler name into
            // the settings and returns it, without raising a notification. If the list is empty,
            // FirstOrDefault yields null and the setting stays unset.
            get => string.IsNullOrEmpty(Settings.DefaultRodToRodAttachmentCouplerName)
                 ? (Settings.DefaultRodToRodAttachmentCouplerName = possibleCouplers.FirstOrDefault())
                 : Settings.DefaultRodToRodAttachmentCouplerName;
            set
            {
                Settings.DefaultRodToRodAttachmentCouplerName = value;
                NotifyPropertyChanged(nameof(DefaultRodToRodAttachmentCouplerName));
            }
        }


        /// <summary>
        /// Selected mode for Hanger to Hanger attachments
        /// </summary>
        public RodTopHardware HangerToHangerMode
        {
            get => Settings.HangerToHangerMode;
            set
            {
                Settings.HangerToHangerMode = value;
                NotifyPropertyChanged(nameof(HangerToHangerMode));
            }
        }

        private List<string> possibleCouplers;

        public List<string> PossibleCouplers
        {
            get => possibleCouplers;
            set => possibleCouplers = value;
        }

        public AttachmentSettingsViewModel(AttachmentSettings settings)
        {
            Settings = settings;
            // Names are read from the coupler manager singleton only here, so couplers added later
            // are not listed until a new view model is built.
            PossibleCouplers = CouplerManager.GetInstance().GetCouplerProductsNames();
        }
    }
}
