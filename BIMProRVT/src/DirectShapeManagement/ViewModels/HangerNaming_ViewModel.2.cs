using DirectShapeManagement.Models;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// Base view model holding the hanger naming settings of <typeparamref name="T"/>
    /// </summary>
    public abstract class HangerNaming_ViewModel<T> : IViewModel, IHangerNamingViewModel where T : DraggableSetting
    {
        #region Private Members

        /// <summary>
        /// One settings set per hanger type; each property setter raises a change notice so the
        /// bound panel swaps its content.
        /// </summary>
        HangerNamingDraggableSettings_ViewModel<T> _singleRodHangerSettings;

        HangerNamingDraggableSettings_ViewModel<T> _trapezeHangerSettings;

        HangerNamingDraggableSettings_ViewModel<T> _toughwireHangerSettings;

        HangerNamingDraggableSettings_ViewModel<T> _toughwireTrapezeHangerSettings;

        HangerNamingDraggableSettings_ViewModel<T> _strapHangerSettings;

        /// <summary>
        /// Level abbreviations for the current document, used in hanger names.
        /// </summary>
        List<LevelsAbbreviation> _levels;

        #endregion // Private Members

        #region Public Memebers

        #region Properties

        /// <summary>
        /// Property holding the <see cref="HangerNamingDraggableSettings_ViewModel{T}"/> for single rod <see cref="Hanger_ViewModel"/>s
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> SingleRodHangerSettings
        {
            get => _singleRodHangerSettings;
            set
            {
                _singleRodHangerSettings = value;
                NotifyPropertyChanged(nameof(SingleRodHangerSettings));
            }
        }

        /// <summary>
        /// Property holding the <see cref="HangerNamingDraggableSettings_ViewModel{T}"/> for trapeze <see cref="Hanger_ViewModel"/>s
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> TrapezeHangerSettings
        {
            get => _trapezeHangerSettings;
            set
            {
                _trapezeHangerSettings = value;
                NotifyPropertyChanged(nameof(TrapezeHangerSettings));
            }
        }

        /// <summary>
        /// Property holding the <see cref="HangerNamingDraggableSettings_ViewModel{T}"/> for toughwire <see cref="Hanger_ViewModel"/>s
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> ToughwireHangerSettings
        {
            get => _toughwireHangerSettings;
            set
            {
                _toughwireHangerSettings = value;
                NotifyPropertyChanged(nameof(ToughwireHangerSettings));
            }
        }

        /// <summary>
        /// Property holding the <see cref="HangerNamingDraggableSettings_ViewModel{T}"/> for toughwire trapeze <see cref="Hanger_ViewModel"/>s
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> ToughwireTrapezeHangerSettings
        {
            get => _toughwireTrapezeHangerSettings;
            set
            {
                _toughwireTrapezeHangerSettings = value;
                NotifyPropertyChanged(nameof(ToughwireTrapezeHangerSettings));
            }
        }

        /// <summary>
        /// Property holding the <see cref="HangerNamingDraggableSettings_ViewModel{T}"/> for <see cref="Strap_ViewModel"/>s  
        /// </summary>
        public virtual HangerNamingDraggableSettings_ViewModel<T> StrapHangerSettings
        {
            get => _strapHangerSettings;
            set
            {
                _strapHangerSettings = value;
                NotifyPropertyChanged(nameof(StrapHangerSettings));
            }
        }

        /// <summary>
        /// Property holding the <see cref="List{T}"/> of the available revit levels in the current document
        /// </summary>
        public virtual List<LevelsAbbreviation> Levels
        {
            get => _levels;
            set
            {
                _levels = value;
                NotifyPropertyChanged(nameof(Levels));
            }
        }

        /// <summary>
        /// Property holding the round up type to be used
        /// </summary>
        public virtual string RodLengthRounding { get; set; }

        /// <summary>
        /// Property holding the round up type to be used
        /// </summary>
        public virtual string StrutLengthRounding { get; set; }

        /// <summary>
        /// Property holding True if the popup is currently open, False otherwise.
        /// </summary>
        public bool PopupOpened { get => Get<bool>(); set => SetNotify(value); }

        #endregion //Properties

        #region Methods

        /// <inheritdoc/>
        public virtual void OnApply()
        {
        }

        /// <inheritdoc/>
        public virtual void OnClosed()
        {
        }
        
        /// <summary>
        /// Each reset restores only its own hanger type's naming settings, leaving the other types
        /// as they are.
        /// </summary>
        public abstract void ResetTrapezeSettings();

        public abstract void ResetSingleRodSettings();

        public abstract void ResetToughwireSettings();

        public abstract void ResetToughwireTrapezeSettings();

        public abstract void ResetStrapSettings();
        #endregion //Methods

        #endregion //Public Memebers
    }
}
