/*
 * Exported cable hanger type registered under Id "StrutLock". It returns the
 * CableUnistrutHangerSettings defaults and lists wire choices from strut lock catalog dimensions,
 * which is the same wire source the clevis type uses.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json;
using DirectShapeModel.Hangers.Settings;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.UI.ViewModel.SelectLists;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeModel.CableHangerSystems.WireLockingDevices.Dimensions.StrutLocks;

namespace DirectShapeModel.Enums
{
	[Export(typeof(CableHangerType))]
	public class CableMultiTierHangerType : CableHangerType
	{
		/// <summary>
		/// CableMultiTierHangerTypesEnumConverter reads this same text as
		/// CableMultiTierHangerTypes.DEFAULT.
		/// </summary>
		public override string Id => "StrutLock";

		public override HangerSettings GetSettings()
		{
			return CableUnistrutHangerSettings.GetDefault();
		}

		public override List<DefaultItem> GetWireDiameters()
		{
			return HangerViewModelUtils.GetPossibleWires<StrutLockDimensions>(false);
		}
	}
}
