/*
 * Exported through MEF as an IHangerViewModel, and adds the J-type field to the mono-rod hanger
 * view model, both when resetting and when loading from the selected hangers' settings.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Model.Hangers;

namespace DirectShapeControl.UI.ViewModel
{
    [Export(typeof(IHangerViewModel))]
    public class JHangerViewModel : MonoRodHangerViewModel<JHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            // The base reset runs first, then JType falls back to DEFAULT.
            Model.JType = JHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Every element must be a JHangerSettings, or the cast fails during enumeration.
            IEnumerable<JHangerSettings> jHangerSettings = hangerSettings.Cast<JHangerSettings>();
            Model.JType = jHangerSettings.Select(properties => properties.JType).GetVariesValue();
            base.UpdateBySettings(hangerSettings);
        }
    }
}
