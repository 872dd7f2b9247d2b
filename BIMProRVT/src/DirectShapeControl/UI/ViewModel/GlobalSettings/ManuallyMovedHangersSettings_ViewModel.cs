/*
 * Edits how manually moved hangers are placed by passing the placement mode straight through to
 * the wrapped model, with a close command that only raises Closed.
 */
using System;
using System.Windows.Input;
using DirectShapeControl.Model;
using BradeLia.ViewModels;
using BradeLia.UI.Extensions;
using EvteRex.Commands;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.UI.ViewModel.GlobalSettings
{
    public class ManuallyMovedHangersSettings_ViewModel : IViewModel, ViewModel<Model.ManuallyMovedHangersSettings>
    {
        public EventHandler Closed;
        public Model.ManuallyMovedHangersSettings Model => Settings;
        public Model.ManuallyMovedHangersSettings Settings { get; }
        /// <summary>
        /// Writes go to the shared model object immediately; there is no separate apply step in
        /// this view model.
        /// </summary>
        public PlacementMode PlacementMode
        {
            get
            {
                return Settings.PlacementMode;
            }
            set
            {
                Settings.PlacementMode = value;
                NotifyPropertyChanged(nameof(PlacementMode));
            }
        }
        public ICommand CloseCommand { get; private set; }

        public ManuallyMovedHangersSettings_ViewModel(Model.ManuallyMovedHangersSettings settings)
        {
            Settings = settings;
            CloseCommand = new Command(obj => { Closed?.Invoke(this, null); });
        }
    }
}
