/*
 * Lets the UI edit split ring hanger settings. The split ring type is combined from the given
 * settings or reset to DEFAULT, while the shared mono-rod values stay with MonoRodHangerViewModel.
 * The MEF export registers it as an IHangerViewModel.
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
    public class SplitRingHangerViewModel : MonoRodHangerViewModel<SplitRingHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.SplitRingHangerType = SplitRingHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            IEnumerable<SplitRingHangerSettings> splitRingHangerSettings = hangerSettings.Cast<SplitRingHangerSettings>();
            // The type is combined from all given settings before the base class processes the
            // shared values.
            Model.SplitRingHangerType = DirectShapeVariesParameterUtils.GetVariesValue(
                splitRingHangerSettings.Select(properties => properties.SplitRingHangerType)
                );
            base.UpdateBySettings(hangerSettings);
        }
    }
}
