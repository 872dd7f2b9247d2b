/*
 * Holds the main panel state: the active hanger view model, two selection flags and the current
 * rod attachment settings. A selection of one type allows property editing and a mixed selection
 * allows only attachment editing. Clearing either flag resets the hanger view model to unknown.
 * Apply raises DirectPropertyChanged with the hanger view model as sender, and the attachment
 * command opens the controller's dialog and stores what it returns.
 */
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Utils;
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
        public EventHandler DirectPropertyChanged;

        IHangerViewModel hangerSettingsViewModel;
        bool hasSelection;
        bool isSelectionSameType;
        RodAttachmentSettings rodAttachmentSettings;

        public ICommand ApplyCommand { get; private set; }
        public ICommand OpenAttachmentCommand { get; private set; }

        public IHangerViewModel HangerSettingsViewModel
        {
            get { return hangerSettingsViewModel; }
            set
            {
                hangerSettingsViewModel = value;
                OnPropertyChanged("HangerSettingsViewModel");
            }
        }

        /// <summary>
        /// With no settings the name is looked up for INVALID_GUID; the setter below re-announces
        /// this name so a bound label follows it.
        /// </summary>
        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? Constants.INVALID_GUID);

        public RodAttachmentSettings RodAttachmentSettings
        {
            get { return rodAttachmentSettings; }
            set
            {
                rodAttachmentSettings = value;
                OnPropertyChanged(nameof(RodAttachmentSettings));
                OnPropertyChanged(nameof(AttachmentName));
            }
        }

        public bool HasSelection
        {
            get { return hasSelection; }
            set
            {
                hasSelection = value;
                // HangerSettingsViewModel must be assigned first, since it is called here without
                // a null check.
                if (!hasSelection)
                {
                    hangerSettingsViewModel.SetToUknown();
                }
                OnPropertyChanged(nameof(HasSelection));
                OnPropertyChanged(nameof(ArePropertiesChangeable));
                OnPropertyChanged(nameof(AreAttachmentsChangeable));
            }
        }
        public bool IsSelectionSameType
        {
            get { return isSelectionSameType; }
            set
            {
                isSelectionSameType = value;
                if (!isSelectionSameType)
                {
                    hangerSettingsViewModel.SetToUknown();
                }
                OnPropertyChanged(nameof(IsSelectionSameType));
                OnPropertyChanged(nameof(ArePropertiesChangeable));
                OnPropertyChanged(nameof(AreAttachmentsChangeable));
            }
        }
        public bool ArePropertiesChangeable => HasSelection && IsSelectionSameType;
        /// <summary>
        /// Example: HasSelection true and IsSelectionSameType false give properties false and
        /// attachments true; with no selection both are false.
        /// </summary>
        public bool AreAttachmentsChangeable => HasSelection && !IsSelectionSameType;

        public MainViewModel()
        {
            ApplyCommand = new Command((obj) => {
                if(DirectPropertyChanged != null)
                {
                    DirectPropertyChanged?.Invoke(HangerSettingsViewModel, null);
                }
                else
                {
                    MessageBox.Show("Apply not defined", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            });
            OpenAttachmentCommand = new Command(obj =>
            {
                // The callback assigns through the property, so AttachmentName refreshes; the
                // current settings are passed along as well.
                RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => RodAttachmentSettings = settings, RodAttachmentSettings);
            });
        }
    }
}
