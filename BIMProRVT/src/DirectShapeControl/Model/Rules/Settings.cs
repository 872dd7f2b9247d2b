/*
 * Json.NET-serialized settings for offsets, hanger spacing, hanger placement and per-tier strut
 * attachment. PlaceHangers_Settings starts with balanced end spacing, straight-run placement and a
 * new TierStrutAttachmentSettings, which defaults tiers one to five to top of strut.
 * OffsetsOptions is the only class here with a Clone method.
 */
using System.Collections.Generic;
using DirectShapeControl.Model.Enums;
using HangerWorksPro.Settings;
using Newtonsoft.Json;
using Rules;

namespace DirectShapeControl.Model.Rules
{
    public class OffsetsOptions
    {
        public OffsetSelectionType OffsetSelectionType { get; set; }

        public FittingTypes FittingType_CrossJunctionTap { get; set; }
        public ElbowCapGroupTypes ElbowCap_GroupType { get; set; }
        public FittingTypes FittingType_TransitionUnion { get; set; }
        public FittingTypes FittingType_Other { get; set; }
        public FittingTypes FittingType_Joints { get; set; }
        /// <summary>
        /// For this member and the three below, Ignore makes Json.NET skip a JSON null on read
        /// instead of assigning it, and omit the member on write when its value is null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FittingTypes FittingType_Tap { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FittingTypes FittingType_UnionWeldCoupling { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public FittingTypes FittingType_Equipment { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int MinNumberOfRun { get; set; }

        /// <summary>
        /// Leaves every property at its default value.
        /// </summary>
        public OffsetsOptions()
        {
        }

        public OffsetsOptions(OffsetSelectionType offsetSelectionType)
        {
            OffsetSelectionType = offsetSelectionType;
        }

        public OffsetsOptions Clone()
        {
            // Sets OffsetSelectionType through the constructor and again in the initializer, with
            // the same value, then assigns each of the ten properties to the new instance.
            return new OffsetsOptions(OffsetSelectionType)
            {
                OffsetSelectionType = OffsetSelectionType,
                FittingType_CrossJunctionTap = FittingType_CrossJunctionTap,
                ElbowCap_GroupType = ElbowCap_GroupType,
                FittingType_TransitionUnion = FittingType_TransitionUnion,
                FittingType_Other = FittingType_Other,
                FittingType_Joints = FittingType_Joints,
                FittingType_Tap = FittingType_Tap,
                FittingType_UnionWeldCoupling = FittingType_UnionWeldCoupling,
                FittingType_Equipment = FittingType_Equipment,
                MinNumberOfRun = MinNumberOfRun
            };
        }
    }

    public class EditHangerSpacing_Settings
    {
        public SpacingOptions SpacingOptions { get; set; }
    }

    public class PlaceHangers_Settings
    {
        public SpacingOptions SpacingOptions { get; set; } = SpacingOptions.BalancedEndSpacing;
        public PlacementMethods RunMode { get; set; } = PlacementMethods.StraightRun;
        /// <summary>
        /// Has no initializer, so it stays null until assigned.
        /// </summary>
        public HangerRuleAssignment CurrentHangerType { get; set; }
        public TierStrutAttachmentSettings TierStrutAttachmentSettings { get; set; } =
            new TierStrutAttachmentSettings();
    }

    public class TierStrutAttachmentOption
    {
        public int TierNumber { get; set; }
        public StrutAttachmentOptions StrutAttachmentOption { get; set; }

        /// <summary>
        /// The index is stored as TierNumber. The defaults below number tiers from 1, not 0.
        /// </summary>
        public TierStrutAttachmentOption(int index, StrutAttachmentOptions strutAttachmentOption)
        {
            TierNumber = index;
            StrutAttachmentOption = strutAttachmentOption;
        }
    }

    public class TierStrutAttachmentSettings
    {
        public bool IsCustom { get; set; }
        public StrutAttachmentOptions StrutAttachmentOption { get; set; } = StrutAttachmentOptions.TopOfStrut;
        /// <summary>
        /// Replace makes Json.NET assign a fresh list on read instead of adding saved entries to
        /// the five defaults. Without it, a saved list of five tiers would load as ten.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<TierStrutAttachmentOption> TierStrutAttachmentOptions { get; set; } =
            new List<TierStrutAttachmentOption>
            {
                new TierStrutAttachmentOption(1, StrutAttachmentOptions.TopOfStrut),
                new TierStrutAttachmentOption(2, StrutAttachmentOptions.TopOfStrut),
                new TierStrutAttachmentOption(3, StrutAttachmentOptions.TopOfStrut),
                new TierStrutAttachmentOption(4, StrutAttachmentOptions.TopOfStrut),
                new TierStrutAttachmentOption(5, StrutAttachmentOptions.TopOfStrut)
            };
    }
}
