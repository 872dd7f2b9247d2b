/*
 * View model for the adjustable swivel ring hanger, exported to MEF as an IHangerViewModel, that
 * adds one hanger type value on top of the shared mono-rod behaviour. Both overrides first handle
 * that type, or leave it to the base class, and pass all other values to the base class.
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
    public class AdjustableSwivelRingHangerViewModel : MonoRodHangerViewModel<AdjustableSwivelRingHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();

            // Runs after the base reset, so the type ends at DEFAULT even if the base reset
            // touched the model.
            Model.AdjustableSwivelRingHangerType = AdjustableSwivelRingHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast is lazy, so a non-matching item throws InvalidCastException when the Select
            // below is enumerated.
            var specificSettings = hangerSettings.Cast<AdjustableSwivelRingHangerSettings>();
            // The selected hangers' types are collapsed into one value before the base update
            // runs.
            Model.AdjustableSwivelRingHangerType = DirectShapeVariesParameterUtils.GetVariesValue(specificSettings.Select(properties => properties.AdjustableSwivelRingHangerType));

            base.UpdateBySettings(hangerSettings);
        }
    }
}
