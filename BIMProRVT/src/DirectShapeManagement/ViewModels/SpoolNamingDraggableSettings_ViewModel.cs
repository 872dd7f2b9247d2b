/*
 * Ties the generic naming view model to DraggableSetting itself and answers each named piece from
 * the shared DraggableSettings members. AvailableSettings starts empty and changes only through
 * SetAvailableSettings, which turns null into an empty array, so the getter never returns null.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using DirectShapeManagement.Models.SettingsConfiguration;
using BradeLia.ViewModels;
using BradeLia.UI.Extensions;

namespace DirectShapeManagement.ViewModels
{
    public class SpoolNamingDraggableSettings_ViewModel : NamingDraggableSettings_ViewModel<DraggableSetting>
    {
        private DraggableSetting[] _availableSettings = Array.Empty<DraggableSetting>();
        
        public override DraggableSetting NumberIncrement => DraggableSettings.NumberIncrement;
        public override DraggableSetting Level => DraggableSettings.Level;
        public override DraggableSetting Text => DraggableSettings.Text;
        public override DraggableSetting Dash => DraggableSettings.Dash;
        public override DraggableSetting Underscore => DraggableSettings.Underscore;
        public override DraggableSetting SystemAbbreviation => DraggableSettings.SystemAbbreviation;
        public override DraggableSetting SystemServicesAbbreviation => DraggableSettings.SystemServicesAbbreviation;
        public override DraggableSetting PackageName => DraggableSettings.PackageName;

        public override DraggableSetting[] AvailableSettings => this._availableSettings;

        public void SetAvailableSettings(DraggableSetting[] settings) =>
            this._availableSettings = settings ?? Array.Empty<DraggableSetting>();

        /// <summary>
        /// No isMultiple argument is passed, so IsMultiple starts false and Example uses
        /// SettingsExample until the property is set.
        /// </summary>
        public SpoolNamingDraggableSettings_ViewModel(ObservableCollection<DraggableSetting> draggableSettings)
            : base(draggableSettings)
        {
        }
    }
}
