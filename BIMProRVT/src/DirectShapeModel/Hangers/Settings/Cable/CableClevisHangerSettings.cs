/*
 * Settings for a single cable clevis hanger on round systems: identity strings, the hanger subtype
 * and a list of trapeze wires. A condition is chosen from the widest MEP size. Applying a
 * condition or a placement rule re-selects a strut lock wire locking device for each wire, looked
 * up in the catalog by diameter. GetDefault builds a starting configuration with one
 * D-clip-anchored wire and no conditions, and Clone copies through the base copy constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeControl.Model;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums.CableHangers;
using DirectShapeRevitModel;
using Galrinix;
using Newtonsoft.Json;
using BradeLia.Maths;

namespace DirectShapeModel.Hangers.Settings.Cable
{
	public class CableClevisHangerSettings : CableHangerSettings, IPlacementConditionUpdateable
	{
		#region Properties

		public override string Abbreviation => "CCH";

		public override string Name => "Cable Clevis Hanger";

		public override string HangerVisualName => "Cable Clevis Hanger";

		public override MepSystemShape MepSupport => MepSystemShape.ROUND;

		public override DirectShapeControl.Model.Enums.HangerTypes HangerShape => DirectShapeControl.Model.Enums.HangerTypes.CABLE_CLEVIS;

		public override DirectShapeControl.Model.Enums.HangerAssignmentTypes AssignmentType => DirectShapeControl.Model.Enums.HangerAssignmentTypes.SINGLE;

		/// <summary>
		/// The cast throws InvalidCastException if CableHangerType holds an enum of another type.
		/// </summary>
		private CableClevisHangerTypes CableClevisHangerType => (CableClevisHangerTypes)CableHangerType;

		/// <summary>
		/// Excluded from JSON, so a deserialized instance gets this value from the initializer or
		/// the constructors and not from the stream.
		/// </summary>
		[JsonIgnore]
		public override Enum CableHangerType { get; set; } = CableClevisHangerTypes.DEFAULT;

		/// <summary>
		/// Use only for serialization
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public override List<TrapezeWireModel> TrapezeWireModels { get; set; } = new List<TrapezeWireModel>();
		#endregion

		#region Constructors

		public CableClevisHangerSettings() : base()
		{
		}

		/// <summary>
		/// Arguments are passed to the base in its own order, which differs from this signature:
		/// mepSize, the subtype and totalWireLength move to after rotation.
		/// </summary>
		public CableClevisHangerSettings(
			string version, double mepSize, double totalWireLength, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings,
			List<string> mepIds, CableClevisHangerTypes cableClevisHangerType, bool snappingRequireUpdate, SpacingAndOffsets spacingAndOffsets,
			List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity,
			InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel,
			DirectShapeControl.Model.Enums.HangerFittingRotation rotation, List<TrapezeWireModel> trapezeWireModels)
			: base(
			   version, level, includeInsulation, rodAttachmentSettings,
			   mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
			   insulationSpecification, systemAbbreviation, linkedModel, rotation,
			   mepSize, cableClevisHangerType, totalWireLength, trapezeWireModels)
		{
		}

		/// <summary>
		/// Only Clone uses this constructor, and the base copy constructor does all the copying.
		/// </summary>
		private CableClevisHangerSettings(CableClevisHangerSettings settings)
			: base(settings)
		{
		}
		#endregion

		#region Methods

		public override HangerSettings Clone()
		{
			return new CableClevisHangerSettings(this);
		}

		internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
		{
			// Max throws InvalidOperationException on an empty list, so at least one size is
			// required.
			double maxWidth = mepSizes.Select(m => m.Width).Max();
			// When several sizes tie for the widest width, the first one wins. Example: widths 2,
			// 4, 4 with heights 1, 6, 3 pick the 4-by-6 size, and its larger side, 6, is then
			// tested.
			MepSize mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);
			// Returns the first single-hanger condition whose inclusive MepSizeMin to MepSizeMax
			// range, with a tolerance of 1e-06, contains that larger side. Returns null if no
			// condition matches, which is always the case with the empty condition list from
			// GetDefault.
			return Conditions.FirstOrDefault(cond =>
				HangerModelUtils.IsSingleHangerType(cond.HangerType) &&
				ScalarMath.IsGreaterThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMin, 1e-06) &&
				ScalarMath.IsLessThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMax, 1e-06));
		}

		public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
		{
			// The base runs before the type check, so its processing has already taken place when
			// a mismatched settings object triggers the ArgumentException.
			base.ProcessVariesParameters(oldHangerSettings);
			if (!(oldHangerSettings is CableClevisHangerSettings))
			{
				throw new ArgumentException(@"Not valid type of settings");
			}
		}

		public override void ApplyConditionParameters(HangerSettingsConditions condition)
		{
			base.ApplyConditionParameters(condition);
			// After the base applies the condition, the SKU of every wire is replaced by the
			// catalog's strut lock device for that wire's own diameter.
			TrapezeWireModels.ForEach(wire =>
			{
				wire.WireLockingDeviceSKU = CatalogRegister.Instance.GetWireLockingDevice(Enums.WireLockingDeviceTypes.STRUTLOCK, wire.Diameter);
			});
		}

		public override void UpdateByCondition(HangerPlacementRulesCondition condition)
		{
			base.UpdateByCondition(condition);
			TrapezeWireModels.ForEach(wire =>
			{
				WireLockingDeviceDimensions strutLockDimensions = CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(Enums.WireLockingDeviceTypes.STRUTLOCK, wire.Diameter).FirstOrDefault();
				// The first catalog match is used, and when there is none the SKU becomes an empty
				// string rather than null.
				wire.WireLockingDeviceSKU = strutLockDimensions?.Name ?? string.Empty;
			});
		}

		public static CableClevisHangerSettings GetDefault()
		{
			// The default has one looped wire, DW1, with a D-clip secondary anchor. DW1 is among
			// the wires DClipAssembly allows and not among those ThreadedStudAssembly allows.
			List<TrapezeWireModel> trapezeWireModels = new List<TrapezeWireModel>()
			{
				new TrapezeWireLoopModel(string.Format(Constants.Wires.NAME_PATTERN, 1), 1, "DW1", "DTWTOUGHLOCK01", "Bang-It+ 1/4\"", Enums.WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT)
			};

			// Positional arguments, in order: mepSize 1, totalWireLength 3, empty level,
			// insulation included, and rods attached to the nearest structure with Constants.AUTO.
			// Then no MEP ids, the DEFAULT subtype, no snapping update, default spacing, no
			// conditions, and zero hardware and coupling jam nut quantities. Last come an empty
			// system abbreviation, no linked model and no rotation.
			return new CableClevisHangerSettings(
					"0.0.16",
					1,
					3,
					string.Empty,
					true,
					new RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
					new List<string>(),
					CableClevisHangerTypes.DEFAULT,
					false,
					SpacingAndOffsets.Default,
					new List<HangerSettingsConditions>(),
					0,
					0,
					new InsulationSpecification(),
					string.Empty,
					null,
					DirectShapeControl.Model.Enums.HangerFittingRotation.NONE,
					trapezeWireModels);
		}
		#endregion
	}
}
