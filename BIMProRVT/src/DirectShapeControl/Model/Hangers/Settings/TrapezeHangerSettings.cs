/*
 * Holds the settings of a multi-tier trapeze hanger: an ordered rod list where the first rod is
 * the left rod, the last is the right rod and a three-rod list has a center rod, plus the tiers,
 * clamps and insulation inserts. Newtonsoft.Json stores the data properties, while computed values
 * are marked JsonIgnore and worked out on each read. GetDefault builds a two-rod, one-tier
 * instance. Condition methods pick a HangerSettingsConditions by MEP size, test whether the hanger
 * matches it, and write its values into rods that are not overridden. ProcessVariesParameters
 * merges an older instance into this one, and the Refresh methods recompute values that depend on
 * the rods and tiers.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.UI.Extensions;
using Newtonsoft.Json;
using Rules;
using Rules.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using DirectShapeModel.Clamps;

namespace DirectShapeControl.Model.Hangers.Settings
{
    /// <summary>
    /// Mutli-hanger structure to hold to trapeze rods and trapeze
    /// </summary>
    public class TrapezeHangerSettings : MultiHangerSettings, IHasRods, IInsulationInsertable, IRoddedTrapezeClampsOwner, ITrapezesClampsOwner, IClampsOwner, DirectShapeModel.Hangers.Settings.IPlacementConditionUpdateable
    {
        [JsonIgnore]
        public override string ClassHangerType
        {
            // For duct hangers the class type comes from the first tier's type description, and
            // falls back to this hanger's Type when there are no tiers. For any other hanger it is
            // always Type's description.
            get => IsDuctHanger ? Trapezes.FirstOrDefault()?.Type.GetDescription() ?? Type.GetDescription() : Type.GetDescription();
        }

        [JsonIgnore]
        public override string Abbreviation
        {
            // The tier count is appended to "T", so three tiers give "T3".
            get => $"T{Trapezes.Count}";
        }

        /// <summary>
        /// The null-conditional count makes a null tier list produce "Tier " followed by nothing.
        /// </summary>
        public override string Description => $"Tier {Trapezes?.Count}";

        /// <summary>
        /// Copies of the rods of the hanger
        /// </summary>
        [JsonIgnore]
        public virtual List<RodModel> RodsData => Rods.Select(r => r.Clone()).ToList();

        /// <summary>
        /// Encodes the embedded Trapeze_Hanger resource bytes as a Base64 string again on every
        /// read. The value is never stored in JSON.
        /// </summary>
        [JsonIgnore]
        public override string Base64Preview => EmbeddedResource.Trapeze_Hanger.ByteArray.AsBase64();

        #region Properties
        /// <summary>
        /// Type of the hanger
        /// </summary>
        [DefaultValue(TrapezeHangerTypes.VARIES)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public virtual TrapezeHangerTypes Type { get; set; }

        [JsonIgnore]
        public override string Name => "Trapeze Hanger";

        [JsonIgnore]
        public override string HangerVisualName => "Trapeze";

        /// <summary>
        /// Overall Width of the hanger
        /// </summary>
        [JsonIgnore]
        public double Width => RightRod != null ? RightRod.Shift + RightRod.Diameter : 0.0;

        /// <summary>
        /// List of <see cref="TrapezeRodModel"/> associated with the <see cref="TrapezeHangerSettings"/>
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<TrapezeRodModel> Rods { get; set; }

        /// <summary>
        /// Boolean for if the Trapeze Hanger has a center rod or not
        /// </summary>
        [JsonIgnore]
        public bool HasCenterRod => Rods?.Count == 3;

        /// <summary>
        /// Null-Safe getter to get the left rod
        /// </summary>
        [JsonIgnore]
        public TrapezeRodModel LeftRod => Rods?.FirstOrDefault();

        /// <summary>
        /// Null-Safe getter to get the right rod
        /// </summary>
        [JsonIgnore]
        public TrapezeRodModel RightRod => Rods?.LastOrDefault();

        /// <summary>
        /// Null-Safe getter to get the center rod
        /// </summary>
        [JsonIgnore]
        public TrapezeRodModel CenterRod => Rods != null && Rods.Count > 2 ? Rods.Skip(1).First() : null;

        /// <summary>
        /// This is the distance between the centers of the two outer rods. For example, a right rod
        /// with Shift 1.5 and Diameter 0.03125 gives Width 1.53125. With both outer rods at that
        /// diameter, the radii sum to 0.03125, so the span is 1.5.
        /// </summary>
        [JsonIgnore]
        public double RodOverallSpan => Width - SumOfOutsideRodRadiuses;

        /// <summary>
        /// Unlike Width, this requires both LeftRod and RightRod to be non-null.
        /// </summary>
        [JsonIgnore]
        public double SumOfOutsideRodRadiuses => RightRod.Diameter / 2 + LeftRod.Diameter / 2;

        /// <summary>
        /// List of <see cref="TrapezeModel"/> tiers of the hanger
        /// </summary>
        public override List<TrapezeModel> Trapezes { get; set; }

        /// <summary>
        /// Rule to control the spacing and enumeration of the Hanger
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public override DirectHangerPlacementRuleModel Rule { get; set; }

        /// <summary>
        /// Strut attached to the outside rods
        /// </summary>
        [DefaultValue(0.05)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate, NullValueHandling = NullValueHandling.Ignore)]
        public override double Strut { get; set; }

        /// <summary>
        /// Spacing an offset of the hanger
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore, NullValueHandling = NullValueHandling.Ignore)]
        public override SpacingAndOffsets SpacingAndOffsets { get; set; }

        /// <summary>
        /// MEP group settings which holds MEP ids of different hangers
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override MepGroupSettings MepGroupSettings { get; set; } = new MepGroupSettings();

        /// <summary>
        /// Is settings applied to multi trade
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsMultiTrade { get; set; } = false;

        /// <summary>
        /// Insult insert type for the duct specified by the user
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public InsulationInsertsTypes InsulationInsert { get; set; }

        /// <summary>
        /// Different inslation iserts base on the size of the run.
        ///
        /// The original InsultationInsert parameter remains for older model support
        /// and as an implementation for user override.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<InsulationInsert> InsulationInserts { get; set; } = new List<InsulationInsert>();

        /// <summary>
        /// These three values are the same for every instance and are excluded from JSON, so they
        /// cannot be changed by deserialized data.
        /// </summary>
        [JsonIgnore]
        public override Galrinix.MepSystemShape MepSupport => Galrinix.MepSystemShape.ANY;

        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.TRAPEZE;

        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.MUlTIPLE;
        #endregion

        #region Constructors
        /// <summary>
        /// Newtonsoft.Json can use this public parameterless constructor. After it runs, Rods,
        /// Trapezes and Rule stay null until they are populated, while MepGroupSettings and
        /// InsulationInserts get their initializers.
        /// </summary>
        public TrapezeHangerSettings()
        {
        }

        /// <summary>
        /// Extends the chained constructor with Rule and InsulationInsert, which that constructor
        /// does not accept. Clone uses this overload so both values survive a copy.
        /// </summary>
        public TrapezeHangerSettings(
            string version,
            List<TrapezeRodModel> rods,
            List<TrapezeModel> trapezes,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            bool snappingRequireUpdate,
            double strut,
            DirectHangerPlacementRuleModel rule,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            MepGroupSettings mepGroupSettings,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            List<ClampModel> clamps,
            PipeClampTypes clampType,
            InsulationInsertsTypes insulationInsert) : this(version, rods, trapezes, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, strut, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, mepGroupSettings, systemAbbreviation, linkedModel, rotation, clamps, clampType)
        {
            Rule = rule;
            InsulationInsert = insulationInsert;
        }

        /// <summary>
        /// Constructor to recreate the hanger
        /// </summary>
        /// <param name="version"></param>
        /// <param name="rods"></param>
        /// <param name="trapezes"></param>
        /// <param name="level"></param>
        /// <param name="includeInsulation"></param>
        /// <param name="rodAttachmentSettings"></param>
        /// <param name="mepIds"></param>
        /// <param name="snappingRequireUpdate"></param>
        /// <param name="strut"></param>
        /// <param name="spacingAndOffsets"></param>
        /// <param name="conditions"></param>
        /// <param name="hardwareQuantity"></param>
        /// <param name="couplingJamNutQuantity"></param>
        /// <param name="insulationSpecification"></param>
        /// <param name="mepGroupSettings"></param>
        /// <param name="systemAbbreviation"></param>
        /// <param name="linkedModel"></param>
        /// <param name="rotation"></param>
        /// <param name="clamps"></param>
        /// <param name="clampType"></param>
        public TrapezeHangerSettings(
            string version,
            List<TrapezeRodModel> rods,
            List<TrapezeModel> trapezes,
            string level,
            bool? includeInsulation,
            RodAttachmentSettings rodAttachmentSettings,
            List<string> mepIds,
            bool snappingRequireUpdate,
            double strut,
            SpacingAndOffsets spacingAndOffsets,
            List<HangerSettingsConditions> conditions,
            int hardwareQuantity,
            int couplingJamNutQuantity,
            Galrinix.InsulationSpecification insulationSpecification,
            MepGroupSettings mepGroupSettings,
            string systemAbbreviation,
            string linkedModel,
            HangerFittingRotation rotation,
            List<ClampModel> clamps,
            PipeClampTypes clampType)
            : base(
                  version,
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
                  clamps,
                  clampType)
        {
            // The rod and tier lists are stored as the same list objects the caller passed in.
            // Later edits through either reference affect this instance.
            Rods = rods;
            Trapezes = trapezes;
            Strut = strut;
            MepGroupSettings = mepGroupSettings;
        }


        /// <summary>
        /// Initializes new instance of <see cref="TrapezeHangerSettings"/> with default values.
        /// </summary>
        /// <returns><see cref="TrapezeHangerSettings"/></returns>
        public static TrapezeHangerSettings GetDefault() => GetDefault(TrapezeHangerTierTypes.Strut);

        /// <summary>
        /// Initializes new instance of <see cref="TrapezeHangerSettings"/> with default values.
        /// </summary>
        /// <returns><see cref="TrapezeHangerSettings"/></returns>
        public static TrapezeHangerSettings GetDefault(TrapezeHangerTierTypes tierType)
        {
            // These lengths are parsed from fractional foot-inch text and later subtracted from
            // defaultRodSpan, so they must be in the same unit as that plain number.
            var defaultDiameter = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            var defaultShift = new Length("1\"", LengthUnits.FractionalFootInches).Value;
            var defaultAnchor = new Length("0' 2\"", LengthUnits.FractionalFootInches).Value;
            var defaultRodSpan = 2d;
            var defaultHexHeadCap = 0d;
            var isHexHeadCapOverridden = false;
            SideTopClampAttachment rodBeamClampAttachment = SideTopClampAttachment.None;
            var defaultBeamType = BeamTypes.None;
            // The same direction value is passed to both of the last two rod arguments.
            var defaultDirection = 0;

            // Uses the constructor without a rule, so Rule starts null and InsulationInsert keeps
            // its default. The two rods differ only in their name index and eighth argument: 0 for
            // the first, defaultRodSpan minus defaultDiameter for the second. With two rods there
            // is no center rod, and the single tier comes from TrapezeModel.GetDefault.
            return new TrapezeHangerSettings(
                version: "0.0.18",
                rods: new List<TrapezeRodModel>()
                {
                    new TrapezeRodModel(
                        string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 1),
                        false,
                        1,
                        false,
                        defaultDiameter,
                        "07542-PWR",
                        defaultShift,
                        0,
                        defaultAnchor,
                        0,
                        1,
                        true,
                        "Welded Beam Attachment",
                        string.Empty,
                        defaultHexHeadCap,
                        isHexHeadCapOverridden,
                        rodBeamClampAttachment,
                        defaultBeamType,
                        defaultDirection,
                        defaultDirection),
                    new TrapezeRodModel(
                        string.Format(DirectShapeControl.Static.Constants.Rods.NAME_PATTERN, 2),
                        false,
                        1,
                        false,
                        defaultDiameter,
                        "07542-PWR",
                        defaultShift,
                        (defaultRodSpan - defaultDiameter),
                        defaultAnchor,
                        0,
                        1,
                        true,
                        "Welded Beam Attachment",
                        string.Empty,
                        defaultHexHeadCap,
                        isHexHeadCapOverridden,
                        rodBeamClampAttachment,
                        defaultBeamType,
                        defaultDirection,
                        defaultDirection),
                },
                trapezes: new List<TrapezeModel>() { TrapezeModel.GetDefault(tierType) },
                level: string.Empty,
                includeInsulation: true,
                rodAttachmentSettings: new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO),
                mepIds: new List<string>(),
                snappingRequireUpdate: false,
                strut: Constants.Geometry.ROD_DUCT_DISTANCE,
                spacingAndOffsets: SpacingAndOffsets.Default,
                conditions: new List<HangerSettingsConditions>() { new HangerSettingsConditions() },
                hardwareQuantity: 0,
                couplingJamNutQuantity: 0,
                insulationSpecification: new Galrinix.InsulationSpecification(),
                mepGroupSettings: new MepGroupSettings(),
                systemAbbreviation: string.Empty,
                linkedModel: null,
                rotation: HangerFittingRotation.NONE,
                clamps: new List<ClampModel>(),
                clampType: PipeClampTypes.None);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Updates the rod shift if over overlapping with the right rod
        /// </summary>
        public void RefreshRodsShifts()
        {
            // Validates the center rod does not overlap with the right rod
            if (Rods.Count > 2)
            {
                // Only interior rods, indices 1 to Count-2, are checked. The outer rods are never
                // moved, and with two rods the loop does not run.
                for (int i = 1; i < Rods.Count - 1; i++)
                {
                    var rod = Rods[i];
                    // A rod may not start closer to the right rod than its own diameter. For
                    // example, with RightRod.Shift 2.0, diameter 0.03125 and Shift 1.99, the rod
                    // is moved back to 1.96875. Only the right side is constrained here.
                    if (rod.Shift > RightRod.Shift - rod.Diameter)
                    {
                        rod.Shift = RightRod.Shift - rod.Diameter;
                    }
                }
            }
        }

        /// <summary>
        /// Iterates and updates each rod diameter based on attachment method
        /// </summary>
        public virtual void RefreshRodsDiameters()
        {
            // A null rod list is skipped. Each rod decides its own diameter in RefreshRodDiameter.
            Rods?.ForEach(rod => rod.RefreshRodDiameter());
        }

        public override void RefreshHardwareQuantity()
        {
            // The global hanger settings are read again on every call, so a change to the top nut
            // and washer option takes effect on the next refresh.
            var includeTopNutAndWasher = new GlobalHangerSettingStoringUtils(false).GetSettings().HardwareSettings.TrapezeTopNutAndWasher;
            var quantityPerConnection = Constants.HARDWARE_QUANTITY_PER_CONNECTION;
            var hardwareQuantity = 0;
            // The index-aware ForEach gives each tier its position, which is used below to count
            // how many tiers lie from this one to the end of the list.
            Trapezes.ForEach((tier, index) =>
            {
                // A tier starts with one connection's worth of hardware per rod it covers.
                var quantity = tier.RodCover * quantityPerConnection;
                // A rod whose TierCover is below Trapezes.Count - index does not reach this tier,
                // so its connection is removed. For example, with two tiers, tier 0 has a
                // threshold of 2, so a rod covering 1 tier is subtracted there. Tier 1 has a
                // threshold of 1, so nothing is subtracted.
                foreach (var rod in Rods)
                {
                    // ... remove quantity from the tier below ...
                    if (rod.TierCover < Trapezes.Count - index)
                    {
                        quantity -= quantityPerConnection;
                    }
                }

                // ... remove top nut and washer
                if (tier.Type == TrapezeHangerTierTypes.Strut && !includeTopNutAndWasher)
                {
                    // Halves the count with integer division, so an odd quantity rounds down.
                    quantity /= 2;
                }

                hardwareQuantity += quantity;
            });
            // HardwareQuantity is assigned once after all tiers are summed, not updated per tier.
            HardwareQuantity = hardwareQuantity;
        }

        public override void RefreshCouplingJamNutsQuantity()
        {
            // Each rod's count comes from the base-class GetCouplingJamNutsQuantity, and a null
            // rod list gives 0.
            CouplingJamNutQuantity = Rods?.Sum(rod => GetCouplingJamNutsQuantity(rod)) ?? 0;
        }

        public override void ProcessVariesParameters(HangerSettings oldHangerSettings)
        {
            // The base merge runs before the type check, so its changes remain even when the
            // ArgumentException below is thrown.
            base.ProcessVariesParameters(oldHangerSettings);

            if (!(oldHangerSettings is TrapezeHangerSettings oldTrapezeHangerSettings))
            {
                throw new ArgumentException("Not valid type of settings");
            }

            ProcessGroupingRulesVariesParameters(oldTrapezeHangerSettings);

            // The old group settings object is taken over by reference rather than cloned.
            MepGroupSettings = oldTrapezeHangerSettings.MepGroupSettings;

            // The clamp list keeps its identity but its contents are replaced with the old
            // instance's clamp objects.
            Clamps.Clear();
            Clamps.AddRange(oldTrapezeHangerSettings.Clamps);
            ClampType = oldTrapezeHangerSettings.ClampType;
            InsulationInsert = oldTrapezeHangerSettings.InsulationInsert;
            // The old InsulationInserts list is shared, not copied, so edits through either
            // instance reach both.
            InsulationInserts = oldTrapezeHangerSettings.InsulationInserts;

            // Rods are paired by Name. A rod with no same-named old rod receives null from
            // FirstOrDefault.
            Rods.ForEach(rod => rod.ProcessVariesParameters(oldTrapezeHangerSettings.Rods.FirstOrDefault(r => r.Name.Equals(rod.Name))));

            var newTrapezes = new List<TrapezeModel>();

            // Each new tier is paired with the old tier whose TierName equals its
            // TierSplitInfo.SplitTier. New tiers without such an old tier are left out of the
            // result.
            foreach (var newTier in Trapezes)
            {
                var oldTier = oldTrapezeHangerSettings.Trapezes
                    .FirstOrDefault(tier => tier.TierName.Equals(newTier.TierSplitInfo.SplitTier));

                if (oldTier != null)
                {
                    // Only unsplit tiers copy the old tier's varies values. A split tier takes
                    // just a copy of the old MepIds.
                    if (!newTier.TierSplitInfo.IsSplit)
                    {
                        newTier.ProcessVariesParameters(oldTier);
                    }
                    else
                    {
                        // when tier is split - copy mepIds because we use it
                        // to find correct split tier after creation
                        newTier.MepIds = oldTier.MepIds.ToList();
                    }

                    // For a combined tier, MepIds becomes the distinct union of the MepIds of
                    // every old tier named in CombinedTiers, treating null lists as empty. This
                    // replaces anything set in the branch above.
                    if (newTier.TierCombineInfo.IsCombined)
                    {
                        // Select all the GalriNix of every tier and save them
                        newTier.MepIds = oldTrapezeHangerSettings.Trapezes
                            .Where(t => newTier.TierCombineInfo.CombinedTiers.Contains(t.TierName))
                            .SelectMany(t => t.MepIds ?? new List<string>()).Distinct()
                            .ToList();
                    }

                    newTrapezes.Add(newTier);
                }
            }

            // The result keeps the current tier order and drops tiers that had no old counterpart.
            Trapezes = newTrapezes;
        }

        public override void ClearGalrinixSnapping(double offset)
        {
            // Trapeze hanger should have only one tier after this method
            base.ClearGalrinixSnapping(offset);
            // Keeps only the tier with the smallest Offset. LINQ OrderBy is stable, so on a tie
            // the earliest tier in the list wins. First throws when there are no tiers.
            Trapezes = new List<TrapezeModel> { Trapezes.OrderBy(t => t.Offset).First() };
        }

        /// <summary>
        /// Rods, tiers, conditions, clamps, insulation specification, group settings, field points
        /// and insulation inserts are cloned, so the copy can be edited without touching this
        /// instance. The other values are assigned straight across.
        /// </summary>
        public override HangerSettings Clone()
        {
            var version = Version;
            var rods = Rods.Select(r => r.Clone() as TrapezeRodModel).ToList();
            var trapezes = Trapezes.Select(t => t.Clone()).ToList();
            var level = Level;
            var includeInsulation = IncludeInsulation;
            var rodAttachmentSettings = RodAttachmentSettings;
            var mepIds = MepIds.ToList();
            var snappingRequireUpdate = SnappingRequireUpdate;
            var strut = Strut;
            // The null-coalescing to null has no effect, so a null Rule stays null in the copy.
            var placementRuleModel = Rule?.Clone() ?? null;
            var spacingAndOffsets = SpacingAndOffsets?.CloneNecessary() ?? null;
            // A null conditions list becomes an empty list in the copy.
            var conditions = Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();
            var hardwareQuantity = HardwareQuantity;
            var couplingJamNutQuantity = CouplingJamNutQuantity;
            var insulationSpecification = InsulationSpecification.Clone();
            var mepGroupSettings = MepGroupSettings.Clone();
            var systemAbbreviation = SystemAbbreviation;
            var linkedModel = LinkedModel;
            var rotation = Rotation;
            var clamps = Clamps.Select(x => x.DeepClone()).ToList();
            var clampType = ClampType;
            var insulationInsert = InsulationInsert;

            // Type, IsMultiTrade, InsulationInserts and the evaluation flags are not constructor
            // parameters, so they are set in the object initializer after construction.
            return new TrapezeHangerSettings(version, rods, trapezes, level, includeInsulation, rodAttachmentSettings, mepIds, snappingRequireUpdate, strut, placementRuleModel, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification, mepGroupSettings, systemAbbreviation, linkedModel, rotation, clamps, clampType, insulationInsert)
            {
                FieldPoints = FieldPoints?.Select(p => p.Clone()).ToList(),
                IsExtraHanger = IsExtraHanger,
                IsMultiTrade = IsMultiTrade,
                Type = Type,
                InsulationInserts = InsulationInserts?.Select(p => p.Clone()).ToList(),
                ElbowEvaluation = ElbowEvaluation,
                IsRadius = IsRadius,
                IsPositionEvaluated = IsPositionEvaluated,
            };
        }

        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare)
        {
            if (!(hangerSettingsToCompare is TrapezeHangerSettings trapezseHangerSettingsToCompare))
            {
                return false;
            }

            // The check runs one way: every rod here must match the other's same-named rod, and
            // every clamp here must match the other's clamp with the same ID. Extra rods or clamps
            // on the other side are not examined, and a missing partner is passed as null.
            var hasEqualRods = Rods.All(rod => rod.HasEqualDimensions(trapezseHangerSettingsToCompare.Rods.FirstOrDefault(r => r.Name.Equals(rod.Name))));
            var hasEqualClampsInfo = Clamps.All(clamp => clamp.HasEqualDimensions(trapezseHangerSettingsToCompare.Clamps.FirstOrDefault(x => x.ID == clamp.ID)));
            return hasEqualRods && hasEqualClampsInfo;
        }

        public override bool HasSameStructure(HangerSettings otherSettings)
        {
            // settingsToTest stays null unless the base structure matches and the other settings
            // are a trapeze hanger, which makes the method return false.
            TrapezeHangerSettings settingsToTest = null;

            if (base.HasSameStructure(otherSettings))
            {
                settingsToTest = otherSettings as TrapezeHangerSettings;
            }

            // Requires equal rod and tier counts, then compares rods and tiers by position rather
            // than by name, stopping at the first mismatch.
            if (settingsToTest != null && Rods.Count == settingsToTest.Rods.Count && Trapezes.Count == settingsToTest.Trapezes.Count)
            {
                for (int i = 0; i < Rods.Count; i++)
                {
                    if (!Rods[i].HasSameStructure(settingsToTest.Rods[i]))
                    {
                        return false;
                    }
                }
                for (int i = 0; i < Trapezes.Count; i++)
                {
                    if (!Trapezes[i].HasSameStructure(settingsToTest.Trapezes[i]))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        public void UpdateByCondition(HangerPlacementRulesCondition condition)
        {
            // Every rod is marked as covering all tiers before the condition's hardware, clamps,
            // diameter and anchor overwrite its values, whatever its override flags.
            Rods.ForEach(rod => {
                rod.TierCover = Trapezes.Count;
                SetConditionToRod(rod, condition);
            });
            // Only the outer rods get the hanger's Strut value. A center rod keeps its own.
            LeftRod.Strut = Strut;
            RightRod.Strut = Strut;
            ClampType = condition.PipeClampType;
            // The condition's insert list is shared with this instance, not copied.
            InsulationInserts = condition.InsulationInserts;
        }

        public override bool HasCorrectCondition(HangerSettingsConditions condition)
        {
            // A missing condition counts as a match.
            if (condition == null)
            {
                return true;
            }

            var trapezeHangerDescriptions = EnumExtensions.GetDescriptionsList(new List<Type> { typeof(TrapezeHangerTierTypes) });

            // Hanger type, spacing and strut offset are checked only for duct hangers. The type
            // passes when it equals the condition's type or when both are trapeze tier type
            // descriptions. Clamp type, every tier's washer and every rod must always agree. A rod
            // passes each property check when the value matches or its override flag is set, with
            // a null flag counted as not overridden.
            return (!IsDuctHanger ||
                condition.HangerType.Equals(ClassHangerType) ||
                    (trapezeHangerDescriptions.Contains(ClassHangerType) &&
                     trapezeHangerDescriptions.Contains(condition.HangerType))) &&
                (condition.SpacingAndOffsets.HasSameSpaingAndOffsets(SpacingAndOffsets) ||
                 !IsDuctHanger) &&
                (ScalarMath.IsAlmostEqualTo(Strut, condition.RodOffset) ||
                 !IsDuctHanger) &&
                ClampType == condition.ClampType &&
                Trapezes.All(tier => tier.HangerWasher.Equals(condition.HangerWasher)) &&
                Rods.All(rod =>
                {
                    return (ScalarMath.IsAlmostEqualTo(rod.Diameter, condition.RodDiameter) ||
                        rod.IsDiameterOverridden.GetValueOrDefault()) &&
                    (rod.Anchor == condition.TopHardwareDescription ||
                        rod.IsAnchorOverridden.GetValueOrDefault()) &&
                    (ScalarMath.IsAlmostEqualTo(rod.Diameter, condition.RodDiameter) ||
                        rod.IsDiameterOverridden.GetValueOrDefault()) &&
                    (rod.CenterBeamAttachment == condition.CenterBeamAttachment ||
                        rod.IsCenterBeamClampOverriden.GetValueOrDefault()) &&
                    (rod.SideBeamAttachment == condition.SideBeamAttachment ||
                        rod.IsSideBeamClampOverriden.GetValueOrDefault());
                });
        }

        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            // The base parameters are applied first, then each rod receives the condition's
            // values.
            base.ApplyConditionParameters(condition);
            Rods.ForEach(rod =>
            {
                // The comparison with false is true only for an explicit false, so a rod whose
                // flag is null keeps its diameter, anchor and top hardware.
                if (rod.IsDiameterOverridden == false)
                {
                    rod.Diameter = condition.RodDiameter;
                    // The anchor is chosen only after the diameter has been reset, because it is
                    // looked up for the new diameter. The top hardware is then derived from that
                    // anchor.
                    if (rod.IsAnchorOverridden == false)
                    {
                        rod.Anchor = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, WireRodTypes.ROD, rod.Diameter, string.Empty);
                        rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rod.Anchor);
                    }
                }

                if (rod.IsSideBeamClampOverriden == false)
                {
                    rod.SideBeamAttachment = condition.SideBeamAttachment;
                }

                if (rod.IsCenterBeamClampOverriden == false)
                {
                    rod.CenterBeamAttachment = condition.CenterBeamAttachment;
                }
            });
        }

        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition)
        {
            // The base builds the new settings. A trapeze result then gets clones of this
            // instance's rods, so applying the condition does not change the rods here.
            var result = base.GenerateNewSettingsByCondition(condition);
            if (result is TrapezeHangerSettings hangerSetiings)
            {
                hangerSetiings.Rods = Rods.Select(r => r.Clone() as TrapezeRodModel).ToList();
                hangerSetiings.ApplyConditionParameters(condition);
                hangerSetiings.IncludeInsulation = IncludeInsulation;
            }
            return result;
        }

        public InsulationInsertsTypes GetInsulationInsert(Length mepSize)
        {
            // The first insert whose range contains the size wins, so list order decides overlaps.
            // With no match, None is returned.
            var insulation = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            return insulation == null ? InsulationInsertsTypes.None : insulation.Type;
        }

        public InsulationInsertsTypes GetInsulationInsert(double mepSize)
        {
            // This is the same lookup as the Length overload, using a plain number for the size.
            var insulation = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            return insulation == null ? InsulationInsertsTypes.None : insulation.Type;
        }

        #endregion

        #region Static

        internal static List<Length> GetPossibleRodSizes(TrapezeHangerTierTypes hangerTierType)
        {
            // Starts from all rod sizes. For StrongBack tiers it keeps only sizes that also appear
            // in the strong-back channel list.
            var result = HangerModelUtils.GetPossibleRodSizes();
            if (TrapezeHangerTierTypes.StrongBack == hangerTierType)
            {
                var strongBackPossibleDiamters = StrongBackChannelAssemblySpecifications.GetPossibleStrongBackRodSizes();
                result.RemoveAll(diameter => !strongBackPossibleDiamters.Contains(diameter));
            }
            return result;
        }

        /// <summary>
        /// All the posible wshers for the tiers
        /// </summary>
        internal static List<WasherTypes> GetPossibleWasherStyles()
        {
            // Square is the only washer style offered for tiers.
            return new List<WasherTypes>
            {
                WasherTypes.Square,
            };
        }

        internal static List<InsulationInsertsTypes> GetPossibleInsulationInserts()
        {
            // Returns every insert type in numeric order, leaving out the one with the smallest
            // underlying value.
            return Enum.GetValues(typeof(InsulationInsertsTypes)).Cast<InsulationInsertsTypes>().OrderBy(e => (int)e).Skip(1).ToList();
        }

        #endregion

        internal override HangerSettingsConditions GetCorrectCondition(List<Galrinix.MepSize> mepSizes)
        {
            // A null or empty size list gives no condition.
            if (mepSizes.IsNullOrEmpty())
            {
                return null;
            }

            // The first condition decides how the largest run is measured, either by width alone
            // or by width plus height. When there are no conditions, width is used.
            var sizeType = Conditions.FirstOrDefault()?.SizeType ?? SizeType.WIDTH;
            var maxWidth = sizeType == SizeType.WIDTH ?
                mepSizes.Max(m => m.Width) :
                mepSizes.Max(m => m.Width + m.Height);
            // The exact width comparison is reliable because maxWidth was read from the same list.
            // The sum is compared with a tolerance. For example, with sizes 10x8 and 14x6 both
            // modes pick the second size, since its width 14 and its sum 20 are the largest.
            var mepSize = sizeType == SizeType.WIDTH ?
                mepSizes.FirstOrDefault(m => m.Width == maxWidth) :
                mepSizes.FirstOrDefault(m => ScalarMath.IsAlmostEqualTo(m.Width + m.Height, maxWidth));
            var firstConditions = Conditions.FirstOrDefault();
            // Square duct conditions with a rule use the number of runs to choose between two
            // lookups.
            if (firstConditions != null && firstConditions.DuctShapeType == DuctShapeType.SQUARE && Rule != null)
            {
                // When the run count does not exceed MinNumberOfRun, the first single-hanger-type
                // condition whose width range contains the largest run is returned.
                if (Rule.MinNumberOfRun >= mepSizes.Count)
                {
                    return Conditions.FirstOrDefault(c =>
                        HangerModelUtils.IsSingleHangerType(c.HangerType) &&
                        ScalarMath.IsGreaterThanEqualTo(mepSize.Width, c.MepSizeMin) &&
                        ScalarMath.IsLessThanEqualTo(mepSize.Width, c.MepSizeMax));
                }
                // Otherwise, a condition must contain the width of every run, not just the largest
                // one.
                return Conditions.FirstOrDefault(cond =>
                {
                    return mepSizes.All(size =>
                        ScalarMath.IsGreaterThanEqualTo(size.Width, cond.MepSizeMin) &&
                        ScalarMath.IsLessThanEqualTo(size.Width, cond.MepSizeMax));
                });
            }

            // In the general case each condition is tested by its own SizeType against the run
            // chosen above, even if that run was picked by the first condition's size type.
            return Conditions.FirstOrDefault(cond => cond.SizeType == SizeType.WIDTH ?
                ScalarMath.IsGreaterThanEqualTo(mepSize.Width, cond.MepSizeMin) &&
                ScalarMath.IsLessThanEqualTo(mepSize.Width, cond.MepSizeMax) :
                ScalarMath.IsGreaterThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMin) &&
                ScalarMath.IsLessThanEqualTo(mepSize.Width + mepSize.Height, cond.MepSizeMax));
        }

        #region Private Static Methods

        private static void SetConditionToRod(RodModel rod, HangerPlacementRulesCondition condition)
        {
            // The values are written without checking any override flag. OriginalRodTopHardware is
            // set to the same hardware, and the rod size is converted to decimal feet first.
            rod.RodTopHardware = condition.RodTopHardware;
            rod.SideBeamAttachment = condition.SideBeamClamp;
            rod.CenterBeamAttachment = condition.CenterBeamClamp;
            rod.OriginalRodTopHardware = condition.RodTopHardware;
            rod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            // A null top hardware description becomes an empty anchor string.
            rod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }

        #endregion Private Static Methods

        private void ProcessGroupingRulesVariesParameters(TrapezeHangerSettings oldTrapezeHangerSettings)
        {
            // The rule is only taken from the old settings when the current rule has a max
            // vertical offset and the old settings have a rule. A null Rule, a null offset or a
            // missing old rule leaves Rule unchanged.
            var maxHeight = Rule?.MaxVerticalOffset;
            if (maxHeight != null && oldTrapezeHangerSettings.Rule != null)
            {
                // The old rule is cloned so the two settings objects do not share one rule
                // instance that later edits would change in both.
                Rule = oldTrapezeHangerSettings.Rule.Clone();

                // Apply max height in case if it isn't vary
                if (maxHeight.Value != DirectShapeControl.Static.Constants.VARIES_VALUE)
                {
                    Rule.MaxVerticalOffset = maxHeight;
                }
            }
        }
    }
}
