/*
 * Holds the settings of a multi-tier trapeze hanger: its rods (first is the left rod, last the
 * right), its tiers (Trapezes), strut offset, clamps and insulation inserts, serialised with
 * Newtonsoft.Json, which leaves out many default or null values. Derived properties read the outer
 * and middle rods and the tier count. The Refresh methods recompute rod shifts, diameters and
 * hardware counts from rods and tiers. Placement conditions come in through UpdateByCondition,
 * HasCorrectCondition, ApplyConditionParameters and GetCorrectCondition, and per-rod override
 * flags keep edited values. ProcessVariesParameters merges an older settings object by matching
 * rods by name and tiers by split source, while Clone and the comparison methods copy or compare
 * whole instances.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Hangers.Settings.Enums;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel.Utils;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Clamps;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeModel.Hangers.Settings;
using DirectShapeModel.InsulationClampTypes;
using DirectShapeModel.PrimaryAnchors;
using Galrinix;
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

namespace DirectShapeControl.Model.Hangers.Settings
{
    /// <summary>
    /// A trapeze hanger with a list of rods spanning one or more tiers, which takes part in the
    /// rod, clamp, insulation-insert and placement-condition contracts through the interfaces
    /// listed here.
    /// </summary>
    public class TrapezeHangerSettings : MultiHangerSettings, IHasRods, IInsulationInsertable, IRoddedTrapezeClampsOwner, ITrapezesClampsOwner, IClampsOwner, IPlacementConditionUpdateable
    {
        /// <summary>
        /// Duct hangers report the description of the first tier's type and fall back to the
        /// hanger's own Type when there are no tiers; all other hangers always use Type.
        /// </summary>
        [JsonIgnore]
        public override string ClassHangerType => IsDuctHanger
            ? Trapezes?.FirstOrDefault()?.Type.GetDescription() ?? Type.GetDescription()
            : Type.GetDescription();
        /// <summary>
        /// Made from the tier count, so three tiers give "T3".
        /// </summary>
        [JsonIgnore]
        public override string Abbreviation => $"T{Trapezes.Count}";
        /// <summary>
        /// The null-conditional count means a null tier list gives "Tier " with no number, where
        /// Abbreviation would throw.
        /// </summary>
        public override string Description => $"Tier {Trapezes?.Count}";
        [JsonIgnore]
        public virtual List<RodModel> RodsData => Rods.Select(r => r.Clone()).ToList<RodModel>();
        /// <summary>
        /// The embedded preview image is Base64-encoded again on every read.
        /// </summary>
        [JsonIgnore]
        public override string Base64Preview => ImageExtensions.AsBase64(EmbeddedResource.Trapeze_Hanger.ByteArray);
        /// <summary>
        /// Gets the name of configurable for traceability of its instances. 
        /// </summary>
        [JsonIgnore]
        public override string Name => "Trapeze Hanger";
        [JsonIgnore]
        public override string HangerVisualName => "Trapeze";
        /// <summary>
        /// The right rod's shift plus its diameter, taken as the outer extent of the rods; it is 0
        /// when there are no rods.
        /// </summary>
        [JsonIgnore]
        public double Width => RightRod == null ? 0 : RightRod.Shift + RightRod.Diameter;
        /// <summary>
        /// Only a count of exactly three is true here, while CenterRod is set for any count above
        /// two.
        /// </summary>
        [JsonIgnore]
        public bool HasCenterRod => Rods?.Count == 3;
        [JsonIgnore]
        public override MepSystemShape MepSupport => MepSystemShape.ANY;
        [JsonIgnore]
        public override HangerTypes HangerShape => HangerTypes.TRAPEZE;
        [JsonIgnore]
        public override HangerAssignmentTypes AssignmentType => HangerAssignmentTypes.MUlTIPLE;
        /// <summary>
        /// With a single rod, LeftRod and RightRod are the same object.
        /// </summary>
        [JsonIgnore] public TrapezeRodModel LeftRod => Rods?.FirstOrDefault();
        [JsonIgnore] public TrapezeRodModel RightRod => Rods?.LastOrDefault();
        /// <summary>
        /// Only the second rod is returned; any further middle rods are not reached through this
        /// property.
        /// </summary>
        [JsonIgnore]
        public TrapezeRodModel CenterRod => Rods != null && Rods.Count > 2
            ? Rods.Skip(1).First()
            : null;
        /// <summary>
        /// The outer width minus half of each outer rod's diameter; with right shift S and both
        /// diameters d this gives (S + d) - (d/2 + d/2) = S.
        /// </summary>
        [JsonIgnore]
        public double RodOverallSpan => Width - SumOfOutsideRodRadiuses;
        /// <summary>
        /// Needs at least one rod, because LeftRod and RightRod are dereferenced without null
        /// checks.
        /// </summary>
        [JsonIgnore]
        public double SumOfOutsideRodRadiuses => RightRod.Diameter / 2 + LeftRod.Diameter / 2;

        /// <summary>
        /// A null rule is not written to JSON.
        /// </summary>
        [DefaultValue(null)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public override DirectHangerPlacementRuleModel Rule { get; set; }  
        /// <summary>
        /// The VARIES value is treated as the default and is not written to JSON.
        /// </summary>
        [DefaultValue(TrapezeHangerTypes.VARIES)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual TrapezeHangerTypes Type { get; set; }
        [DefaultValue(null)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public virtual List<TrapezeRodModel> Rods { get; set; }
        /// <summary>
        /// No JSON attributes here, so the tier list is always serialised.
        /// </summary>
        public override List<TrapezeModel> Trapezes { get; set; }        
        /// <summary>
        /// IgnoreAndPopulate leaves out 0.05 when writing and puts 0.05 back when the property is
        /// missing on reading; the parameterless constructor itself leaves Strut at 0.
        /// </summary>
        [DefaultValue(0.05)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public override double Strut { get; set; }
        [DefaultValue(null)]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore)]
        public override SpacingAndOffsets SpacingAndOffsets { get; set; }

        /// <summary>
        /// Starts as an empty MepGroupSettings so it is not null before deserialisation or
        /// assignment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public override MepGroupSettings MepGroupSettings { get; set; } = new MepGroupSettings();
        /// <summary>
        /// Nullable and starts as false; it is only left out of JSON when set to null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool? IsMultiTrade { get; set; } = false;
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public InsulationInsertsTypes InsulationInsert { get; set; }
        /// <summary>
        /// Starts empty so GetInsulationInsert can search it without a null check on new instances.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<InsulationInsert> InsulationInserts { get; set; } = new List<InsulationInsert>();

        /// <summary>
        /// Leaves rods, tiers and rule null; they must be assigned, for instance by
        /// deserialisation, before the rod and tier members are used.
        /// </summary>
        public TrapezeHangerSettings() { }

        /// <summary>
        /// Chains to the shorter constructor, then sets the rule and insert type, which that
        /// constructor does not take.
        /// </summary>
        public TrapezeHangerSettings(string version, List<TrapezeRodModel> rods,
            List<TrapezeModel> trapezes, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, 
            List<string> mepIds, bool snappingRequireUpdate, double strut, DirectHangerPlacementRuleModel rule,
            SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity,
            int couplingJamNutQuantity, InsulationSpecification insulationSpecification, MepGroupSettings mepGroupSettings, string systemAbbreviation,
            string linkedModel, HangerFittingRotation rotation, List<ClampModel> clamps, PipeClampTypes clampType,
            InsulationInsertsTypes insulationInsert) : this(version, rods, trapezes, level, includeInsulation, 
                rodAttachmentSettings, mepIds, snappingRequireUpdate, strut, spacingAndOffsets, conditions, hardwareQuantity, 
                couplingJamNutQuantity, insulationSpecification, mepGroupSettings, systemAbbreviation, linkedModel, rotation, clamps, clampType) {
            Rule = rule;
            InsulationInsert = insulationInsert;
        }

        /// <summary>
        /// Passes the shared hanger values to the base and keeps rods, tiers, strut and group
        /// settings here; Rule and InsulationInsert stay unset.
        /// </summary>
        public TrapezeHangerSettings(string version, List<TrapezeRodModel> rods,
            List<TrapezeModel> trapezes, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, 
            List<string> mepIds, bool snappingRequireUpdate, double strut, SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity,
            int couplingJamNutQuantity, InsulationSpecification insulationSpecification, MepGroupSettings mepGroupSettings, string systemAbbreviation, string linkedModel,
            HangerFittingRotation rotation, List<ClampModel> clamps, PipeClampTypes clampType) : base(version, level, includeInsulation, rodAttachmentSettings,
                mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity,
                couplingJamNutQuantity, insulationSpecification, systemAbbreviation, linkedModel, rotation, clamps, clampType) {
            Rods = rods;
            Trapezes = trapezes; 
            Strut = strut;
            MepGroupSettings = mepGroupSettings;     
        }
        /// <summary>
        /// Gets new trapeze settings with default properties (first 2 rods).
        /// </summary>
        /// <returns>Returns new TrapezeHangerSettings instance.</returns>
        public static TrapezeHangerSettings GetDefault() => GetDefault(TrapezeHangerTierTypes.Strut);

        /// <summary>
        /// Builds two equal rods with a welded beam attachment and no beam clamps, plus one tier of
        /// the requested type from TrapezeModel.GetDefault.
        /// </summary>
        public static TrapezeHangerSettings GetDefault(TrapezeHangerTierTypes tierType) {
            // Diameter, depth and shift are parsed from fractional foot-inch text into Length
            // values.
            var diameter = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            var depth = new Length("1\"", LengthUnits.FractionalFootInches).Value;
            var shift = new Length("0' 2\"", LengthUnits.FractionalFootInches).Value;
            // Rod 2 gets center minus the rod diameter in the argument position where rod 1 gets
            // 0.
            var center = 2d;
            var strutHeight = 0d;
            var combineRodsToAnchor = false;
            var sideBeamAttachment = SideTopClampAttachment.None;
            var centerBeamAttachment = BeamTypes.None;
            int threadedRodHeight = 0;
            int minimalVerticalStructuralClearance = 0;

            // Hardware and coupling jam nut quantities are passed as default (0), the strut offset
            // comes from ROD_DUCT_DISTANCE, and one empty placement condition is included.
            return new TrapezeHangerSettings(
                "0.0.16", new List<TrapezeRodModel> {
                        new TrapezeRodModel(string.Format(Constants.Rods.NAME_PATTERN, 1), false,
                            1, false, diameter, "07542-PWR",
                            depth, 0, shift, 0, 1, true, "Welded Beam Attachment", "", strutHeight,
                            combineRodsToAnchor, sideBeamAttachment, centerBeamAttachment, threadedRodHeight, minimalVerticalStructuralClearance),
                        new TrapezeRodModel(string.Format(Constants.Rods.NAME_PATTERN, 2), false,
                            1, false, diameter, "07542-PWR",
                            depth, center - diameter, shift, 0, 1, true, "Welded Beam Attachment", "", strutHeight,
                            combineRodsToAnchor, sideBeamAttachment, centerBeamAttachment, threadedRodHeight, minimalVerticalStructuralClearance)
                    }, new List<TrapezeModel> {
                        TrapezeModel.GetDefault(tierType)
                }, string.Empty, true,
                new RodAttachmentSettings(RodAttachment.NEAREST_STRUCTURE, Constants.AUTO), new List<string>(),
                false, Constants.Geometry.ROD_DUCT_DISTANCE, SpacingAndOffsets.Default, new List<HangerSettingsConditions> { new HangerSettingsConditions() },
                default, default, new InsulationSpecification(), new MepGroupSettings(), string.Empty, null,
                HangerFittingRotation.NONE, new List<ClampModel>(), PipeClampTypes.None);
        }
        /// <summary>
        /// Refreshes positions of rods horizontal shifts.
        /// </summary>
        public void RefreshRodsShifts() {
            // Only middle rods are clamped, so lists of two or fewer rods are left unchanged; Rods
            // must not be null.
            if(Rods.Count > 2) {
                for(int i = 1; i < Rods.Count - 1; i++) {
                    var rod = Rods[i];
                    // Keeps a middle rod from going past the right rod's shift: with right shift
                    // 2.0, a 0.05 rod at 2.1 is moved to 1.95.
                    if(rod.Shift > RightRod.Shift - rod.Diameter)
                        rod.Shift = RightRod.Shift - rod.Diameter;
                }
            }
        }
        /// <summary>
        /// Refreshes diameters of rods depending by their systems and cables.
        /// </summary>
        public virtual void RefreshRodsDiameters() {            
            // Each rod refreshes its own diameter; a null rod list is skipped.
            Rods?.ForEach(rod => rod.RefreshRodDiameter());            
        }        
        /// <summary>
        /// Refreshes rod hardware quantity depending on tiers and rods.
        /// </summary>
        public override void RefreshHardwareQuantity() {
            // The global settings are read anew on every call, so a change to the top nut and
            // washer option takes effect on the next refresh.
            var settings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var includeTopNutAndWasher = settings.HardwareSettings.TrapezeTopNutAndWasher;
            var quantityPerConnection = Constants.HARDWARE_QUANTITY_PER_CONNECTION;
            var quantity = 0;
            Trapezes.ForEach((tier, index) => {
                // With per-connection quantity q, 2 tiers, tier RodCover 2 and rods with TierCover
                // 2 and 1: tier 0 needs cover 2, so one rod is short and it gives 2q - q = q,
                // while tier 1 needs cover 1 and gives 2q.
                var quantityPerTier = tier.RodCover * quantityPerConnection;
                foreach(var rod in Rods) {
                    // The needed cover falls as the index rises (Count for the first tier, 1 for
                    // the last), and each rod below it removes one connection's hardware.
                    if(rod.TierCover < Trapezes.Count - index)
                        quantityPerTier -= quantityPerConnection;                    
                }                
                // Integer division, so an odd count on a strut tier is rounded down when top nuts
                // and washers are excluded.
                if(tier.Type == TrapezeHangerTierTypes.Strut && !includeTopNutAndWasher)
                    quantityPerTier /= 2;
                quantity += quantityPerTier;
            });
            HardwareQuantity = quantity;
        }
        /// <summary>
        /// Refreshes coupling jam nuts quantity of rods.
        /// </summary>
        public override void RefreshCouplingJamNutsQuantity() {
            // Adds up the base calculation for each rod; a null rod list gives 0.
            CouplingJamNutQuantity = Rods?.Sum(rod => GetCouplingJamNutsQuantity(rod)) ?? 0;
        }

        /// <summary>
        /// The old settings must also be a trapeze hanger, or an ArgumentException is thrown once
        /// the base processing has run.
        /// </summary>
        public override void ProcessVariesParameters(HangerSettings oldHangerSettings) {
            base.ProcessVariesParameters(oldHangerSettings);
            if (!(oldHangerSettings is TrapezeHangerSettings oldTrapezeHangerSettings))
                throw new ArgumentException("Not valid type of settings");
            ProcessGroupingRulesVariesParameters(oldTrapezeHangerSettings);
            MepGroupSettings = oldTrapezeHangerSettings.MepGroupSettings;
            Clamps.Clear();
            Clamps.AddRange(oldTrapezeHangerSettings.Clamps);
            ClampType = oldTrapezeHangerSettings.ClampType;
            InsulationInsert = oldTrapezeHangerSettings.InsulationInsert;
            InsulationInserts = oldTrapezeHangerSettings.InsulationInserts;
            // Rods are paired by name; a rod with no old counterpart receives null.
            Rods.ForEach(rod => rod.ProcessVariesParameters(oldTrapezeHangerSettings.Rods
                .FirstOrDefault(r => r.Name.Equals(rod.Name))));
            List<TrapezeModel> processTiers = new List<TrapezeModel>();
            foreach(var newTier in Trapezes) {
                // A new tier is matched to the old tier named in its split info, so split tiers
                // find the tier they were split from.
                var oldTier = oldTrapezeHangerSettings.Trapezes.FirstOrDefault(tier => tier.TierName.Equals(newTier.TierSplitInfo.SplitTier));
                if(oldTier != null) {
                    // A split tier takes only a copy of the source tier's MEP ids; other tiers
                    // take all of the old tier's varies values.
                    if (!newTier.TierSplitInfo.IsSplit)
                        newTier.ProcessVariesParameters(oldTier);
                    else
                        newTier.MepIds = oldTier.MepIds.ToList();
                    // A combined tier's MEP ids become the distinct union of the ids of all old
                    // tiers it combines, with null id lists counted as empty.
                    if(newTier.TierCombineInfo.IsCombined) {
                        newTier.MepIds = oldTrapezeHangerSettings.Trapezes.Where(t => newTier.TierCombineInfo.CombinedTiers.Contains(t.TierName)).SelectMany(t => t.MepIds ?? new List<string>()).Distinct().ToList();
                    }
                    // Only new tiers that found an old tier are kept; the others are dropped when
                    // Trapezes is replaced below.
                    processTiers.Add(newTier);
                }
            }
            Trapezes = processTiers;
        }
        /// <summary>
        /// Clears galrinix snapping and keeps only the tier with the lowest offset.
        /// </summary>
        /// <param name="offset">Offset for clearing.</param>    
        public override void ClearGalrinixSnapping(double offset) {
            base.ClearGalrinixSnapping(offset);
            // First throws when there are no tiers, so at least one tier is needed; ties on offset
            // keep the earlier tier, because OrderBy is stable.
            Trapezes = new List<TrapezeModel> { Trapezes.OrderBy(t => t.Offset)?.First() } ;
        }
        /// <summary>
        /// Builds a fresh instance with cloned rods, tiers, rule, conditions, insulation
        /// specification, group settings and deep-cloned clamps; null conditions become an empty
        /// list.
        /// </summary>
        public override HangerSettings Clone() {
            string version = Version;
            List<TrapezeRodModel> rods = Rods.Select(r => r.Clone() as TrapezeRodModel).ToList();
            List<TrapezeModel> trapezes = Trapezes.Select(t => t.Clone()).ToList();
            string level = Level;
            bool? includeInsulation = IncludeInsulation;
            RodAttachmentSettings rodAttachmentSettings = RodAttachmentSettings;
            List<string> mepIds = MepIds.ToList();
            bool snappingRequireUpdate = SnappingRequireUpdate;
            double strut = Strut;
            DirectHangerPlacementRuleModel rule = Rule?.Clone();
            SpacingAndOffsets spacingAndOffsets = SpacingAndOffsets?.CloneNecessary();
            List<HangerSettingsConditions> conditions = Conditions?.Select(c => c.Clone()).ToList() ?? new List<HangerSettingsConditions>();
            int hardwareQuantity = HardwareQuantity;
            int couplingJamNutQuantity = CouplingJamNutQuantity;
            InsulationSpecification insulationSpecification = InsulationSpecification.Clone();
            MepGroupSettings mepGroupSettings = this.MepGroupSettings.Clone();
            string systemAbbreviation = SystemAbbreviation;
            string linkedModel = LinkedModel;
            HangerFittingRotation rotation = Rotation;
            List<ClampModel> clamps = Clamps.Select(x => x.DeepClone()).ToList();
            PipeClampTypes clampType = ClampType; 
            InsulationInsertsTypes insulationInsert = InsulationInsert;

            // Values the constructors don't take (field points, extra-hanger flag, multi-trade
            // flag, type and insulation inserts) are set through the object initializer.
            TrapezeHangerSettings trapezeHangerSettings = new TrapezeHangerSettings(version, rods, trapezes, level, includeInsulation, 
                rodAttachmentSettings, mepIds, snappingRequireUpdate, strut, rule, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity,
                insulationSpecification, mepGroupSettings, systemAbbreviation, linkedModel, rotation, clamps, clampType, insulationInsert) {
                    FieldPoints = FieldPoints?.Select(p => p.Clone())?.ToList(),
                    IsExtraHanger = IsExtraHanger,
                    IsMultiTrade = IsMultiTrade,
                    Type = Type,
                    InsulationInserts = InsulationInserts?.Select(p => p.Clone())?.ToList(),
                };
            return trapezeHangerSettings;
        }

        /// <summary>
        /// Returns false straight away when the other settings are not a trapeze hanger.
        /// </summary>
        public override bool HasEqualDimensions(HangerSettings hangerSettingsToCompare) {
            if (!(hangerSettingsToCompare is TrapezeHangerSettings trapezseHangerSettingsToCompare))
                return false;
            // Rods are paired by name and clamps by ID, and each item gets null when the other
            // side has no match; items only in the other settings are not checked, and empty lists
            // count as equal.
            return Rods.All(rod => rod.HasEqualDimensions(trapezseHangerSettingsToCompare.Rods
                .FirstOrDefault(r => r.Name.Equals(rod.Name)))) && Clamps.All(clamp => clamp.HasEqualDimensions(trapezseHangerSettingsToCompare.Clamps
                .FirstOrDefault(x => x.ID == clamp.ID)));
        }

        /// <summary>
        /// Unlike HasEqualDimensions, rods and tiers are compared by position, so the same rods in
        /// a different order do not match.
        /// </summary>
        public override bool HasSameStructure(HangerSettings otherSettings) {
            TrapezeHangerSettings otherTrapezeSettings = null;
            if (base.HasSameStructure(otherSettings)) {
                otherTrapezeSettings = otherSettings as TrapezeHangerSettings;
            }
            // The other object is only used when the base structure matches, and the rod and tier
            // counts must also be equal.
            if (otherTrapezeSettings != null
                && Rods.Count == otherTrapezeSettings.Rods.Count
                && Trapezes.Count == otherTrapezeSettings.Trapezes.Count) {
                for (int i = 0; i < Rods.Count; i++) {
                    if (!Rods[i].HasSameStructure(otherTrapezeSettings.Rods[i])) {
                        return false;
                    }
                }
                for (int i = 0; i < Trapezes.Count; i++) {
                    if (!Trapezes[i].HasSameStructure(otherTrapezeSettings.Trapezes[i])) {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Refreshes some default settings with passed condition.
        /// </summary>
        /// <param name="condition">A condition.</param>
        public void UpdateByCondition(HangerPlacementRulesCondition condition) {
            // Each rod is set to cover every tier and takes the condition's hardware, beam
            // attachments, diameter and anchor.
            Rods.ForEach(rod => {
                rod.TierCover = Trapezes.Count;
                SetConditionToRod(rod, condition);
            });
            // Only the outer rods receive the strut offset; with one rod both lines set the same
            // object.
            LeftRod.Strut = Strut;
            RightRod.Strut = Strut;
            // The condition's insert list is assigned as is, not copied.
            ClampType = condition.PipeClampType;
            InsulationInserts = condition.InsulationInserts;
        }
        /// <summary>
        /// Checks mep condition value equality by hanger model.
        /// </summary>
        /// <param name="condition">Condition for checking.</param>
        /// <returns><see cref="true"/> if condition is not null, in different case returns false.</returns>
        public override bool HasCorrectCondition(HangerSettingsConditions condition) {
            // A null condition is accepted as matching.
            if (condition == null)
                return true;
            // Descriptions of all tier types, used to accept any tier-type pairing for duct
            // hangers.
            var tierTypesNames = EnumExtensions.GetDescriptionsList(new List<Type> { typeof(TrapezeHangerTierTypes) });
            var isDuctHanger = IsDuctHanger;
            // Hanger type, spacing and strut are only checked for duct hangers; clamp type, every
            // tier's washer and each rod's diameter, anchor and beam attachments are always
            // checked, and a rod check passes when its override flag is set.
            return (!isDuctHanger 
                    || condition.HangerType.Equals(ClassHangerType)
                    || (tierTypesNames.Contains(ClassHangerType) && tierTypesNames.Contains(condition.HangerType)))
                && (condition.SpacingAndOffsets.HasSameSpaingAndOffsets(SpacingAndOffsets) || !isDuctHanger)
                && (Strut.IsAlmostEqualTo(condition.RodOffset) || !isDuctHanger)
                && ClampType == condition.ClampType
                && Trapezes.All(tier => tier.HangerWasher.Equals(condition.HangerWasher))
                && Rods.All(rod => (rod.Diameter.IsAlmostEqualTo(condition.RodDiameter)
                                    || rod.IsDiameterOverridden == true)
                             && (rod.Anchor == condition.TopHardwareDescription
                                || rod.IsAnchorOverridden == true)
                             && (rod.Diameter.IsAlmostEqualTo(condition.RodDiameter)
                                    || rod.IsDiameterOverridden == true)
                && (rod.CenterBeamAttachment == condition.CenterBeamAttachment
                || rod.IsCenterBeamClampOverriden == true)
                && (rod.SideBeamAttachment == condition.SideBeamAttachment
                || rod.IsSideBeamClampOverriden == true));

        }
        /// <summary>
        /// Apply condition parameters to instance (Hanger, rods, tiers).
        /// </summary>
        /// <param name="condition">A condition for applying.</param>
        public override void ApplyConditionParameters(HangerSettingsConditions condition) {
            // The base applies shared values first; the rods are then updated unless an override
            // flag protects a field.
            base.ApplyConditionParameters(condition);
            Rods.ForEach(rod => {
                // The anchor is nested in the diameter check: an overridden diameter also keeps
                // the anchor and top hardware.
                if (rod.IsDiameterOverridden == false) {
                    rod.Diameter = condition.RodDiameter;
                    // The anchor is picked for the new diameter, then the top hardware is found
                    // from that anchor, so the two lines must run in this order.
                    if (rod.IsAnchorOverridden == false) {
                        rod.Anchor = HangerViewModelUtils.GetAvaliablePrimaryAnchor(condition, WireRodTypes.ROD, 
                            rod.Diameter, "");
                        rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rod.Anchor);
                    }
                }
                // Beam attachments follow their own override flags, apart from the diameter.
                if(rod.IsSideBeamClampOverriden == false) {
                    rod.SideBeamAttachment = condition.SideBeamAttachment;
                }
                if (rod.IsCenterBeamClampOverriden == false) {
                    rod.CenterBeamAttachment = condition.CenterBeamAttachment;
                }
            });
        }

        /// <summary>
        /// The base builds the new settings; for a trapeze, rods are copied over before the
        /// condition is applied.
        /// </summary>
        public override HangerSettings GenerateNewSettingsByCondition(HangerSettingsConditions condition) { 
            HangerSettings newHangerByCondition = base.GenerateNewSettingsByCondition(condition);
            if(newHangerByCondition is TrapezeHangerSettings newTrapezeSettings) {
                // Cloning first lets ApplyConditionParameters change the copies and still respect
                // this hanger's override flags.
                newTrapezeSettings.Rods = Rods.Select(r => r.Clone() as TrapezeRodModel).ToList();
                newTrapezeSettings.ApplyConditionParameters(condition);
                newTrapezeSettings.IncludeInsulation = IncludeInsulation;
            }
            return newHangerByCondition;
        }

        /// <summary>
        /// The first insert whose range holds the size wins, so list order decides overlaps; no
        /// match gives None.
        /// </summary>
        public InsulationInsertsTypes GetInsulationInsert(Length mepSize) {
            var insert = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            if(insert == null)
                return InsulationInsertsTypes.None;
            return insert.Type;
        }
        /// <summary>
        /// Same search for a plain number.
        /// </summary>
        public InsulationInsertsTypes GetInsulationInsert(double mepSize) {
            var insert = InsulationInserts.FirstOrDefault(i => i.WithinRange(mepSize));
            if(insert == null)
                return InsulationInsertsTypes.None;
            return insert.Type;
        }
        /// <summary>
        /// Starts from all rod sizes; a strong-back tier keeps only the sizes that the strong-back
        /// specification also lists.
        /// </summary>
        internal static List<Length> GetPossibleRodSizes(TrapezeHangerTierTypes hangerTierType) {
            var sizes = HangerModelUtils.GetPossibleRodSizes();
            if(TrapezeHangerTierTypes.StrongBack == hangerTierType) {
                var strongBackRods = StrongBackChannelAssemblySpecifications.GetPossibleStrongBackRodSizes();
                sizes.RemoveAll(diameter => !strongBackRods.Contains(diameter));
            }
            return sizes;
        }
        /// <summary>
        /// Square is the only washer style offered.
        /// </summary>
        internal static List<WasherTypes> GetPossibleWasherStyles() => new List<WasherTypes> { WasherTypes.Square };
        /// <summary>
        /// Gets possible insulation insert types.
        /// </summary>
        /// <returns>Returns list of insulation insert types.</returns>
        internal static List<InsulationInsertsTypes> GetPossibleInsulationInserts() {
            // All insert types in numeric order, leaving out the one with the lowest number.
            return Enum.GetValues(typeof(InsulationInsertsTypes))
                .Cast<InsulationInsertsTypes>().OrderBy(e => (int)e).Skip(1).ToList();
        }
        /// <summary>
        /// Gets correct condition for settings depending by Mep sizes and conditions.
        /// </summary>
        /// <param name="mepSizes">A list of received mep sizes.</param>
        /// <returns>A HangerPlacement condition instance.</returns>
        internal override HangerSettingsConditions GetCorrectCondition(List<MepSize> mepSizes) {
            // Null or empty sizes give no condition.
            if (mepSizes.IsNullOrEmpty())
                return null;
            // The first condition's size type decides how the sizes are ranked; without
            // conditions, width is used.
            var sizeType = Conditions?.FirstOrDefault()?.SizeType ?? SizeType.WIDTH;
            // In sum mode this holds the largest width plus height. For widths 10 and 12 with
            // heights 8 and 4, width mode gives 12 (second size) and sum mode gives 18 (first
            // size).
            var maxWidth = sizeType == SizeType.WIDTH
                ? mepSizes.Select(m => m.Width).Max()
                : mepSizes.Select(m => m.Width + m.Height).Max();
            // The first size that reaches the maximum is taken; exact equality is used for widths
            // and a tolerance for sums.
            var mepSize = sizeType == SizeType.WIDTH
                ? mepSizes.FirstOrDefault(m => m.Width == maxWidth)
                : mepSizes.FirstOrDefault(m => (m.Width + m.Height).IsAlmostEqualTo(maxWidth));
            var conditionCandidate = Conditions.FirstOrDefault();
            // Only used when the first condition is for rectangular ducts and a rule exists; here
            // only widths are compared.
            if (conditionCandidate != null && conditionCandidate.DuctShapeType == DuctShapeTypes.RECTANGULAR && Rule != null) {
                // When the run count is at or below the rule's minimum, a single-hanger condition
                // covering the widest size is chosen.
                if(Rule.MinNumberOfRun >= mepSizes.Count) {
                    return Conditions.FirstOrDefault(c => HangerModelUtils.IsSingleHangerType(c.HangerType) 
                        && mepSize.Width.IsGreaterThanEqualTo(c.MepSizeMin) && mepSize.Width.IsLessThanEqualTo(c.MepSizeMax));
                } else {
                    // Otherwise the condition's width range must cover every size.
                    return Conditions.FirstOrDefault(cond => mepSizes.All(size => size.Width.IsGreaterThanEqualTo(cond.MepSizeMin) && size.Width.IsLessThanEqualTo(cond.MepSizeMax)));
                }
            }
            // Each condition is checked with its own size type against the largest size.
            return Conditions.FirstOrDefault(cond => cond.SizeType == SizeType.WIDTH 
            ? mepSize.Width.IsGreaterThanEqualTo(cond.MepSizeMin) && mepSize.Width.IsLessThanEqualTo(cond.MepSizeMax) 
            : (mepSize.Width + mepSize.Height).IsGreaterThanEqualTo(cond.MepSizeMin) && (mepSize.Width + mepSize.Height).IsLessThanEqualTo(cond.MepSizeMax));            
        }
        /// <summary>
        /// Also sets the original top hardware, so it matches the condition's hardware.
        /// </summary>
        private static void SetConditionToRod(RodModel rod, HangerPlacementRulesCondition condition) {
            rod.RodTopHardware = condition.RodTopHardware;            
            rod.SideBeamAttachment = condition.SideBeamClamp;
            rod.CenterBeamAttachment = condition.CenterBeamClamp;
            rod.OriginalRodTopHardware = condition.RodTopHardware;
            // The condition's rod size is converted to decimal feet before it is stored as the
            // diameter.
            rod.Diameter = condition.RodSize[LengthUnits.DecimalFeet];
            rod.Anchor = condition.TopHardwareDescription ?? string.Empty;
        }
        /// <summary>
        /// Does nothing when the current rule is null or has no maximum vertical offset.
        /// </summary>
        private void ProcessGroupingRulesVariesParameters(TrapezeHangerSettings oldTrapezeHangerSettings) { 
            var offset = Rule?.MaxVerticalOffset;
            // When the new rule has a MaxVerticalOffset, the old rule, when present, is taken over. The new
            // offset is then written back unless it holds the varies value, so an explicit offset
            // is kept and a varying one is inherited.
            if(offset != null) {
                // The old rule is cloned, so all of its other fields carry over; if there is no
                // old rule, the current rule is kept.
                Rule = oldTrapezeHangerSettings.Rule?.Clone() ?? Rule;
                if(offset.Value != Constants.VARIES_VALUE) {
                    Rule.MaxVerticalOffset = offset;
                }
            }
        }
    }
}
