/*
 * Lets the UI edit pipe roller hanger settings, adding the roller type to what
 * MonoRodHangerViewModel handles; the MEF export makes it discoverable as an IHangerViewModel.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Utils;
using CompositionExport = System.ComponentModel.Composition.ExportAttribute;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    [CompositionExport(typeof(IHangerViewModel))]
    public class PipeRollerHangerViewModel : MonoRodHangerViewModel<PipeRollerHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.PipeRollerHangerType = PipeRollerHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Every element must be a PipeRollerHangerSettings; Cast is deferred, so a mismatch
            // throws InvalidCastException when the sequence is read rather than here.
            IEnumerable<PipeRollerHangerSettings> pipeRollerHangerSettings = hangerSettings.Cast<PipeRollerHangerSettings>();
            Model.PipeRollerHangerType = DirectShapeVariesParameterUtils.GetVariesValue(
                pipeRollerHangerSettings.Select(properties => properties.PipeRollerHangerType)
                );
            base.UpdateBySettings(hangerSettings);
        }
    }
}
