/*
 * Defines the settings of a pipe or conduit clamp hanger on top of the shared washer-styled hanger
 * base. The stored variant, PipeConduitClampHangerType, supplies only the hanger type text and the
 * visual name. The abbreviation, the sizing table and the hardware count do not depend on it.
 * GetDefault always builds the DEFAULT variant. Clone and ProcessVariesParameters keep the same
 * contract as the sibling hanger settings: a full copy through the constructor, and a VARIES
 * placeholder resolved after the base class.
 */
namespace DirectShapeControl.Model.Hangers.Settings
{
    using DirectShapeControl.Model.Enums;
    using DirectShapeControl.Model.Hangers.Dimensions;
    using DirectShapeControl.Model.Rules;
    using BradeLia.Net.Extensions.Primitives;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// Only the variant is stored here; everything else is handed to the base class.
    /// </summary>
    public class PipeConduitClampHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Excluded from JSON and derived from the variant, so only PipeConduitClampHangerType
        /// needs persisting.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => PipeConduitClampHangerType.GetDescription();
        [JsonIgnore]
        public override string Abbreviation => "PCCH";

        [JsonIgnore]
        public override string Base64Preview
        {
            get
            {
                // No preview image is supplied, so callers receive an empty string rather than
                // null.
                return string.Empty;
            }
        }

        [JsonIgnore]
        public override string Name => "Pipe/Conduit Clamp Hanger";
        [JsonIgnore]
        public override string HangerVisualName => PipeConduitClampHangerType.GetDescription();

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.PIPE_CONDUIT_CLAMP;

        /// <summary>
        /// Written JSON omits this property whenever it holds DEFAULT, because of
        /// DefaultValueHandling.Ignore.
        /// </summary>
        [DefaultValue(PipeConduitClampHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual PipeConduitClampHangerTypes PipeConduitClampHangerType { get; set; }

        /// <summary>
        /// Newtonsoft.Json creates instances through this constructor and then fills in the
        /// properties.
        /// </summary>
        public PipeConduitClampHangerSettings()
        {
        }

        /// <summary>
        /// The positions must line up with GetDefault and Clone; many parameters share a type, so a
        /// misordered argument would compile without error.
        /// </summary>
        public PipeConduitClampHangerSettings(
            string version,
            double mepSize,
            RodModel rod,
            bool? isHangerWasherOverriden,
            string hangerWasher,
            string hangerNut,
            string level,
            bool? includeInsulation,
            DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            PipeConduitClampHangerTypes type,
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
            string overridenHangerType) : base(version, mepSize, rod, isHangerWasherOverriden, hangerWasher, hangerNut, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, isInsulationInsertOverriden, insulationInsert, elevationFromStructure, elevationFloor, isHangerTypeOverriden, overridenHangerType)
        {
            PipeConduitClampHangerType = type;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base class resolves its fields before the type check, so a mismatched argument
            // throws only after those base changes have already happened.
            base.ProcessVariesParameters(oldHangerSettings);

            PipeConduitClampHangerSettings oldSettings = oldHangerSettings as PipeConduitClampHangerSettings;

            // The 'as' cast returns null for both a null argument and settings of a different
            // class, and both end here.
            if (oldSettings == null)
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // For example, a new VARIES with an old DEFAULT becomes DEFAULT; any concrete variant
            // on the new settings is left as it is.
            if (PipeConduitClampHangerType == PipeConduitClampHangerTypes.VARIES)
            {
                PipeConduitClampHangerType = oldSettings.PipeConduitClampHangerType;
            }
        }
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Any other settings class compares as unequal before the base dimensions are looked
            // at.
            if (!(hangerSettingsToCompare is PipeConduitClampHangerSettings))
            {
                return false;
            }

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public static PipeConduitClampHangerSettings GetDefault()
        {
            // One parsed length serves as both the hanger's MEP size and the RodModel size
            // argument.
            double mepSize = new BradeLia.Maths.Units.Length("3/8\"", BradeLia.Maths.Units.LengthUnits.FractionalFootInches).Value;
            RodModel rod = new RodModel(
                                        string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 1),
                                        false,
                                        1,
                                        false,
                                        mepSize,
                                        "07542-PWR",
                                        "Welded Beam Attachment",
                                        "",
                                        0,
                                        DirectShapeModel.Enums.RodTopHardware.Anchor,
                                        false,
                                        DirectShapeModel.Enums.SideTopClampAttachment.None,
                                        DirectShapeModel.Enums.BeamTypes.None,
                                        0,
                                        0);

            // Unlike the clevis settings, there is no overload taking a variant, so the default is
            // always DEFAULT with empty lists, zero quantities and no overrides.
            return new PipeConduitClampHangerSettings(
                "0.0.18",
                mepSize,
                rod,
                false,
                "Flat Washer",
                "Hex Nut",
                string.Empty,
                true,
                new DirectShapeControl.Model.Hangers.Rods.RodAttachmentSettings(DirectShapeControl.Model.Enums.RodAttachment.NEAREST_STRUCTURE, DirectShapeControl.Static.Constants.AUTO),
                new List<string>(),
                PipeConduitClampHangerTypes.DEFAULT,
                false,
                SpacingAndOffsets.Default,
                new List<HangerSettingsConditions>(),
                0,
                0,
                new Galrinix.InsulationSpecification(),
                string.Empty,
                null,
                HangerFittingRotation.NONE,
                false,
                DirectShapeControl.Model.Enums.InsulationInsertsTypes.None,
                0,
                0,
                false,
                string.Empty
                );
        }

        public override HangerSettings Clone()
        {
            // Lists are rebuilt so edits to the copy's MEP ids or conditions do not reach the
            // source; Conditions falls back to an empty list when null.
            return new PipeConduitClampHangerSettings(
                    Version,
                    MepSize,
                    Rod.Clone(),
                    IsHangerWasherOverriden,
                    HangerWasher,
                    HangerNut,
                    Level,
                    IncludeInsulation,
                    RodAttachmentSettings,
                    MepIds.ToList(),
                    PipeConduitClampHangerType,
                    SnappingRequireUpdate,
                    SpacingAndOffsets?.CloneNecessary(),
                    Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>(),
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
                    OverridenHangerType)
            {
                // Values outside the constructor are copied in the initializer; FieldPoints stays
                // null if the source has none.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };
        }

        public override void RefreshHardwareQuantity()
        {
            // Always sets two, whatever the rod or washer settings hold, so the base calculation
            // is not used for this hanger.
            HardwareQuantity = 2;
        }

        internal static List<BradeLia.Maths.Units.Length> GetPossibleRodSizes()
        {
            // Uses the same shared rod-size list as the other hanger settings that call this
            // helper.
            return DirectShapeControl.Model.Utils.HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles()
        {
            // A new list containing only Round is created on each call.
            return new List<DirectShapeModel.Enums.WasherTypes>() { DirectShapeModel.Enums.WasherTypes.Round };
        }

        public override double GetHangerSize()
        {
            // A single table serves every variant, because the variant is not consulted here.
            AS270ConduitClampHangerDimensions dimensions = AS270ConduitClampHangerDimensions.GetDimensionsBySize(MepSize);

            // Returns the matched row's MEP size in decimal feet, or the raw MepSize when no row
            // matches.
            return dimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? MepSize;
        }
    }
}
