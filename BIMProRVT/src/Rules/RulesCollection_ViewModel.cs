/*
 * Shared base for a list of placement rules. It holds the fabrication settings that child rule
 * view models read and creates every command in its constructor. Apply, cancel, close, import and
 * export each raise the matching handler with this object as sender and no event data. Adding,
 * selecting, deleting and select-all behaviour are left to subclasses through the abstract methods
 * the commands are bound to. Selection mode is pushed down to each rule in PlacementRules.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using EvteRex.Commands;
using BradeLia.Revit.FabricationServices;
using BradeLia.ViewModels;
using System;

namespace Rules
{
    public abstract class RulesCollection_ViewModel<T> : IViewModel
    {
        #region Events
        /// <summary>
        /// Public delegate fields rather than events, so outside code can assign or invoke them
        /// directly; a null field is skipped by the ?.Invoke calls.
        /// </summary>
        public EventHandler Applied;
        public EventHandler Canceled;
        public EventHandler Closed;
        public EventHandler Imported;
        public EventHandler Exported;

        protected abstract void AddRule(object sender);
        protected abstract void SelectRule(object sender);
        protected abstract void DeleteSelectedRules(object sender);
        protected abstract void SelectDeselectAll(object sender);
        #endregion

        #region Commands
        public ICommand ApplyCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand ImportCommand { get; }
        public ICommand ExportCommand { get; }
        public ICommand SelectCommand { get; }
        public ICommand SelectDeselectAllCommand { get; }
        public ICommand DeleteSelectedCommand { get; }
        public ICommand AddRuleCommand { get; }
        #endregion

        #region Properties
        #region Rules
        /// <summary>
        /// The subclass must assign this before IsSelectionMode is set, because the setter iterates
        /// it.
        /// </summary>
        public ObservableCollection<Rules_ViewModel<T>> PlacementRules { get; protected set; }
        #endregion
        #region Mode
        public bool IsSelectionMode
        {
            get => Get<bool>();
            set
            {
                // Also raises the two label properties, since they are computed from this flag and
                // have no backing value, then copies the flag to every rule.
                SetNotify(value);
                NotifyPropertyChanged(nameof(SelectButtonText));
                NotifyPropertyChanged(nameof(SelectButtonTooltip));
                foreach (var placementRule in PlacementRules)
                {
                    placementRule.IsSelectionModeEnabled = value;
                }
            }
        }
        /// <summary>
        /// While selection is active the same button cancels it, so its label and tooltip switch.
        /// </summary>
        public string SelectButtonText => IsSelectionMode ? "Cancel" : "Select";
        public string SelectButtonTooltip => IsSelectionMode ? "Cancel Selection" : "Select";
        #endregion
        #region FabricationSettings
        public FabSettings FabSettings { get; }
        #endregion
        #endregion

        #region Constructors
        public RulesCollection_ViewModel(FabSettings fabSettings)
        {
            FabSettings = fabSettings;

            #region Commands
            AddRuleCommand = new Command(AddRule);
            ApplyCommand = new Command(obj => Applied?.Invoke(this, null));
            CancelCommand = new Command(obj => Canceled?.Invoke(this, null));
            CloseCommand = new Command(obj => Closed?.Invoke(this, null));
            ImportCommand = new Command(obj => Imported?.Invoke(this, null));
            ExportCommand = new Command(obj => Exported?.Invoke(this, null));
            SelectCommand = new Command(SelectRule);
            SelectDeselectAllCommand = new Command(SelectDeselectAll);
            DeleteSelectedCommand = new Command(DeleteSelectedRules);
            #endregion
        }
        #endregion
    }
}
