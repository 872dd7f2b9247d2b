/*
 * Lets the UI edit teardrop hanger settings, handling the teardrop type on top of
 * MonoRodHangerViewModel and registering through MEF as an IHangerViewModel.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Utils;
using CompositionExport = System.ComponentModel.Composition.ExportAttribute;

using System.Linq;
using System.Collections.Generic;

namespace DirectShapeControl.UI.ViewModel
{
    [CompositionExport(typeof(IHangerViewModel))]
    public class TearDropHangerViewModel : MonoRodHangerViewModel<TearDropHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.TearDropHangerType = TearDropHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Assumes every item is a TearDropHangerSettings; the deferred Cast throws
            // InvalidCastException on the first other item once the sequence is read.
            IEnumerable<TearDropHangerSettings> tearDropHangerSettings = hangerSettings.Cast<TearDropHangerSettings>();
            Model.TearDropHangerType = DirectShapeVariesParameterUtils.GetVariesValue(
                tearDropHangerSettings.Select(properties => properties.TearDropHangerType)
                );
            base.UpdateBySettings(hangerSettings);
        }
    }
}
