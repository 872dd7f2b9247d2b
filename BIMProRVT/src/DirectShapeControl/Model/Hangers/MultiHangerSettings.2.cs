/*
 * Base settings for hangers that carry several MEP runs on trapeze tiers, holding clamps, clamp
 * type, strut, placement rule, group settings and the tier list. The copy constructor shares the
 * clamp list, rule and group settings with its source but builds a new list of cloned trapezes.
 * ApplyConditionParameters copies strut, clamp type and rule from a condition and applies that
 * same condition's type, channel depth and washer to every tier. GetTrapezesOffsets turns the
 * per-tier offsets into running totals.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Rules;
using DirectShapeModel.Clamps;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.Hangers.Settings;
using Galrinix;
using BradeLia.Net.Extensions.Primitives;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Hangers
{
    public abstract class MultiHangerSettings : HangerSettings, IMultiHangerSettings, IClampsOwner
    {
        /// <summary>
        /// Trapezes is abstract, so this assignment goes through the derived class's setter.
        /// </summary>
        public MultiHangerSettings() { Trapezes = new List<TrapezeModel>(); }
        public MultiHangerSettings(string version, string level, bool? includeInsulation, RodAttachmentSettings rodAttachmentSettings, List<string> mepIds, bool snappingRequireUpdate,
            SpacingAndOffsets spacingAndOffsets, List<HangerSettingsConditions> conditions, int hardwareQuantity, int couplingJamNutQuantity,
            InsulationSpecification insulationSpecification, string systemAbbreviation, string linkedModel, HangerFittingRotation rotation, List<ClampModel> clamps, PipeClampTypes clampType) : base(version, level, includeInsulation, rodAttachmentSettings,
            mepIds, snappingRequireUpdate, spacingAndOffsets, conditions, hardwareQuantity, couplingJamNutQuantity, insulationSpecification,
            systemAbbreviation, linkedModel, rotation)
        {
            Clamps = clamps;
            ClampType = clampType;
        }
        /// <summary>
        /// Each trapeze is replaced by its Clone() in a new list, so adding or removing tiers on
        /// the copy leaves the source list unchanged.
        /// </summary>
        public MultiHangerSettings(MultiHangerSettings multiHangerSettings) : base(multiHangerSettings)
        {
            this.Clamps = multiHangerSettings.Clamps;
            this.ClampType = multiHangerSettings.ClampType;
            this.MepGroupSettings = multiHangerSettings.MepGroupSettings;
            this.Strut = multiHangerSettings.Strut;
            this.Trapezes = multiHangerSettings.Trapezes.Select(tm => tm.Clone()).ToList();
            this.Rule = multiHangerSettings.Rule;
        }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public virtual List<ClampModel> Clamps { get; } = new List<ClampModel>();
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PipeClampTypes ClampType { get; set; } = PipeClampTypes.UBolt;
        public abstract DirectHangerPlacementRuleModel Rule { get; set; }
        public abstract List<TrapezeModel> Trapezes { get; set; }
        public abstract double Strut { get; set; }
        public abstract MepGroupSettings MepGroupSettings { get; set; }
        /// <summary>
        /// Each value is the running sum of offsets up to and including that tier. Offsets 1.0 and
        /// 0.5 give 1.0 for the first tier and 1.5 for the second. Dictionary.Add throws
        /// ArgumentException on a repeated TierName.
        /// </summary>
        public Dictionary<string, double> GetTrapezesOffsets()
        {
            var total = 0.0;
            var result = new Dictionary<string, double>();
            foreach (var trapeze in Trapezes)
            {
                total += trapeze.Offset;
                result.Add(trapeze.TierName, total);
            }
            return result;
        }
        public override void ApplyConditionParameters(HangerSettingsConditions condition)
        {
            base.ApplyConditionParameters(condition);
            Strut = condition.RodOffset;
            ClampType = condition.ClampType;
            Rule = condition.Rule;
            Trapezes.ForEach(tier =>
            {
                // The tier type is the enum value whose description equals condition.HangerType.
                // When none matches, FirstOrDefault yields the enum's default value.
                tier.Type = EnumExtensions.GetEnumValues<TrapezeHangerTierTypes>().FirstOrDefault(tt => tt.GetDescription() == condition.HangerType);
                tier.ChannelDepth = condition.ChannelDepth;
                tier.HangerWasher = condition.HangerWasher;
            });
        }
    }
}
