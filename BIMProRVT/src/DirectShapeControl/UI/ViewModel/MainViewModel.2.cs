/*
 * Main panel state. It holds the active hanger view model, two selection flags that decide which
 * editing areas are enabled, and the current rod attachment settings. Apply raises
 * DirectPropertyChanged with the hanger view model as the sender. The attachment command opens the
 * dialog through the controller singleton and stores whatever settings it returns.
 */
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Dialogs;
using EvteRex.Commands;
using System;
using System.Windows;
using System.Windows.Input;

namespace DirectShapeControl.UI.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private IHangerViewModel hangerSettingsViewModel;
        private bool hasSelection;
        private bool isSelectionSameType;
        private RodAttachmentSettings rodAttachmentSettings;

        public EventHandler DirectPropertyChanged;
        public ICommand ApplyCommand { get; private set; }
        public ICommand OpenAttachmentCommand { get; private set; }

        public IHangerViewModel HangerSettingsViewModel
        {
            get => hangerSettingsViewModel;
            set {
                hangerSettingsViewModel = value;
                OnPropertyChanged(nameof(HangerSettingsViewModel));
            }
        }
        /// <summary>
        /// The display name is looked up from the attached id, and INVALID_GUID is used when no
        /// settings are set. It refreshes only when RodAttachmentSettings itself is reassigned.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);
        public RodAttachmentSettings RodAttachmentSettings
        {
            get => rodAttachmentSettings;
            set {
                rodAttachmentSettings = value;
                OnPropertyChanged(nameof(RodAttachmentSettings));
                OnPropertyChanged(nameof(AttachmentName));
            }
        }
        public bool HasSelection
        {
            get => hasSelection;
            set 
            {
                hasSelection = value;
                // HangerSettingsViewModel must already be assigned before this is set to false,
                // because losing the selection resets it to unknown.
                if (!hasSelection)
                    hangerSettingsViewModel.SetToUknown();
                OnPropertyChanged(nameof(HasSelection));
                OnPropertyChanged(nameof(ArePropertiesChangeable));
                OnPropertyChanged(nameof(AreAttachmentsChangeable));
            }
        }
        public bool IsSelectionSameType
        {
            get => isSelectionSameType;
            set 
            {
                isSelectionSameType = value;
                // A mixed-type selection also resets the hanger fields, since no single settings
                // type can show them.
                if (!isSelectionSameType)
                    hangerSettingsViewModel.SetToUknown();
                OnPropertyChanged(nameof(IsSelectionSameType));
                OnPropertyChanged(nameof(ArePropertiesChangeable));
                OnPropertyChanged(nameof(AreAttachmentsChangeable));
            }
        }
        /// <summary>
        /// Properties are editable only for a non-empty, single-type selection, and attachments
        /// only for a non-empty mixed selection; the two are never enabled together.
        /// </summary>
        public bool ArePropertiesChangeable => HasSelection && IsSelectionSameType;
        public bool AreAttachmentsChangeable => HasSelection && !IsSelectionSameType;

        public MainViewModel()
        {
            ApplyCommand = new Command(obj => {
                // The hanger view model is passed as the sender, with no event arguments; without
                // a subscriber an error box is shown.
                if(DirectPropertyChanged != null)
                    DirectPropertyChanged?.Invoke(HangerSettingsViewModel, null); 
                else
                    MessageBox.Show($"Apply not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }, null);
            OpenAttachmentCommand = new Command(obj =>
            {
                // The current settings are passed in as the dialog's starting state, and the
                // callback replaces them, which also refreshes AttachmentName.
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings =>
                {
                    RodAttachmentSettings = settings;
                },
                RodAttachmentSettings);
            }, null);
        }
    }
}
