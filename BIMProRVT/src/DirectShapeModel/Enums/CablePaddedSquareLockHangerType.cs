/*
 * Exported cable hanger type keyed "SquareLock Pad" that returns square-lock settings built with
 * the PAD variant and lists wire choices from square lock catalog dimensions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.SquareLocks;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeModel.Hangers.Settings;

namespace DirectShapeModel.Enums
{
	[Export(typeof(CableHangerType))]
	public class CablePaddedSquareLockHangerType : CableHangerType
	{
		public override string Id => "SquareLock Pad";

		public override HangerSettings GetSettings()
		{
			// Passing PAD instead of DEFAULT here is the only difference from the "SquareLock"
			// hanger type.
			return CableSquareLockHangerSettings.GetDefault(CableSquareLockHangerTypes.PAD);
		}

		public override List<DefaultItem> GetWireDiameters()
		{
			return HangerViewModelUtils.GetPossibleWires<SquareLockDimensions>(false);
		}
	}
}
