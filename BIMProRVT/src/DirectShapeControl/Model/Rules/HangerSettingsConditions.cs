/*
 * Describes one hanger settings condition in two parts. The first part is a match filter: a
 * condition type with its fabrication or system sub-condition, an MEP size range read along
 * SizeType, and a duct shape. The second part is the hanger setup to apply: hanger type, spacing
 * and offsets, tier channel size, clamp, rod, insulation and beam attachments. Newtonsoft
 * serializes the properties, and most of them skip null values. Clone produces a copy, calling
 * Clone on the fabrication condition, system condition and tier size. IsInvalid reports a
 * condition that lacks the data it needs.
 */
using DirectShapeControl.Model.Enums;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using Newtonsoft.Json;
using Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace DirectShapeControl.Model.Rules
{
    public class HangerSettingsConditions
    {
        [Obsolete]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double ChannelDepth { get; set; }
        public SettingsConditionType ConditionType { get; set; }
        public double MepSizeMin { get; set; }
        public double MepSizeMax { get; set; }
        /// <summary>
        /// DefaultValue together with DefaultValueHandling.Populate makes Newtonsoft set WIDTH when
        /// the JSON has no SizeType. Without it the enum's zero value would be used.
        /// </summary>
        [DefaultValue(SizeType.WIDTH)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Populate, NullValueHandling = NullValueHandling.Ignore)]
        public SizeType SizeType { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DuctShapeType DuctShapeType { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public PipeClampTypes ClampType { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double RodDiameter { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public InsulationInsertsTypes InsulationInsert { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public double RodOffset { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string TopHardwareDescription { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public WireSecondaryAnchorTypes SecondaryAnchorType { get; set; }

        /// <summary>
        /// The fabrication condition, system condition and tier size get their own Clone. The
        /// remaining members are assigned directly from this instance.
        /// </summary>
        public HangerSettingsConditions Clone()
        {
            return new HangerSettingsConditions()
            {
                ConditionType = this.ConditionType,
                FabricationCondition = this.FabricationCondition.Clone(),
                SystemCondition = this.SystemCondition.Clone(),
                MepSizeMin = this.MepSizeMin,
                MepSizeMax = this.MepSizeMax,
                SizeType = this.SizeType,
                DuctShapeType = this.DuctShapeType,
                HangerType = this.HangerType,
                SpacingAndOffsets = this.SpacingAndOffsets,
                TierSize = TierSize.Clone(),
                ClampType = this.ClampType,
                RodDiameter = this.RodDiameter,
                HangerWasher = this.HangerWasher,
                IncludeInsulation = this.IncludeInsulation,
                InsulationInsert = this.InsulationInsert,
                RodOffset = this.RodOffset,
                Rule = this.Rule,
                TopHardwareDescription = this.TopHardwareDescription,
                SecondaryAnchorType = this.SecondaryAnchorType,
                SideBeamAttachment = this.SideBeamAttachment,
                CenterBeamAttachment = this.CenterBeamAttachment
            };
        }

        /// <summary>
        /// Checks three things. A fabrication condition needs at least one service and at least one
        /// material. Every condition type also needs both size bounds to differ from zero.
        /// </summary>
        internal bool IsInvalid()
        {
            if (ConditionType == SettingsConditionType.Fabrication)
            {
                if (FabricationCondition.Services.Count == 0 || FabricationCondition.Materials.Count == 0)
                    return true;
            }

            // A bound within IsAlmostEqualTo's tolerance of zero counts as unset. For example,
            // MepSizeMin 0 with MepSizeMax 12 is invalid, and MepSizeMin 2 with MepSizeMax 12
            // passes this check.
            return MepSizeMin.IsAlmostEqualTo(0) || MepSizeMax.IsAlmostEqualTo(0);
        }


        /// <summary>
        /// Created up front so that IsInvalid and Clone can dereference FabricationCondition and
        /// SystemCondition on a freshly built instance.
        /// </summary>
        public HangerSettingsFabricationCondition FabricationCondition { get; set; } = new HangerSettingsFabricationCondition();

        public HangerSettingsSystemCondition SystemCondition { get; set; } = new HangerSettingsSystemCondition();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string HangerType { get; set; } = string.Empty;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public SpacingAndOffsets SpacingAndOffsets { get; set; } = new SpacingAndOffsets();

        /// <summary>
        /// Clone calls TierSize.Clone, so this default keeps it non-null on new instances.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ChannelSize TierSize { get; set; } = new ChannelSize();

        ///<summary>
        /// Save configuration setting for a hanger washer.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string HangerWasher { get; set; } = string.Empty;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool IncludeInsulation { get; set; } = true;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, InsulationInsertsTypes> InsulationInserts { get; set; } = new Dictionary<string, InsulationInsertsTypes>();

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DirectHangerPlacementRuleModel Rule { get; set; } = new DirectHangerPlacementRuleModel();

        /// <summary>
        /// A new condition defaults to Clamp for side-beam attachment and Weld for center-beam
        /// attachment.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware SideBeamAttachment { get; set; } = RodTopHardware.Clamp;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public RodTopHardware CenterBeamAttachment { get; set; } = RodTopHardware.Weld;
    }
}
