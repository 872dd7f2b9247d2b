/*
 * Defines the settings of a clevis hanger. Its Type value is the single stored choice of variant,
 * and the abbreviation, the visual name and the dimension table used for sizing are all derived
 * from it. GetDefault builds a baseline instance for a chosen variant. Clone copies an instance
 * through the full constructor plus an object initializer. ProcessVariesParameters lets the base
 * class resolve its own fields first, then replaces a VARIES variant with the one from the earlier
 * settings. All shared hanger values pass straight to WasherStyledMonoHangerSettings, and this
 * class stores only Type.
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
    /// Adds a clevis variant to the washer-styled base settings; the display values below are
    /// computed from Type, not stored.
    /// </summary>
    public class ClevisHangerSettings : WasherStyledMonoHangerSettings
    {
        /// <summary>
        /// Computed and excluded from JSON, so only Type has to be persisted; changing Type changes
        /// this text immediately.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => Type.GetDescription();
        /// <summary>
        /// Resolved through GetAbbreviation, so SHIELD and SADDLE get their own codes and every
        /// other variant shares the plain one.
        /// </summary>
        [JsonIgnore]
        public override string Abbreviation => GetAbbreviation(Type);

        [JsonIgnore]
        public override string Base64Preview
        {
            get
            {
                // Converts the embedded clevis image bytes to base64 on every read; this getter
                // keeps no cached copy.
                return BradeLia.UI.Extensions.ImageExtensions.AsBase64(BradeLia.UI.Extensions.EmbeddedResource.Clevis_Hanger.ByteArray);
            }
        }

        [JsonIgnore]
        public override string Name => "Clevis Hanger";
        [JsonIgnore]
        public override string HangerVisualName => Type.GetDescription();

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.CLEVIS;

        /// <summary>
        /// With DefaultValueHandling.Ignore, Newtonsoft.Json leaves Type out of written JSON
        /// whenever it equals DEFAULT.
        /// </summary>
        [DefaultValue(ClevisHangerTypes.DEFAULT)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual ClevisHangerTypes Type { get; set; }

        /// <summary>
        /// Newtonsoft.Json uses a public parameterless constructor when one exists and then sets
        /// the properties one by one.
        /// </summary>
        public ClevisHangerSettings()
        {
        }

        /// <summary>
        /// The argument order here must match the calls in GetDefault and Clone exactly, because
        /// many neighbouring parameters share types (bool?, string, int, double) and a swap would
        /// still compile.
        /// </summary>
        public ClevisHangerSettings(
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
            ClevisHangerTypes type,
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
            Type = type;
        }

        public static ClevisHangerSettings GetDefault()
        {
            // Shortcut for the plain variant; the overload below does the building.
            return GetDefault(ClevisHangerTypes.DEFAULT);
        }

        public static ClevisHangerSettings GetDefault(ClevisHangerTypes clevisHangerType)
        {
            // The same parsed length becomes both the hanger's MEP size and the size argument of
            // the default RodModel, so the two start out equal.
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

            // Baseline: empty MEP id and condition lists, zero hardware and coupling jam nut
            // quantities, no rotation or insert, and every override flag false; only the variant
            // comes from the caller.
            return new ClevisHangerSettings(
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
                clevisHangerType,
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

        internal static List<BradeLia.Maths.Units.Length> GetPossibleRodSizes()
        {
            // Delegates to the shared helper, so clevis hangers offer the same rod sizes as the
            // other hanger settings that call it.
            return DirectShapeControl.Model.Utils.HangerModelUtils.GetPossibleRodSizes();
        }

        internal static List<DirectShapeModel.Enums.WasherTypes> GetPossibleWasherStyles()
        {
            // Returns a new one-element list on each call, so a caller changing it does not affect
            // later callers.
            return new List<DirectShapeModel.Enums.WasherTypes>() { DirectShapeModel.Enums.WasherTypes.Round };
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // Base fields are resolved first; if the type check below throws, the base changes
            // have already been applied.
            base.ProcessVariesParameters(oldHangerSettings);
            // The 'as' cast yields null both for a null argument and for settings of another
            // class, and either case reaches the exception.
            ClevisHangerSettings oldSettings = oldHangerSettings as ClevisHangerSettings;

            if (oldSettings == null)
            {
                throw new ArgumentException("Not valid type of settings");
            }

            // Only the VARIES placeholder is replaced. For example, a new VARIES with an old
            // SHIELD gives SHIELD, while a new SADDLE stays SADDLE.
            if (Type == ClevisHangerTypes.VARIES)
            {
                Type = oldSettings.Type;
            }
        }
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            // Settings of another class never count as equal, even when their base dimensions
            // match; an instance of a class derived from this one still passes the check.
            if (!(hangerSettingsToCompare is ClevisHangerSettings))
            {
                return false;
            }

            return base.HasEqualDimensions(hangerSettingsToCompare);
        }

        public override HangerSettings Clone()
        {
            // Every list is rebuilt (MEP ids copied, each condition cloned, an empty list used
            // when Conditions is null), so adding or removing items in the copy leaves the
            // source's lists untouched.
            return new ClevisHangerSettings(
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
                    Type,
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
                // These values are not constructor parameters, so they are set here. FieldPoints
                // is cloned point by point and stays null when the source is null.
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                RemovedHangers = RemovedHangers,
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated
            };
        }

        private static string GetAbbreviation(ClevisHangerTypes type)
        {
            // For example, SHIELD gives "CLS" and SADDLE gives "CIS", while DEFAULT, VARIES and
            // any other value fall through to "CL".
            switch (type)
            {
                case ClevisHangerTypes.SHIELD:
                    return "CLS";
                case ClevisHangerTypes.SADDLE:
                    return "CIS";
                default:
                    return "CL";
            }
        }

        public override double GetHangerSize()
        {
            // Each variant has its own dimension table, which is looked up by the current MEP
            // size.
            switch (Type)
            {
                case ClevisHangerTypes.SHIELD:
                    ShieldClevisHangerDimensions shieldDimensions = ShieldClevisHangerDimensions.GetDimensionsBySize(MepSize);
                    // The matched row's MEP size is returned in decimal feet; when no row matches,
                    // the raw MepSize is returned unchanged instead of failing.
                    return shieldDimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? MepSize;
                case ClevisHangerTypes.SADDLE:
                    SaddleClevisHangerDimensions saddleDimensions = SaddleClevisHangerDimensions.GetDimensionsBySize(MepSize);
                    return saddleDimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? MepSize;
                default:
                    ClevisHangerDimensions clevisDimensions = ClevisHangerDimensions.GetDimensionsBySize(MepSize);
                    return clevisDimensions?.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] ?? MepSize;
            }
        }
    }
}
