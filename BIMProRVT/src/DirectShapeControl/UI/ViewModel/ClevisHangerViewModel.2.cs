/*
 * Edits settings for clevis hangers on top of the mono-rod base view model. Only the clevis type
 * is handled here, both on reset and when merging the selected hangers, and everything else is
 * delegated to the base class.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    public class ClevisHangerViewModel : MonoRodHangerViewModel<ClevisHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            // The base fields are reset first, and then the clevis type is set back to its
            // default.
            Model.Type = ClevisHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast throws on enumeration if any selected settings are not ClevisHangerSettings.
            IEnumerable<ClevisHangerSettings> settings = hangerSettings.Cast<ClevisHangerSettings>();
            // The clevis types are combined through GetVariesValue before the base class merges
            // the shared fields.
            Model.Type = settings.Select(properties => properties.Type).GetVariesValue();
            base.UpdateBySettings(hangerSettings);
        }
    }
}
