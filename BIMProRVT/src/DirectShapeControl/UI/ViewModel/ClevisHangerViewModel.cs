/*
 * View model for the clevis hanger, exported to MEF as an IHangerViewModel. It adds the clevis
 * type on top of the shared mono-rod logic and handles that type before delegating to the base
 * reset or update.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    public class ClevisHangerViewModel : MonoRodHangerViewModel<ClevisHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();

            // Set after the base reset so it ends at DEFAULT.
            Model.Type = ClevisHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            var specificSettings = hangerSettings.Cast<ClevisHangerSettings>();
            // Merges the selected hangers' clevis types into one value; Cast throws if an item is
            // of another settings type.
            Model.Type = DirectShapeVariesParameterUtils.GetVariesValue(specificSettings.Select(properties => properties.Type));

            base.UpdateBySettings(hangerSettings);
        }
    }
}
