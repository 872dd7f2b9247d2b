/*
 * Exported cable hanger type keyed "SquareLock" that returns square-lock settings built with the
 * DEFAULT variant and lists wire choices from square lock catalog dimensions.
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
	public class CableSquareLockHangerType : CableHangerType
	{
		public override string Id => "SquareLock";

		public override HangerSettings GetSettings()
		{
			// Passing DEFAULT instead of PAD here is the only difference from the "SquareLock Pad"
			// hanger type.
			return CableSquareLockHangerSettings.GetDefault(CableSquareLockHangerTypes.DEFAULT);
		}

		public override List<DefaultItem> GetWireDiameters()
		{
			return HangerViewModelUtils.GetPossibleWires<SquareLockDimensions>(false);
		}
	}
}
