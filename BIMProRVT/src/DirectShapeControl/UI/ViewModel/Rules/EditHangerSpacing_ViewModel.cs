/*
 * Binds the hanger spacing dialog to its settings object. SpacingOptions reads and writes Model
 * directly, and the commands only raise Accepted or Canceled, leaving closing and keeping the
 * result to subscribers.
 */
using System;
using System.Windows.Input;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Rules;
using BradeLia.ViewModels;
using EvteRex.Commands;

namespace DirectShapeControl.UI.ViewModel.Rules
{
    /// <summary>
    /// The Edit Hanger Spacing dialog: each spacing option chosen is written to the settings and
    /// previewed at once; Accept keeps it, Cancel closes.
    /// </summary>
    public class EditHangerSpacing_ViewModel : IViewModel, ViewModel<EditHangerSpacing_Settings>
    {
        public event EventHandler Accepted;
        public event EventHandler Canceled;
        public event EventHandler SpacingOptionsChanged;

        public ICommand AcceptCommand { get; }
        public ICommand CancelCommand { get; }

        public EditHangerSpacing_Settings Model { get; }

        /// <summary>
        /// Model is written before NotifyPropertyChanged and SpacingOptionsChanged, so a preview
        /// handler sees the new options. The old value is not compared, so assigning the same
        /// option raises both again.
        /// </summary>
        public SpacingOptions SpacingOptions
        {
            get => Model.SpacingOptions;
            set
            {
                Model.SpacingOptions = value;
                NotifyPropertyChanged(nameof(SpacingOptions));
                SpacingOptionsChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public EditHangerSpacing_ViewModel(EditHangerSpacing_Settings settings)
        {
            Model = settings;
            // The command parameter is ignored, and with no subscriber the call does nothing.
            AcceptCommand = new Command(obj => Accepted?.Invoke(this, EventArgs.Empty));
            CancelCommand = new Command(obj => Canceled?.Invoke(this, EventArgs.Empty));
        }
    }
}
