/*
 * Supplies the Revit setting instances to the shared draggable-settings view model. Each
 * overridden property returns the matching static member of DraggableRevitSettings. RevitSettings
 * returns one array built by reflection over that class's public properties. Because the static
 * field and constructor belong to each closed generic type, the array is built once per distinct
 * T, not once overall.
 */
using DirectShapeManagement.Models.SettingsConfiguration;
using DirectShapeManagement.ViewModels;
using DirectShapeRevitManagement.Settings;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace DirectShapeRevitManagement.ViewModel
{
    public class HangerNamingDraggableSettingsRevit_ViewModel<T> : HangerNamingDraggableSettings_ViewModel<T> where T : DraggableSetting
    {
        /// <summary>
        /// Shared by every instance with the same T and never reassigned after the static
        /// constructor, so all those instances hand out the same array object.
        /// </summary>
        static private DraggableSetting[] _draggableSettings;

        static HangerNamingDraggableSettingsRevit_ViewModel()
        {
            // GetValue(null) reads each property as static. A property whose value is not a
            // DraggableRevitSetting becomes a null entry through the as cast, rather than an
            // error.
            DraggableSetting[] draggableSettings = typeof(DraggableRevitSettings)
                .GetProperties()
                .Select(prop => prop.GetValue(null) as DraggableRevitSetting)
                .ToArray();

            _draggableSettings = draggableSettings;
        }

        public HangerNamingDraggableSettingsRevit_ViewModel(ObservableCollection<T> names, bool isMultiple = false) : base(names, isMultiple)
        {
        }

        public override DraggableSetting NumberIncrement => DraggableRevitSettings.NumberIncrement;

        public override DraggableSetting Abbreviation => DraggableRevitSettings.Abbreviation;

        public override DraggableSetting RodLength => DraggableRevitSettings.RodLength;

        public override DraggableSetting RodSize => DraggableRevitSettings.RodSize;

        public override DraggableSetting SystemAbbreviation => DraggableRevitSettings.SystemAbbreviation;

        public override DraggableSetting PackageName => DraggableRevitSettings.PackageName;

        public override DraggableSetting SpoolName => DraggableRevitSettings.SpoolName;

        public override DraggableSetting Level => DraggableRevitSettings.Level;

        public override DraggableSetting Text => DraggableRevitSettings.Text;

        public override DraggableSetting Dash => DraggableRevitSettings.Dash;

        public override DraggableSetting Underscore => DraggableRevitSettings.Underscore;

        public override DraggableSetting[] RevitSettings => _draggableSettings;
    }
}
