/*
 * Exported cable hanger type keyed "Cable Clevis" that returns the default clevis hanger settings
 * and lists wire choices from strut lock catalog dimensions.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.StrutLocks;
using DirectShapeModel.Hangers.Settings.Cable;

namespace DirectShapeModel.Enums.CableHangers
{
	[Export(typeof(CableHangerType))]
	public class CableClevisHangerType:CableHangerType
	{
		/// <summary>
		/// This Id is the key in CableHangerTypesManager, so it must be unique among exported
		/// types; a duplicate makes Dictionary.Add throw while the manager is built.
		/// </summary>
		public override string Id => "Cable Clevis";

		public override HangerSettings GetSettings()
		{
			return CableClevisHangerSettings.GetDefault();
		}

		public override List<DefaultItem> GetWireDiameters()
		{
			return HangerViewModelUtils.GetPossibleWires<StrutLockDimensions>(false);
		}
	}
}
