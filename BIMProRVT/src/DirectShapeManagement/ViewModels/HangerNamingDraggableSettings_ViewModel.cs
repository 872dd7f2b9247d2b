using DirectShapeManagement.Models.SettingsConfiguration;
using System.Collections.ObjectModel;

namespace DirectShapeManagement.ViewModels
{
    /// <summary>
    /// Hanger Naming Draggable Settings
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class HangerNamingDraggableSettings_ViewModel<T> : NamingDraggableSettings_ViewModel<T> , IHangerNamingDraggableViewModel  where T : DraggableSetting
    {
        /// <summary>
        /// Settings Abbreviation
        /// </summary>
        public abstract DraggableSetting Abbreviation { get; }

        /// <summary>
        /// Settings RodLength
        /// </summary>
        public abstract DraggableSetting RodLength { get; }

        /// <summary>
        /// Settings RodSize
        /// </summary>
        public abstract DraggableSetting RodSize { get; }

        /// <summary>
        /// Settings SpoolName
        /// </summary>
        public abstract DraggableSetting SpoolName { get; }
        /// <summary>
        /// Available Hanger Naming Draggable Settings 
        /// </summary>
        public abstract DraggableSetting[] RevitSettings { get; }
        /// <summary>
        /// The draggable choices offered are exactly the subclass's RevitSettings, so changing that
        /// array changes what a user can place.
        /// </summary>
        public override DraggableSetting[] AvailableSettings => RevitSettings;



        /// <summary>
        /// SystemServicesAbbreviation - not applicable to hangers
        /// </summary>
        public override DraggableSetting SystemServicesAbbreviation => null;


        #region Constructors

        /// <summary>
        /// Hanger Naming Draggable Settings Constructor
        /// </summary>
        /// <param name="draggableSettings">list of draggable settings</param>

        protected HangerNamingDraggableSettings_ViewModel(ObservableCollection<T> draggableSettings, bool isMultiple = false) : base(draggableSettings, isMultiple)
        {
        }

        #endregion


    }
}
