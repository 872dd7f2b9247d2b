/*
 * Holds the settings of a cable strap hanger, a single-assignment hanger for round MEP runs whose
 * wires come from the trapeze wire models of CableHangerSettings. The strap type is kept in the
 * base CableHangerType as a plain Enum, which is left out of JSON, and is exposed through the
 * typed CableStrapHangerType wrapper that does get serialized. Clone goes through a private copy
 * constructor built on the base copy. Condition handling picks a size range from the widest MEP
 * size, and both condition updates then set each wire's locking device SKU from CatalogRegister.
 * Equality of dimensions compares only the MEP size and the first wire's size.
 */
using DirectShapeControl.Model.CableHangerSystems;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeModel;
using DirectShapeModel.CableHangerSystems;
using DirectShapeModel.Catalogs;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class CableStrapHangerSettings : CableHangerSettings, IWireBased, IPlacementConditionUpdateable
    {
        #region ungroup
        [JsonIgnore]
        public override string Abbreviation => "CSH";

        public override string Name => "Cable Strap Hanger";
        public override string HangerVisualName => "Cable Strap Hanger";
        [JsonIgnore]
        public override Galrinix.MepSystemShape MepSupport => Galrinix.MepSystemShape.ROUND;
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.CABLE_STRAP;

        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.SINGLE;

        /// <summary>
        /// Stored in JSON under the name "PipeSize"; a document that lacks it is read with 0.03
        /// through DefaultValueHandling.Populate.
        /// </summary>
        [DefaultValue(0.03)]
        [JsonProperty(
            PropertyName = "PipeSize",
            NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Populate)]
        public override double MepSize { get; set; }

        /// <summary>
        /// Half of MepSize, for example 0.5 for a size of 1.0.
        /// </summary>
        [JsonIgnore]
        public double MepRadius => MepSize * 0.5;

        /// <summary>
        /// The first trapeze wire model, or null when the list is empty; with
        /// NullValueHandling.Ignore a null wire is left out of the JSON output.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual WireModel Wire => TrapezeWireModels.FirstOrDefault();
        #endregion

        /// <summary>
        /// The getter unboxes CableHangerType, so it throws if that property holds a value of
        /// another enum type or null.
        /// </summary>
        public CableStrapHangerTypes CableStrapHangerType
        {
            get => (CableStrapHangerTypes)CableHangerType;
            set => CableHangerType = value;
        }

        /// <summary>
        /// Kept out of JSON because it is typed as Enum; the value is written and read through
        /// CableStrapHangerType instead.
        /// </summary>
        [JsonIgnore]
        public override Enum CableHangerType { get; set; } = CableStrapHangerTypes.DEFAULT;

        /// <summary>
        /// Leaves every value at its default, so Newtonsoft.Json can create the object and then
        /// fill the properties from the document.
        /// </summary>
        public CableStrapHangerSettings()
        {
        }

        /// <summary>
        /// The body is empty: the MEP size, strap type, total wire length and wire models are
        /// passed to the base after the rotation, in the order its constructor expects.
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
            Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            List<TrapezeWireModel> trapezeWireModels)
            : base(version,
                   level,
                   includeInsulation,
                   rodAttachmentSettings,
                   mepIds,
                   snappingRequireUpdate,
                   spacingAndOffsets,
                   conditions,
                   hardwareQuantity,
                   couplingJamNutQuantity,
                   insulationSpecification,
                   systemAbbreviation,
                   linkedModel,
                   rotation,
                   mepSize,
                   cableStrapHangerType,
                   totalWireLength,
                   trapezeWireModels)
        {
        }

        private CableStrapHangerSettings(CableStrapHangerSettings settings) : base(settings)
        {
            // After the base copy, the strap type and MEP size are set again from the source, so
            // the clone keeps the values exposed by this class.
            CableStrapHangerType = settings.CableStrapHangerType;
            MepSize = settings.MepSize;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs before the type check, so shared values are already merged if
            // the check then throws. A null or differently typed old settings object makes the
            // cast yield null and raises ArgumentException.
            base.ProcessVariesParameters(oldHangerSettings);
            CableStrapHangerSettings hangerSettings = oldHangerSettings as CableStrapHangerSettings ?? throw new ArgumentException("Not valid type of settings");
            if (CableStrapHangerType == CableStrapHangerTypes.VARIES)
                CableStrapHangerType = hangerSettings.CableStrapHangerType;
        }

        public override HangerSettings Clone()
            => new CableStrapHangerSettings(this);

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // No base comparison is made: two settings match only when their MEP sizes agree
            // within Geometry.E and the first wires have equal size strings, where two missing
            // wires also count as equal.
            if (hangerSettingsToCompare is not CableStrapHangerSettings csSettings)
                return false;
            if (!ScalarMath.IsAlmostEqualTo(MepSize, csSettings.MepSize, Static.Constants.Geometry.E)) return false;
            if (!string.Equals(Wire?.WireSize, csSettings.Wire?.WireSize)) return false;
            return true;
        }

        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            // The widest MEP size is chosen, and the first one wins a tie; an empty list throws
            // here, because Max needs at least one element.
            double maxWidth = mepSizes.Select(m => m.Width).Max();
            Galrinix.MepSize mepSize = mepSizes.FirstOrDefault(m => m.Width == maxWidth);
            // Returns the first single-hanger condition whose range holds the larger of the chosen
            // width and height, with 1e-06 tolerance at both ends, or null when none does.
            // Example: width 0.5 and height 0.8 test 0.8 against each range.
            return Conditions.FirstOrDefault(
                cond => HangerModelUtils.IsSingleHangerType(cond.HangerType)
                        && ScalarMath.IsGreaterThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMin, 1e-06)
                        && ScalarMath.IsLessThanEqualTo(Math.Max(mepSize.Width, mepSize.Height), cond.MepSizeMax, 1e-06));
        }

        public static CableStrapHangerSettings GetDefault()
        {
            // The default has one wire loop model, named from the wire name pattern with index 1,
            // cast to TrapezeWireModel for the list.
            List<TrapezeWireModel> listWiresSettings = new() { new DirectShapeRevitModel.TrapezeWireLoopModel(string.Format(Static.Constants.Wires.NAME_PATTERN, 1),
                                  1, $"DW1", "DTWTOUGHLOCK01", "Bang-It+ 1/4\"", WireSecondaryAnchorTypes.D_CLIP_WIRE_COMPONENT) as TrapezeWireModel };

            // The default has a MEP size of 1, a total wire length of 3.0, empty MEP id and
            // condition lists, a rod attachment to the nearest structure with the automatic
            // setting, and zero quantities.
            return new CableStrapHangerSettings(
                version: "0.0.18",
                mepSize: 1,
                totalWireLength: 3.0,
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Static.Constants.AUTO),
                new List<string>(),
                CableStrapHangerTypes.DEFAULT,
                snappingRequireUpdate: false,
                spacingAndOffsets: SpacingAndOffsets.Default,
                new List<HangerSettingsConditions>(),
                hardwareQuantity: 0,
                couplingJamNutQuantity: 0,
                new(),
                systemAbbreviation: string.Empty,
                null,
                rotation: HangerFittingRotation.NONE,
                trapezeWireModels: listWiresSettings
                );
        }

        /// <summary>
        /// Lists the diameter of every wire dimension in the CatalogRegister catalog.
        /// </summary>
        public static List<BradeLia.Maths.Units.Length> GetPossibleDiameters() =>
            CatalogRegister.Instance.GetWireDimensions().Select(wire => wire.Diameter).ToList();

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            // After the base applies the condition, each wire gets the TOUGHLOCK locking device
            // SKU that CatalogRegister returns for that wire's diameter.
            TrapezeWireModels.ForEach(wire => wire.WireLockingDeviceSKU = CatalogRegister.Instance.GetWireLockingDevice(WireLockingDeviceTypes.TOUGHLOCK, wire.Diameter));
        }

        public override void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            base.UpdateByCondition(condition);
            // Uses the name of the first TOUGHLOCK device that matches each wire's diameter, or an
            // empty string when the catalog has no match.
            TrapezeWireModels.ForEach(wire => wire.WireLockingDeviceSKU =
            CatalogRegister.Instance.GetWireLockingDevicesByTypeAndWireDiameter(WireLockingDeviceTypes.TOUGHLOCK, wire.Diameter).FirstOrDefault()?.Name ?? string.Empty);
        }
    }
}
