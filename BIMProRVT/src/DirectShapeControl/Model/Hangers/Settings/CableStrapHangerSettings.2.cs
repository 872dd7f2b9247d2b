/*
 * Holds the settings for a cable strap hanger: a wire-based hanger for round MEP profiles,
 * assigned to a single run, with no rod. The subtype is stored in the base's untyped
 * CableHangerType and exposed as a typed CableStrapHangerType. MepSize is serialized under the
 * name PipeSize, and Wire is the first of the base's trapeze wire models. Clone goes through a
 * private copy constructor. When a condition is applied, every wire's locking device SKU is looked
 * up again from the catalog by wire diameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DirectShapeControl.Exceptions;
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeModel;
using DirectShapeModel.CableHangerSystems.Dimensions;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.Interfaces;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using RevitMEPModelManager.MEP_Model;
using System.Windows.Media.Media3D;
using DirectShapeControl.Model.FieldPoints;
using DirectShapeModel.Option;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class CableStrapHangerSettings : CableHangerSettings, IWireBased, IPlacementConditionUpdateable
    {
        [JsonIgnore]
        public override string Abbreviation => "CSH";

        public override string Name => "Cable Strap Hanger";

        public override string HangerVisualName => "Cable Strap Hanger";

        /// <summary>
        /// Pipe or Round-Duct profiles supported by this hanger
        /// </summary>
        [JsonIgnore]
        public override MepSystemShape MepSupport => MepSystemShape.ROUND;

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.CABLE_STRAP;

        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        /// <summary>
        /// Starts at DEFAULT and is excluded from JSON; the typed CableStrapHangerType property
        /// below is the one that is serialized.
        /// </summary>
        [JsonIgnore]
        public override Enum CableHangerType { get; set; } = CableStrapHangerTypes.DEFAULT;

        /// <summary>
        /// Different types for the Cable Strap hangers supported in Direct Shape
        /// </summary>
        public CableStrapHangerTypes CableStrapHangerType
        {
            get
            {
                // The cast requires CableHangerType to hold a CableStrapHangerTypes value. A
                // different enum type or null fails at run time.
                return (CableStrapHangerTypes)CableHangerType;
            }

            set
            {
                CableHangerType = value;
            }
        }

        /// <summary>
        /// Read and written under the JSON name PipeSize, with 0.03 filled in by Populate when the
        /// key is missing.
        /// </summary>
        [DefaultValue(0.03)]
        [JsonProperty(PropertyName = "PipeSize", NullValueHandling = NullValueHandling.Include, DefaultValueHandling = DefaultValueHandling.Populate)]
        public override double MepSize { get; set; }

        /// <summary>
        /// Gets the radius of the MEP which this hanger will support.
        /// </summary>
        [JsonIgnore]
        public double MepRadius
        {
            get
            {
                // Half of MepSize; for example, a size of 1 gives a radius of 0.5.
                return MepSize * 0.5;
            }
        }
		
		/// <summary>
        /// The single wire model which can be used with the Cable Strap system.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Include)]
        public virtual WireModel Wire
        {
            // Derived on each read from TrapezeWireModels and never stored. It is null when the
            // list is empty, and a null list makes FirstOrDefault throw.
            get => TrapezeWireModels.FirstOrDefault();
        }

        /// <summary>
        /// CableStrapHangerSettings default constructor for reflection purposes.
        /// </summary>
        public CableStrapHangerSettings()
        {
        }

        /// <summary>
        /// CableStrapHangerSettings full constructor
        /// </summary>
        public CableStrapHangerSettings(
            string version,
            double mepSize,
            double totalWireLength,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            CableStrapHangerTypes cableStrapHangerType,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            List<TrapezeWireModel> trapezeWireModels)
            : base(
                version: version,
                level: level,
                includeInsulation: includeInsulation,
                rodAttachmentSettings: rodAttachmentSettings,
                mepIds: mepIds,
                snappingRequireUpdate: snappingRequireUpdate,
                spacingAndOffsets: spacingAndOffsets,
                conditions: conditions,
                hardwareQuantity: hardwareQuantity,
                couplingJamNutQuantity: couplingJamNutQuantity,
                insulationSpecification: insulationSpecification,
                systemAbbreviation: systemAbbreviation,
                linkedModel: linkedModel,
                rotation: rotation,
                mepSize: mepSize,
                cableHangerType: cableStrapHangerType,
                totalWireLength: totalWireLength,
                trapezeWireModels: trapezeWireModels)
        {
        }

        /// <summary>
        /// CableStrapHangerSettings full constructor
        /// </summary>
        private CableStrapHangerSettings(CableStrapHangerSettings settings) :
            base(settings)
        {
            // The type and MepSize are assigned explicitly after the base copy, so the copy holds
            // the source's typed subtype and size.
            CableStrapHangerType = settings.CableStrapHangerType;
            MepSize = settings.MepSize;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs before the type check, so a mismatched object has already
            // contributed its base values when the exception is thrown.
            base.ProcessVariesParameters(oldHangerSettings);

            if (!(oldHangerSettings is CableStrapHangerSettings cableStrapSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // Only a VARIES subtype is filled from the old settings; a concrete subtype is left as
            // it is.
            if (CableStrapHangerType == CableStrapHangerTypes.VARIES)
            {
                CableStrapHangerType = cableStrapSettings.CableStrapHangerType;
            }
        }

        public override HangerSettings Clone()
        {
            // All copying is done by the private copy constructor, which starts from the base
            // copy.
            return new CableStrapHangerSettings(this);
        }

        /// <param name="hangerSettingsToCompare">Hanger that should have same main characteristics to get a positive return</param>
        /// <returns>true if the hanger in the parameter has the same dimensions of this instance, false otherwise</returns>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is CableStrapHangerSettings hangerToCompare))
            {
                return false;
            }

            // MepSize is compared within the geometry tolerance Constants.Geometry.E, not by exact
            // equality.
            if (!MepSize.IsAlmostEqualTo(hangerToCompare.MepSize, Constants.Geometry.E))
            {
                return false;
            }

            // Settings without a wire model have a null Wire, which compares as a null size.
            if (!string.Equals(Wire?.WireSize, hangerToCompare.Wire?.WireSize))
            {
                return false;
            }

            // Only MepSize and wire size are compared here; the base HasEqualDimensions is not
            // called.
            return true;
        }

        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes)
        {
            // The widest size is chosen, but conditions are matched on the larger of its width and
            // height, inclusive at both ends. For sizes 2×5 and 4×1, the 4×1 size is picked and 4
            // is tested against each range. An empty mepSizes list makes Max throw, and when no
            // condition matches, null is returned.
            double maxWidth = mepSizes.Select(m => m.Width).Max();
            MepSize mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);  

            return Conditions.FirstOrDefault(cond => HangerModelUtils.IsSingleHangerType(cond.HangerType)
                && Math.Max(mepSize.Width, mepSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin)
                && Math.Max(mepSize.Width, mepSize.Height).IsLessThanEqualTo(cond.MepSizeMax));
        }

        public static CableStrapHangerSettings GetDefault()
        {
            // The default holds one wire loop model, named from the wires name pattern with index
            // 1.
            List<TrapezeWireModel> trapezeWireModels = new List<TrapezeWireModel>()
            {
                new DirectShapeRevitModel.TrapezeWireLoopModel(
                    string.Format(
                        Constants.Wires.NAME_PATTERN,
                        1
                    ),
                    1,
                    "DW1",
                    "DTWTOUGHLOCK01",
                    "Bang-It+ 1/4\"",
                    DirectShapeModel.Enums.WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT
                )
            };

            // There is no rod argument; wire length and wire models are passed to the cable base
            // instead. Empty MepIds and condition lists are passed rather than null.
            return new CableStrapHangerSettings(
                version: "0.0.16",
                mepSize: 1,
                totalWireLength: 3,
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                cableStrapHangerType: CableStrapHangerTypes.DEFAULT,
                snappingRequireUpdate: false,
                spacingAndOffsets: SpacingAndOffsets.Default,
                conditions: new List<HangerSettingsConditions>(),
                hardwareQuantity: 0,
                couplingJamNutQuantity: 0,
                insulationSpecification: new InsulationSpecification(),
                systemAbbreviation: string.Empty,
                linkedModel: null,
                rotation: HangerFittingRotation.NONE,
                trapezeWireModels: trapezeWireModels
            );
        }

        public static List<Length> GetPossibleDiameters()
        {
            // Returns one diameter per catalog wire entry, in catalog order, with repeated
            // diameters kept.
            return DirectShapeModel.Catalogs.CatalogRegister.Instance
                .GetWireDimensions()
                .Select(wire => wire.Diameter)
                .ToList();
        }

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            // Runs after the base, so each SKU is looked up from the wire diameters as they stand
            // once the condition has been applied.
            base.ApplyConditionParameters(condition);

            // Ajust Locking Device By Cable Wire Diameter
            TrapezeWireModels.ForEach(wire => wire.WireLockingDeviceSKU = DirectShapeModel.Catalogs.CatalogRegister.Instance.GetWireLockingDevice(
                DirectShapeModel.Enums.WireLockingDeviceTypes.TOUGHLOCK,
                wire.Diameter));
        }

        public override void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            // Runs after the base update, then takes the name of the first TOUGHLOCK device listed
            // for each wire diameter. A null or empty lookup result gives an empty SKU.
            base.UpdateByCondition(condition);

            // Ajust Locking Device By Cable Wire Diameter
            TrapezeWireModels.ForEach(wire => wire.WireLockingDeviceSKU =
                DirectShapeModel.Catalogs.CatalogRegister.Instance
                .GetWireLockingDevicesByTypeAndWireDiameter(WireLockingDeviceTypes.TOUGHLOCK, wire.Diameter)
                ?.FirstOrDefault()?.Name ?? string.Empty);
        }
    }
}
