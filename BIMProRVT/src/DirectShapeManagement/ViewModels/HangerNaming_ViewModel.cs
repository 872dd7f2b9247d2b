using DirectShapeManagement.Models;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// Hanger Naming ViewModel
    /// </summary>
    public abstract class HangerNaming_ViewModel<T> : IViewModel, IHangerNamingViewModel where T : DraggableSetting
    {

        //BACKING PROPERTIES
        private HangerNamingDraggableSettings_ViewModel<T> _singleRodHangerSettings;
        /// <summary>
        /// Each hanger type keeps its own settings object, so a change to one layout does not
        /// affect the others.
        /// </summary>
        private HangerNamingDraggableSettings_ViewModel<T> _trapezeHangerSettings;
        private HangerNamingDraggableSettings_ViewModel<T> _toughwireHangerSettings;
        private HangerNamingDraggableSettings_ViewModel<T> _toughwireTrapezeHangerSettings;
        private HangerNamingDraggableSettings_ViewModel<T> _strapHangerSettings;
        /// <summary>
        /// Levels has a backing field and a change notice, unlike the two rounding values.
        /// </summary>
        private List<LevelsAbbreviation> _levels;


        /// <summary>
        /// Reset Command for Trapezes
        /// </summary>
        public abstract void ResetTrapezeSettings();

        /// <summary>
        /// Reset Command for Single Rod
        /// </summary>
        public abstract void ResetSingleRodSettings();

        /// <summary>
        /// Reset Command for Toughwire
        /// </summary>
        public abstract void ResetToughwireSettings();

        /// <summary>
        /// Reset Command for ToughwireTrapezes
        /// </summary>
        public abstract void ResetToughwireTrapezeSettings();

        /// <summary>
        /// Reset Command for Strap
        /// </summary>
        public abstract void ResetStrapSettings();

        /// <summary>
        /// Single Rod Hanger Settings
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> SingleRodHangerSettings
        {
            // Null until a subclass or caller assigns it, so bindings see an empty layout until
            // then.
            get => _singleRodHangerSettings;
            set
            {
                // Always raises a change notice, even when the same object is assigned again.
                _singleRodHangerSettings = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Trapeze Hanger Settings
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> TrapezeHangerSettings
        {
            get => _trapezeHangerSettings;
            set
            {
                _trapezeHangerSettings = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Toughwire Hanger Settings
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> ToughwireHangerSettings
        {
            get => _toughwireHangerSettings;
            set
            {
                _toughwireHangerSettings = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Toughwire Trapeze Hanger Settings
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> ToughwireTrapezeHangerSettings
        {
            get => _toughwireTrapezeHangerSettings;
            set
            {
                _toughwireTrapezeHangerSettings = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// Strap Hanger Settings
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> StrapHangerSettings
        {
            get => _strapHangerSettings;
            set
            {
                _strapHangerSettings = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Rounding Value for Rod Length
        /// </summary>
        public virtual string RodLengthRounding { get; set; }

        /// <summary>
        /// Rounding Value for Strut Length
        /// </summary>
        public virtual string StrutLengthRounding { get; set; }

        /// <summary>
        /// Levels
        /// </summary>
        public virtual List<LevelsAbbreviation> Levels
        {
            get => _levels;
            set
            {
                _levels = value;
                NotifyPropertyChanged();
            }
        }
        /// <summary>
        /// PopupOpened
        /// </summary>
        public bool PopupOpened
        {
            // Read and written through the base class's named-value store rather than a field.
            get => Get<bool>();
            set => SetNotify(value);
        }



        /// <summary>
        /// Does nothing here. Subclasses override it to act when the settings are applied.
        /// </summary>
        public virtual void OnApply()
        {

        }

        /// <summary>
        /// Does nothing here. Subclasses override it to act when the window closes.
        /// </summary>
        public virtual void OnClosed()
        {

        }

        protected HangerNaming_ViewModel()
        {

        }

    }
}
