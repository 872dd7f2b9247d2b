/*
 * Gathers the hanger-wide settings behind one view model. Each sub-settings property wraps the
 * matching part of the shared GlobalHangerSettings in its own child view model, and assigning a
 * child back stores that child's model into the settings. The Close, Cancel and Apply commands
 * only raise their events, so the owning code decides what saving or discarding means. Children
 * are built anew on every read: they share the model objects but not any state of their own.
 */
using System;
using System.Windows.Input;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using EvteRex.Commands;
using BradeLia.ViewModels;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class GlobalHangerSettings_ViewModel : IViewModel, ViewModel<GlobalHangerSettings>
    {
        public EventHandler Closed;
        public EventHandler Canceled;
        public EventHandler Applied;
        public Model.GlobalHangerSettings Model => Settings;
        public Model.GlobalHangerSettings Settings { get; }

        public ICommand CloseCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        public ICommand ApplyCommand { get; private set; }

        /// <summary>
        /// A new child view model is created on every get. It edits the same model object, so edits
        /// persist, but anything held only on the child is lost between reads.
        /// </summary>
        public ManuallyMovedHangersSettings_ViewModel ManuallyMovedHangersSettings
        {
            get
            {
                return new ManuallyMovedHangersSettings_ViewModel(Settings.ManuallyMovedHangersSettings);
            }
            set
            {
                // Only the child's model object is stored back into the settings, not the child
                // view model.
                Settings.ManuallyMovedHangersSettings = value.Model;
                NotifyPropertyChanged(nameof(ManuallyMovedHangersSettings));
            }
        }
        public PointLoadViewModel PointLoadSettings 
        {
            get
            {
                return new PointLoadViewModel(Settings.PointLoadSettings);
            }
            set
            {
                Settings.PointLoadSettings = value.Model;
                NotifyPropertyChanged(nameof(PointLoadSettings));
            }
        }
        public AnchorDeckOffsetSettings_ViewModel AnchorDeckOffsetSettings
        {
            get
            {
                return new AnchorDeckOffsetSettings_ViewModel(Settings.AnchorDeckOffsetSettings);
            }
            set
            {
                Settings.AnchorDeckOffsetSettings = value.Model;
                NotifyPropertyChanged(nameof(AnchorDeckOffsetSettings));
            }
        }
        /// <summary>
        /// A plain enum passed straight through, so no child view model is needed.
        /// </summary>
        public TrapezeUpdateMode TrapezeUpdateMode
        {
            get
            {
                return Settings.TrapezeUpdateMode;
            }
            set
            {
                Settings.TrapezeUpdateMode = value;
                NotifyPropertyChanged(nameof(TrapezeUpdateMode));
            }
        }
        public AutomatedBeamDetectionSettings_ViewModel AutomatedBeamDetectionSettings
        {
            get
            {
                return new AutomatedBeamDetectionSettings_ViewModel(Settings.AutomatedBeamDetectionSettings);
            }
            set
            {
                Settings.AutomatedBeamDetectionSettings = value.Model;
                NotifyPropertyChanged(nameof(AutomatedBeamDetectionSettings));
            }
        }
        /// <summary>
        /// Also hands over the settings' possible rod sizes, from which the coupler controls work
        /// out which sizes are still free for each rule. Each read starts a fresh instance with an
        /// empty used-range list.
        /// </summary>
        public RodCouplerControlsViewModel RodCouplerSettings
        {
            get
            {
                return new RodCouplerControlsViewModel(Settings.RodCouplerSettings, Settings.PossibleRodSizes);
            }
            set
            {
                Settings.RodCouplerSettings = value.Model;
                NotifyPropertyChanged(nameof(RodCouplerSettings));
            }
        }
        public AttachmentSettingsViewModel AttachmentSettings
        {
            get
            {
                return new AttachmentSettingsViewModel(Settings.AttachmentSettings);
            }
            set
            {
                Settings.AttachmentSettings = value.Model;
                NotifyPropertyChanged(nameof(AttachmentSettings));
            }
        }

        public HardwareSettingsViewModel HardwareSettings
        {
            get
            {
                return new HardwareSettingsViewModel(Settings.HardwareSettings);
            }
            set
            {
                Settings.HardwareSettings = value.Model;
                NotifyPropertyChanged(nameof(HardwareSettings));
            }
        }

        /// <summary>
        /// The three commands ignore their parameter and pass null event arguments. A command fires
        /// nothing unless a handler is attached to the matching public event field.
        /// </summary>
        public GlobalHangerSettings_ViewModel(GlobalHangerSettings settings)
        {
            Settings = settings;
            CloseCommand = new Command(obj => { Closed?.Invoke(this, null); });
            CancelCommand = new Command(obj => { Canceled?.Invoke(this, null); });
            ApplyCommand = new Command(obj => { Applied?.Invoke(this, null); });
        }
    }
}
