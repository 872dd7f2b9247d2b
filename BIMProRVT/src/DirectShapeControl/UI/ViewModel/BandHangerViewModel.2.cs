/*
 * Edits settings for band hangers on top of the mono-rod base view model. Resetting or merging the
 * band-specific hanger type is done first, and then the base class handles the shared fields.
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
    public class BandHangerViewModel : MonoRodHangerViewModel<BandHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();
            // Only the band type is handled here, and it is reset after the base fields.
            Model.BandHangerType = BandHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            // Cast throws on enumeration if any element is not a BandHangerSettings.
            IEnumerable<BandHangerSettings> settings = hangerSettings.Cast<BandHangerSettings>();
            // The band types of all selected hangers are combined through GetVariesValue, and then
            // the base class merges the remaining fields.
            Model.BandHangerType = settings.Select(properties => properties.BandHangerType).GetVariesValue();
            base.UpdateBySettings(hangerSettings);
        }
    }
}
