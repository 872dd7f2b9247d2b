/*
 * Lets the UI edit pipe/conduit clamp hanger settings, adding the clamp type to what
 * MonoRodHangerViewModel already handles. The MEF export lets composition find it as an
 * IHangerViewModel. Both overrides set the clamp type and leave the rest to the base class.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using CompositionExport = System.ComponentModel.Composition.ExportAttribute;

using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.UI.ViewModel
{
    [CompositionExport(typeof(IHangerViewModel))]
    public class PipeConduitClampHangerViewModel : MonoRodHangerViewModel<PipeConduitClampHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.PipeConduitClampHangerType = PipeConduitClampHangerTypes.DEFAULT;
        }

        /// <summary>
        /// Cast is deferred, so a settings object of another type throws InvalidCastException only
        /// when the sequence is enumerated, not on this line.
        /// </summary>
        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            IEnumerable<PipeConduitClampHangerSettings> pipeConduitClampHangerSettings = hangerSettings.Cast<PipeConduitClampHangerSettings>();
            Model.PipeConduitClampHangerType = DirectShapeVariesParameterUtils.GetVariesValue(
                pipeConduitClampHangerSettings.Select(properties => properties.PipeConduitClampHangerType)
                );
            base.UpdateBySettings(hangerSettings);
        }
    }
}
