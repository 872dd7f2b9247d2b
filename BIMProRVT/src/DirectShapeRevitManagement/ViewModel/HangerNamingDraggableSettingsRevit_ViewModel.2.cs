/*
 * Supplies the Revit-specific set of draggable naming tokens to the shared draggable-settings view
 * model. Each token property returns the matching static value from DraggableRevitSettings, so
 * every instance hands out the same shared setting objects. The full token array is built once by
 * reflection and then returned by RevitSettings. The names collection and the multiple flag pass
 * straight to the base constructor; nothing here changes them.
 */
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeManagement.ViewModels;
using DirectShapeRevitManagement.Settings;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace DirectShapeRevitManagement.ViewModel
{
    public class HangerNamingDraggableSettingsRevit_ViewModel<T> : HangerNamingDraggableSettings_ViewModel<T>
        where T : DraggableSetting
    {
        /// <summary>
        /// Because this static field sits in a generic class, each closed type T gets its own copy,
        /// filled by its own run of the static constructor.
        /// </summary>
        private static DraggableSetting[] _draggableSettings;
        static HangerNamingDraggableSettingsRevit_ViewModel()
        {
            // GetValue(null) reads static properties only, so an instance property on
            // DraggableRevitSettings would throw here. A property of another type becomes null
            // through the as cast. Reflection does not promise any property order, so the array
            // order should not be relied on.
            var draggableSettings = typeof(DraggableRevitSettings).GetProperties().Select(prop => prop.GetValue(null) as DraggableRevitSetting).ToArray();
            _draggableSettings = draggableSettings;
        }

        public HangerNamingDraggableSettingsRevit_ViewModel(ObservableCollection<T> names, bool isMultiple = false) : base(names, isMultiple)
        { }

        public override DraggableSetting NumberIncrement
        {
            get
            {
                return DraggableRevitSettings.NumberIncrement;
            }
        }

        public override DraggableSetting Abbreviation
        {
            get
            {
                return DraggableRevitSettings.Abbreviation;
            }
        }

        public override DraggableSetting RodLength
        {
            get
            {
                return DraggableRevitSettings.RodLength;
            }
        }

        public override DraggableSetting RodSize
        {
            get
            {
                return DraggableRevitSettings.RodSize;
            }
        }

        public override DraggableSetting SystemAbbreviation
        {
            get
            {
                return DraggableRevitSettings.SystemAbbreviation;
            }
        }

        public override DraggableSetting PackageName
        {
            get
            {
                return DraggableRevitSettings.PackageName;
            }
        }

        public override DraggableSetting SpoolName
        {
            get
            {
                return DraggableRevitSettings.SpoolName;
            }
        }

        public override DraggableSetting Level
        {
            get
            {
                return DraggableRevitSettings.Level;
            }
        }

        public override DraggableSetting Text
        {
            get
            {
                return DraggableRevitSettings.Text;
            }
        }

        public override DraggableSetting Dash
        {
            get
            {
                return DraggableRevitSettings.Dash;
            }
        }

        public override DraggableSetting Underscore
        {
            get
            {
                return DraggableRevitSettings.Underscore;
            }
        }

        /// <summary>
        /// Returns the shared cached array itself, so any change to an element or slot is seen by
        /// every instance with the same T.
        /// </summary>
        public override DraggableSetting[] RevitSettings { get => _draggableSettings; }
    }
}
