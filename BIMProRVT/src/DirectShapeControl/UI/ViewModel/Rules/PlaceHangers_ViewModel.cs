using System;
using System.Collections.Generic;
using System.Windows.Input;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.UI.ViewModel.Dialogs;
using BradeLia.ViewModels;
using EvteRex.Commands;
using Rules;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// The Place Hangers dialog: run mode, spacing, hanger assignment and tier strut attachment
    /// are kept in the placement settings; a change of run mode or assignment asks the owner to
    /// find the matching rules again.
    /// </summary>
    public class PlaceHangers_ViewModel : IViewModel, ViewModel<PlaceHangers_Settings>
    {
        public event EventHandler Applied;
        public event EventHandler Canceled;
        public event EventHandler OpenRulesSettingsHandler;
        public event EventHandler RunModeChanged;
        public event EventHandler HangerTypeChanged;

        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand OpenRulesSettingsCommand { get; }
        public ICommand OpenAttachmentCommand { get; }

        public PlaceHangers_Settings Model { get; }

        public PlacementMethods RunMode
        {
            get => Model.RunMode;
            set
            {
                Model.RunMode = value;
                NotifyPropertyChanged(nameof(RunMode));
                RunModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public SpacingOptions SpacingOptions
        {
            get => Model.SpacingOptions;
            set
            {
                Model.SpacingOptions = value;
                NotifyPropertyChanged(nameof(SpacingOptions));
            }
        }

        public HangerRuleAssignment CurrentHangerType
        {
            get => Model.CurrentHangerType;
            set
            {
                Model.CurrentHangerType = value;
                NotifyPropertyChanged(nameof(CurrentHangerType));
                HangerTypeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public TierStrutAttachmentSettingsViewModel TierStrutAttachmentSettings { get; }

        private RodAttachmentSettings rodAttachmentSettings = new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.INVALID_GUID);

        /// <summary>
        /// Chosen through the rod attachment dialog (OpenAttachmentCommand), as the hanger panel's
        /// MainViewModel does.
        /// </summary>
        public RodAttachmentSettings RodAttachmentSettings
        {
            get => rodAttachmentSettings;
            set
            {
                rodAttachmentSettings = value;
                NotifyPropertyChanged(nameof(RodAttachmentSettings));
                NotifyPropertyChanged(nameof(AttachmentName));
            }
        }

        public string AttachmentName => RodAttachmentSettingsController.GetInstance().GetNameByAttachedTo(RodAttachmentSettings?.AttachedToUniqueId ?? DirectShapeControl.Static.Constants.INVALID_GUID);

        /// <summary>
        /// The rules found for the selection with the current run mode and assignment.
        /// </summary>
        public List<HangerPlacementRulesModel> AutoDetectedRules
        {
            get => Get<List<HangerPlacementRulesModel>>();
            set => SetNotify(value);
        }

        /// <summary>
        /// The assignment the command was started for replaces the stored one.
        /// </summary>
        public PlaceHangers_ViewModel(PlaceHangers_Settings settings, HangerRuleAssignment currentHangerType)
        {
            Model = settings;
            Model.CurrentHangerType = currentHangerType;
            TierStrutAttachmentSettings = new TierStrutAttachmentSettingsViewModel(settings.TierStrutAttachmentSettings);
            ApplyCommand = new Command(obj => Applied?.Invoke(this, EventArgs.Empty));
            CancelCommand = new Command(obj => Canceled?.Invoke(this, EventArgs.Empty));
            OpenRulesSettingsCommand = new Command(obj => OpenRulesSettingsHandler?.Invoke(this, EventArgs.Empty));
            OpenAttachmentCommand = new Command(obj => RodAttachmentSettingsController.GetInstance().OpenAttachmentSettings(settings => RodAttachmentSettings = settings, RodAttachmentSettings));
        }
    }
}
