/*
 * Defines the settings of a pipe roller hanger on the shared washer-styled hanger base.
 * PipeRollerHangerType is the only value stored here. Apart from the JSON default handling, it
 * only supplies the type text and the visual name, while the abbreviation, the sizing table and
 * the hardware count stay fixed. GetDefault builds the DEFAULT variant, and Clone copies through
 * the full constructor, passing a null rod through as null. ProcessVariesParameters resolves a
 * VARIES variant from the earlier settings once the base class has run.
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
    /// The roller variant is stored locally; every other value goes to the base class through the
    /// constructor.
    /// </summary>
    public class PipeRollerHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Not serialized; derived from the variant at each read.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => PipeRollerHangerType.GetDescription();
        [JsonIgnore]
        public override string Abbreviation => "PRH";

        [JsonIgnore]
        public override string Base64Preview
        {
            get
            {
                // No preview image exists for this hanger, so the value is an empty string.
                return string.Empty;
            }
        }

        [JsonIgnore]
        public override string Name => "Pipe Roller Hanger";
        [JsonIgnore]
        public override string HangerVisualName => PipeRollerHangerType.GetDescription();

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.PIPE_ROLLER;

        /// <summary>
        /// Newtonsoft.Json skips this property on write when it equals DEFAULT.
        /// </summary>
        [DefaultValue(PipeRollerHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual PipeRollerHangerTypes PipeRollerHangerType { get; set; }

        /// <summary>
        /// Used by Newtonsoft.Json to create an instance before setting properties.
        /// </summary>
        public PipeRollerHangerSettings()
        {
        }

        /// <summary>
        /// GetDefault and Clone must pass arguments in exactly this order; neighbouring parameters
        /// of the same type would otherwise swap silently.
        /// </summary>
        public PipeRollerHangerSettings(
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
            PipeRollerHangerTypes type,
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
            PipeRollerHangerType = type;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base resolution runs first, so if the check below throws, the base fields have
            // already changed.
            base.ProcessVariesParameters(oldHangerSettings);

            // Null for a null argument or for settings of another class, and both lead to the
            // exception.
            PipeRollerHangerSettings oldSettings = oldHangerSettings as PipeRollerHangerSettings;

            if (oldSettings == null)
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // For example, VARIES on the new settings with an old DEFAULT becomes DEFAULT; a
            // concrete variant is kept.
            if (PipeRollerHangerType == PipeRollerHangerTypes.VARIES)
            {
                PipeRollerHangerType = oldSettings.PipeRollerHangerType;
            }
        }
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // A different settings class is rejected before any base dimension comparison.
            if (!(hangerSettingsToCompare is PipeRollerHangerSettings))
            {
                return false;
            }

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public static PipeRollerHangerSettings GetDefault()
        {
            // The parsed length is shared by the hanger's MEP size and the default RodModel.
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

            // Always the DEFAULT variant, with empty MEP ids and conditions, zero quantities and
            // every override flag false.
            return new PipeRollerHangerSettings(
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
                PipeRollerHangerTypes.DEFAULT,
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
            // The rod is cloned through a null-conditional call, so a missing rod gives a null rod
            // in the copy instead of an exception; MEP ids and conditions get new lists.
            return new PipeRollerHangerSettings(
                    Version,
                    MepSize,
                    Rod?.Clone(),
                    IsHangerWasherOverriden,
                    HangerWasher,
                    HangerNut,
                    Level,
                    IncludeInsulation,
                    RodAttachmentSettings,
                    MepIds.ToList(),
                    PipeRollerHangerType,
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
                // Properties not taken by the constructor are copied here; FieldPoints is cloned
                // point by point or left null.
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
            // A fixed count of two, independent of the other settings.
            HardwareQuantity = 2;
        }

        internal static List<BradeLia.Maths.Units.Length> GetPossibleRodSizes()
        {
            // Shares the rod-size list used by the other hanger settings that call this helper.
            return DirectShapeControl.Model.Utils.HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles()
        {
            // A new Round-only list is returned on each call.
            return new List<DirectShapeModel.Enums.WasherTypes>() { DirectShapeModel.Enums.WasherTypes.Round };
        }

        public override double GetHangerSize()
        {
            // One table for every variant, looked up by the current MEP size.
            PipeRollerHangerDimensions dimensions = PipeRollerHangerDimensions.GetDimensionsBySize(MepSize);

            // The matched row's MEP size is returned in decimal feet; without a match, MepSize is
            // returned as it is.
            return dimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? MepSize;
        }
    }
}
