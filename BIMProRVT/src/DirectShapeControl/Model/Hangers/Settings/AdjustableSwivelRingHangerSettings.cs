/*
 * Holds the settings of one adjustable swivel ring hanger and lets them be read from and written
 * to JSON, built with defaults, copied and merged. Most of the state lives in MonoHangerSettings.
 * This class adds only the ring hanger type, from which the shown type name is derived, and fixes
 * the shape, name and abbreviation as constants that are left out of JSON. GetDefault and Clone
 * both build their result through the full constructor, which forwards every shared value to the
 * base and then stores the type. GetHangerSize maps the MEP size onto a row of
 * AdjustableSwivelRingHangerDimensions.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace DirectShapeControl.Model.Hangers.Settings
{
    public class AdjustableSwivelRingHangerSettings : MonoHangerSettings
    {
        #region ungroupping
        
        /// <summary>
        /// Read from the description of the stored ring type, so it follows every change to
        /// AdjustableSwivelRingHangerType and is never written to JSON.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => AdjustableSwivelRingHangerType.GetDescription<AdjustableSwivelRingHangerTypes>();

        [JsonIgnore]
        public override string Abbreviation => "ASRH";

        [JsonIgnore]
        public override string Base64Preview => string.Empty;

        [JsonIgnore]
        public override string Name { get => "Adjustable Swivel Ring Hanger"; }

        [JsonIgnore]
        public override string HangerVisualName => AdjustableSwivelRingHangerType.GetDescription<AdjustableSwivelRingHangerTypes>();

        /// <summary>
        /// With DefaultValueHandling.Populate, a JSON document that lacks this property is read
        /// with the DEFAULT value named in the attribute, not left at the enum's zero value.
        /// </summary>
        [DefaultValue(AdjustableSwivelRingHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate)]
        public virtual AdjustableSwivelRingHangerTypes AdjustableSwivelRingHangerType { get; set; }
        #endregion

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.ADJUSTABLE_SWIVEL_RING;

        /// <summary>
        /// Leaves every value at its default, so Newtonsoft.Json can create the object and then
        /// fill the properties from the document.
        /// </summary>
        public AdjustableSwivelRingHangerSettings()
        {
        }

        public AdjustableSwivelRingHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            AdjustableSwivelRingHangerTypes type,
            bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            bool? isInsulationInsertOverriden,
            InsulationInsertsTypes insulationInsert,
            double elevationFromStructure,
            double elevationFloor,
            bool? isHangerTypeOverriden,
            string overridenHangerType) : base(version, mepSize, rod, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions,
                                               hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation,
                                               isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            // Only the ring type is kept here; every other argument has already gone to
            // MonoHangerSettings in the order its constructor expects.
            AdjustableSwivelRingHangerType = type;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs before the type check, so shared values are already merged if
            // the check then throws. A null or differently typed old settings object makes the
            // cast yield null and raises ArgumentException.
            base.ProcessVariesParameters(oldHangerSettings);
            AdjustableSwivelRingHangerSettings hangerSettings = oldHangerSettings as AdjustableSwivelRingHangerSettings ?? throw new ArgumentException("Not valid type of settings");
            // Only a VARIES type is replaced by the old settings' type; any other value already on
            // this instance is kept.
            if (AdjustableSwivelRingHangerType == AdjustableSwivelRingHangerTypes.VARIES)
                AdjustableSwivelRingHangerType = hangerSettings.AdjustableSwivelRingHangerType;
        }

        /// <summary>
        /// Settings of another hanger class never match, even when the base dimensions agree; the
        /// `is` test still accepts subclasses of this class.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
            => hangerSettingsToCompare is AdjustableSwivelRingHangerSettings && base.HasEqualDimensions(hangerSettingsToCompare);

        public static AdjustableSwivelRingHangerSettings GetDefault()
        {
            // The 3/8 inch size is parsed once and passed both as the rod diameter and as the MEP
            // size argument of the new settings.
            double rodSize = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            // Builds the first rod, named from the rod name pattern with index 1, with a length of
            // 1.0, no overridden length or diameter, and anchor top hardware.
            RodModel rod = new(string.Format(Constants.Rods.NAME_PATTERN, 1),
                               isLengthOverridden: false,
                               length: 1.0,
                               isDiameterOverridden: false,
                               rodSize,
                               anchor: "07542-PWR",
                               weldedBeamAttachment: "Welded Beam Attachment",
                               couplingRodToRodAttachment: "",
                               0, RodTopHardware.Anchor, false, SideTopClampAttachment.None, BeamTypes.None, 0.0, 0.0);

            // Every list starts new and empty, the rod attachment targets the nearest structure
            // with the automatic setting, and all quantities and elevations start at zero.
            return new AdjustableSwivelRingHangerSettings(
                version: "0.0.18",
                rodSize,
                rod,
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                AdjustableSwivelRingHangerTypes.DEFAULT,
                snappingRequireUpdate: false,
                spacingAndOffsets: SpacingAndOffsets.Default,
                conditions: new List<HangerSettingsConditions>(),
                hardwareQuantity: 0,
                couplingJamNutQuantity: 0,
                insulationSpecification: new(),
                systemAbbreviation: string.Empty,
                linkedModel: null,
                rotation: HangerFittingRotation.NONE,
                isInsulationInsertOverriden: false,
                insulationInsert: InsulationInsertsTypes.None,
                elevationFromStructure: 0.0,
                elevationFloor: 0.0,
                isHangerTypeOverriden: false,
                overridenHangerType: string.Empty
                );
        }

        public override HangerSettings Clone()
        {
            string version = Version;
            double sizeOfGalrinix = MepSize;
            // The rod, MEP id list, spacing and offsets, conditions, insulation specification and
            // field points are copied through Clone or ToList; the other values are assigned as
            // they are. MepIds must not be null, since ToList throws on a null source.
            RodModel clonedRod = Rod.Clone();
            string level = Level;
            bool? includeInsulation = IncludeInsulation;
            RodAttachmentSettings rodAttachmentSettings = RodAttachmentSettings;
            List<string> mepIds = MepIds.ToList();
            var type = AdjustableSwivelRingHangerType;
            bool snappingRequireUpdate = SnappingRequireUpdate;
            // A null SpacingAndOffsets stays null in the copy, but null Conditions become an empty
            // list.
            var spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            var conditions = Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();

            // Values the constructor does not take, such as field points and the extra-hanger,
            // radius and position flags, are set afterwards in the object initializer.
            // RemovedHangers and ElbowEvaluation are assigned without a Clone call.
            var settings = new AdjustableSwivelRingHangerSettings(
                version,
                sizeOfGalrinix,
                clonedRod,
                level,
                includeInsulation,
                rodAttachmentSettings,
                mepIds,
                type,
                snappingRequireUpdate: snappingRequireUpdate,
                spacingAndOffsets,
                conditions,
                HardwareQuantity,
                CouplingJamNutQuantity,
                InsulationSpecification.Clone(),
                SystemAbbreviation,
                LinkedModel,
                Rotation,
                IsInsulationInsertOverriden,
                InsulationInsert,
                ElevationFromStructure,
                ElevationFloor,
                IsHangerTypeOverriden,
                OverridenHangerType
                )
            {
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = this.IsExtraHanger,
                RemovedHangers = this.RemovedHangers,
                ElbowEvaluation = this.ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };

            return settings;
        }

        /// <summary>
        /// The hardware count is set to zero for this hanger, whatever quantity was stored before.
        /// </summary>
        public override void RefreshHardwareQuantity() => HardwareQuantity = 0;

        /// <summary>
        /// Returns the shared rod size list from HangerModelUtils, the same call BandHangerSettings
        /// makes.
        /// </summary>
        internal static List<Length> GetPossibleRodSizes() => HangerModelUtils.GetPossibleRodSizes();

        #region Groupping
        /// <summary>
        /// Looks up the dimension row for the current MEP size and returns that row's MEP size in
        /// decimal feet. When no row matches, the raw MepSize is returned unchanged, so a size
        /// outside the table still yields a value.
        /// </summary>
        public override double GetHangerSize()
            => AdjustableSwivelRingHangerDimensions.GetDimensionsBySize(MepSize)?.MepSize[LengthUnits.DecimalFeet] ?? MepSize;
        #endregion Groupping

    }
}
