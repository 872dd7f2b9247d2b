/*
 * Fills a J hanger's settings from the selected hangers: JType is combined across them by
 * GetVariesValue and is reset to DEFAULT when the state is unknown. All other values are left to
 * the mono-rod base class.
 */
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
    public class JHangerViewModel : MonoRodHangerViewModel<JHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            Model.JType = JHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast throws InvalidCastException if any item is not a JHangerSettings.
            var jSettings = hangerSettings.Cast<JHangerSettings>();
            Model.JType = DirectShapeVariesParameterUtils.GetVariesValue(jSettings.Select(properties => properties.JType));

            base.UpdateBySettings(hangerSettings);
        }
    }
}
