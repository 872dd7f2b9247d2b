using DirectShapeManagement.Models.SettingsConfiguration;
using System.Collections.ObjectModel;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// Naming settings for one hanger type; the settings offered for dragging are limited to
    /// RevitSettings.
    /// </summary>
    public abstract class HangerNamingDraggableSettings_ViewModel<T> : NamingDraggableSettings_ViewModel<T>, IHangerNamingDraggableViewModel where T : DraggableSetting
    {
        #region Public Members

        #region Properties

        /// <summary>
        /// Property holding the default <see cref="DraggableSetting"/> used for the abbreviation
        /// </summary>
        public abstract DraggableSetting Abbreviation { get; }

        /// <summary>
        /// Property holding the default <see cref="DraggableSetting"/> used for the spool rod length
        /// </summary>
        public abstract DraggableSetting RodLength { get; }

        /// <summary>
        /// Property holding the default <see cref="DraggableSetting"/> used for the spool rod size
        /// </summary>
        public abstract DraggableSetting RodSize { get; }

        /// <summary>
        /// Property holding the default <see cref="DraggableSetting"/> used for the spool name
        /// </summary>
        public abstract DraggableSetting SpoolName { get; }

        /// <inheritdoc/>
        public override DraggableSetting SystemServicesAbbreviation => null;

        /// <summary>
        /// The settings that can be used to build a name for this hanger type.
        /// </summary>
        public abstract DraggableSetting[] RevitSettings { get; }

        /// <summary>
        /// System services abbreviation is returned as null above, so only these Revit settings are
        /// offered.
        /// </summary>
        public override DraggableSetting[] AvailableSettings => RevitSettings;

        #endregion //Properties

        #region Constructor

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="draggableSettings">The collection of selected <see cref="DraggableSetting"/></param>
        protected HangerNamingDraggableSettings_ViewModel(ObservableCollection<T> draggableSettings, bool isMultiple = false) : base(draggableSettings, isMultiple)
        {
        }


        #endregion //Constructor

        #endregion //Public Members
    } // class
} // namespace
