/*
 * Names spool elements with the generic naming view model, constructed in single mode. Its naming
 * elements come from the DraggableSettings definitions. The choices it offers come from an array
 * supplied after construction through SetAvailableSettings.
 */
using DirectShapeManagement.Models.SettingsConfiguration;
using System.Collections.ObjectModel;

namespace DirectShapeManagement.ViewModels
{
    public class SpoolNamingDraggableSettings_ViewModel : NamingDraggableSettings_ViewModel<DraggableSetting>
    {
        /// <summary>
        /// Starts as an empty array so that AvailableSettings never returns null.
        /// </summary>
        private DraggableSetting[] _availableSettings = new DraggableSetting[0];

        /// <summary>
        /// These return the shared DraggableSettings entries, the same source whose Text entry the
        /// base uses in CanBeEdited to decide which elements are editable.
        /// </summary>
        public override DraggableSetting NumberIncrement => DraggableSettings.NumberIncrement;
        public override DraggableSetting Level => DraggableSettings.Level;
        public override DraggableSetting Text => DraggableSettings.Text;
        public override DraggableSetting Dash => DraggableSettings.Dash;
        public override DraggableSetting Underscore => DraggableSettings.Underscore;
        public override DraggableSetting SystemAbbreviation => DraggableSettings.SystemAbbreviation;
        public override DraggableSetting SystemServicesAbbreviation => DraggableSettings.SystemServicesAbbreviation;
        public override DraggableSetting PackageName => DraggableSettings.PackageName;

        public override DraggableSetting[] AvailableSettings => _availableSettings;

        public void SetAvailableSettings(DraggableSetting[] settings)
        {
            // A null argument becomes an empty array, which keeps the non-null guarantee.
            _availableSettings = settings ?? new DraggableSetting[0];
        }

        /// <summary>
        /// ============= Spool Naming =============
        /// </summary>
        public SpoolNamingDraggableSettings_ViewModel(ObservableCollection<DraggableSetting> draggableSettings)
            : base(draggableSettings, isMultiple: false)
        {

        }
    }
}
