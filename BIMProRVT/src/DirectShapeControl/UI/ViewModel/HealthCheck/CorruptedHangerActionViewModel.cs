using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using BradeLia.ViewModels;
using System;

namespace DirectShapeControl.UI.ViewModel.HealthCheck
{
    /// <summary>
    /// The ViewModel for the hanger actions
    /// </summary>
    public class CorruptedHangerActionViewModel : IViewModel, ViewModel<CorruptedHangerAction>
    {
        /// <summary>
        /// The data model (<see cref="CorruptedHangerAction"/>) that the hanger action view-model is using
        /// </summary>
        public CorruptedHangerAction DataModel { get; }

        /// <inheritdoc cref="DataModel"/>
        public CorruptedHangerAction Model => DataModel;

        /// <summary>
        /// Returns the type of the corrupted hanger issue that is identified
        /// </summary>
        public HangerIssue Issue => DataModel.Issue;

        /// <summary>
        /// Returns the action that corresponds to the identified corrupted hanger issue
        /// </summary>
        public string Action => DataModel.Action;

        /// <summary>
        /// Returns the automation id (UI) of the hanger action
        /// </summary>
        public string AutomationId => $"UpdateOption{DataModel.Action}";

        /// <summary>
        /// Backing field kept separate so SetIsSelectedSilent can change the selection without
        /// triggering OnIsSelectedChanged.
        /// </summary>
        private bool _isSelected;
        /// <summary>
        /// Returns whether the hanger action (<see cref="CorruptedHangerAction"/>) is selected or not 
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                // The change handler runs before the property notice, so listeners see the new
                // value and can adjust other actions, for example by calling SetIsSelectedSilent
                // on them, before the UI updates. It fires even when the value did not change.
                OnIsSelectedChanged?.Invoke(this, EventArgs.Empty);
                NotifyPropertyChanged(nameof(IsSelected));
            }
        }

        /// <summary>
        /// Raised when <see cref="IsSelected"/> is set
        /// </summary>
        public EventHandler OnIsSelectedChanged;
        
        /// <summary>
        /// The constructor of the hanger action
        /// </summary>
        /// <param name="dataModel">The data model of the hanger view (<see cref="CorruptedHangerAction"/>)</param>
        public CorruptedHangerActionViewModel(CorruptedHangerAction dataModel)
        {
            DataModel = dataModel;
        }

        /// <summary>
        /// Sets whether the hanger action is selected without raising <see cref="OnIsSelectedChanged"/>
        /// </summary>
        /// <param name="isSelected">Whether the hanger action is selected or not</param>
        public void SetIsSelectedSilent(bool isSelected)
        {
            // Used when another party sets the selection, so handlers that react to selection do
            // not re-enter one another; the UI is still notified.
            _isSelected = isSelected;
            NotifyPropertyChanged(nameof(IsSelected));
        }
    }
}
