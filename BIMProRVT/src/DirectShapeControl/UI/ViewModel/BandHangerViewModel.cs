/*
 * View model for the band hanger, exported to MEF as an IHangerViewModel. It adds the band hanger
 * type on top of the shared mono-rod logic and handles that type before delegating to the base
 * reset or update.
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
    public class BandHangerViewModel : MonoRodHangerViewModel<BandHangerSettings>
    {
        public override void SetToUknown()
        {
            base.SetToUknown();

            // Applied after the base reset so the type ends at DEFAULT.
            Model.BandHangerType = BandHangerTypes.DEFAULT;
        }

        public override void UpdateBySettings(IEnumerable<HangerSettings> hangerSettings)
        {
            var bandHangerSettings = hangerSettings.Cast<BandHangerSettings>();
            // Cast throws if any selected settings are not band hanger settings; the types are
            // merged into one value before the base class fills the rest.
            Model.BandHangerType = DirectShapeVariesParameterUtils.GetVariesValue(bandHangerSettings.Select(properties => properties.BandHangerType));

            base.UpdateBySettings(hangerSettings);
        }
    }
}
