/*
 * Edits settings for adjustable swivel ring hangers on top of the shared mono-rod view model,
 * adding one hanger-type field. That field is reset alongside the base fields and merged from the
 * selected hangers before the base merges the rest.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    public class AdjustableSwivelRingHangerViewModel : MonoRodHangerViewModel<AdjustableSwivelRingHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            // The base reset runs first, and then only this hanger's own type is set back to its
            // default.
            Model.AdjustableSwivelRingHangerType = AdjustableSwivelRingHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Every element must be an AdjustableSwivelRingHangerSettings, or Cast throws when the
            // sequence is enumerated below.
            IEnumerable<AdjustableSwivelRingHangerSettings> settings = hangerSettings.Cast<AdjustableSwivelRingHangerSettings>();
            // The types of all selected hangers are combined into one value through GetVariesValue
            // before the base class applies the shared mono-rod fields.
            Model.AdjustableSwivelRingHangerType = settings.Select(properties => properties.AdjustableSwivelRingHangerType).GetVariesValue();
            base.UpdateBySettings(hangerSettings);
        }
    }
}
