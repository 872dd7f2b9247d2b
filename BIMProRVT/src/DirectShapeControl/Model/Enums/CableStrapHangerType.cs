/*
 * Registers one cable hanger type with the composition container under its Id string. Its settings
 * come from CableStrapHangerSettings.GetDefault, and its wire-diameter choices come from the
 * view-model helper called with false.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.Model.Hangers.Settings;

namespace DirectShapeControl.Model.Enums
{
    [Export(typeof(CableHangerType))]
    public class CableStrapHangerType : CableHangerType
    {
        public override string Id => "ToughLock";

        public override HangerSettings GetSettings()
        {
            return CableStrapHangerSettings.GetDefault();
        }

        public override List<DefaultItem> GetWireDiameters()
        {
            return HangerViewModelUtils.GetPossibleCableStrapHangerWires(false);
        }
    }
}
