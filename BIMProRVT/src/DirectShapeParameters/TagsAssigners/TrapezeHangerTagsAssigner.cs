/*
 * Writes a Revit DirectShape's tag parameters from trapeze hanger settings. The override Assign
 * passes only TrapezeHangerSettings on to the static Assign, which reads global and rounding
 * settings once. It then sets description, type and insulation, the per-tier support values, and
 * the per-rod values with hardware, then runs the base assignment, and sets the hanger name last.
 * Per-tier and per-rod parameters come back as arrays indexed by position, and parameters in slots
 * with no matching tier or rod are removed. Each group of loops runs through RunSafe with a
 * message that names the hanger's element id.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeModel.Hangers.Dimensions;
using DirectShapeModel.Hangers.Dimensions.Channels;
using DirectShapeRevitManagement.Settings;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Extensions;
using DirectShapeParameters.ParametersAssigners;
using DirectShapeControl.Extensions;

#endregion

namespace DirectShapeParameters.TagsAssigners
{
    /// <summary>
    /// Exported through MEF as IParametersAssigner, so it can be picked up from a composition
    /// container together with other assigners.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class TrapezeHangerTagsAssigner : ParametersAssigner
    {
        #region Class members

        #region Constructors

        /// <summary>
        /// Gets the type of hanger settings handled by this assigner
        /// </summary>
        public override Type SettingsType { get; set; } = typeof(TrapezeHangerSettings);

        #endregion

        #endregion

        #region Public members

        #region Methods

        /// <summary>
        /// Assigns values to hanger tags from settings
        /// </summary>
        /// <param name="settings">settings for hanger</param>
        public static void Assign(DirectShape directShape, TrapezeHangerSettings settings)
        {
            // Read once here and passed down to the rod step, where its rod coupler settings
            // decide how cut lengths are shown.
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            // Rounding rules come from the hanger's own document and are used for the overall span
            // and for rod lengths.
            var roundingConfig = RoundingSettings.GetSettings(directShape.Document);

            string description = settings.Description;

            // Any of these lookups may give null, which is why every write below uses the
            // null-conditional operator and skips missing parameters.
            var hangerTypeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Type);
            var hangerDescriptionParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Description);
            var insulationSpecificationParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Specification);
            var insulationThicknessParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Insulation_Thickness);
            var nameParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Name);

            hangerDescriptionParameter?.Set(description);
            hangerTypeParameter?.Set(settings.HangerVisualName);
            // Insulation name and thickness are both read from the same InsulationSpecification
            // object.
            insulationSpecificationParameter?.Set(settings.InsulationSpecification.Name);
            insulationThicknessParameter?.Set(settings.InsulationSpecification.Thickness);

            // Tier values are written before rod values; the rod step and the hardware step are
            // skipped when the hanger has fewer than two rods.
            SetTrapezeParameters(directShape, settings, roundingConfig);
            SetRodParameters(directShape, settings, roundingConfig, globalSettings);

            BaseParametersAssignment(directShape, settings, null);
            // The name is built and written only after every other parameter is set, inside its
            // own RunSafe, so a failure here is reported separately.
            new Action(() =>
            {
                string name = HangerNamesCreator.GetName(directShape, settings, null, false);
                nameParameter?.Set(name);
            }).RunSafe($"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for trapeze hanger " +
                                              $"{directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        /// <summary>
        /// Settings of any other hanger type are ignored without error, so no parameter is changed
        /// for them.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is TrapezeHangerSettings trapezeHanger)
                Assign(directShape, trapezeHanger);
        }

        /// <summary>
        /// Rounds RodOverallSpan with the strut rounding rule and hands the tiers, rods and clamps
        /// to the private overload, where the rounded span sets both the span parameter and every
        /// tier's support length.
        /// </summary>
        public static void SetTrapezeParameters(DirectShape directShape, TrapezeHangerSettings settings, RoundingConfiguration roundingConfig)
        {
            var trapezes = settings.Trapezes.ToArray();
            var rods = settings.Rods.ToArray();
            var clamps = settings.Clamps.ToArray();

            var rodOverallSpan = RoundingUtils.GetStrutRoundedLength(roundingConfig, settings.RodOverallSpan);

            SetTrapezeParameters(directShape, trapezes, rods, settings.Clamps, rodOverallSpan);
        }
        /// <summary>
        /// Only hangers with at least two rods get rod and hardware parameters; with zero or one
        /// rod this returns before either is written.
        /// </summary>
        public static void SetRodParameters(DirectShape directShape, TrapezeHangerSettings settings,
            RoundingConfiguration roundingConfig, GlobalHangerSettings globalSettings)
        {
            var rods = settings.Rods.ToArray();

            if (rods == null || rods.Length < 2)
                return;

            SetRodParameters(directShape, settings.Rods, settings.Trapezes, roundingConfig, globalSettings);
            SetHardwareMultiHangerParameters(directShape, settings);
        }

        /// <summary>
        /// Builds one hardware text from the first rod's diameter, formatted as a length, and the
        /// first tier's nut and washer, joined as "&lt;diameter&gt; &lt;nut&gt; &amp;
        /// &lt;washer&gt;". Within this file it runs only after the two-rod check, so a first rod
        /// exists there.
        /// </summary>
        public static void SetHardwareMultiHangerParameters(DirectShape directShape, TrapezeHangerSettings settings)
        { 
            var hangerHardwareQuantityParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hangerHardwareParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Hardware);

            hangerHardwareQuantityParameter?.Set(settings.HardwareQuantity);

            var trapeze = settings.Trapezes.FirstOrDefault();
            var rod = settings.Rods.FirstOrDefault();

            string hardware = $"{ParameterUtils.GetLength(rod.Diameter)} {trapeze.HangerNut} & {trapeze.HangerWasher}";
            hangerHardwareParameter?.Set(hardware);
        }

        #endregion

        #endregion

        #region Internal members

        #region Methods

        /// <summary>
        /// Gives the clear distance for a tier. With a positive Offset it is Offset minus the
        /// tier's own channel depth, e.g. 12 - 1.625 = 10.375. Otherwise it is the last rod's
        /// length minus the sum of all positive tier offsets, the last tier's channel depth and the
        /// last rod's bottom offset. For example, with rod length 48, offsets 0, 12 and 10 (sum
        /// 22), depth 1.625 and OffsetBot 2, the result is 48 - 25.625 = 22.375. It returns 0 when
        /// the rods or tiers are empty.
        /// </summary>
        private static double GetTierDistance(TrapezeModel trapeze, TrapezeModel[] trapezes, TrapezeRodModel[] rods)
        {
            double tierDistance = 0;

            if (trapeze.Offset > 0)
                tierDistance = trapeze.Offset - trapeze.TierSize.ChannelDepth;
            else
            {
                var lastRod = rods.LastOrDefault();
                var lastTier = trapezes.LastOrDefault();

                if (lastRod != null && lastTier != null)
                {
                    double tiersOffset = trapezes.Where(t => t.Offset > 0).Sum(t => t.Offset);
                    tierDistance = lastRod.Length - (tiersOffset + lastTier.TierSize.ChannelDepth + lastRod.OffsetBot);
                }
            }

            return tierDistance;
        }

        /// <summary>
        /// The tier loop runs once per slot in the support length parameters, and each other
        /// parameter array is read at the same index. Extension and elevation slots hold a pair:
        /// the first item is left or top, and the last is right or bottom.
        /// </summary>
        private static void SetTrapezeParameters(DirectShape directShape, TrapezeModel[] trapezes, TrapezeRodModel[] rods, List<DirectShapeModel.Clamps.ClampModel> clamps, double rodOverallSpan)
        {
            var rodOverallSpanParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Rod_Overall_Span);

            var supportExtensionParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Extension);
            var supportLengthParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Length);
            var supportOffsetParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Support_Offset);
            var supportClampParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.HangerSupportClamps);

            var tierDistanceParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Tier_Distance);
            var tierElevationParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Tier_Elevations);
            var tierSizeParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Tier_Size);
            var tierTypeParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hanger_Tier_Types);

            rodOverallSpanParameter?.SetLength(rodOverallSpan);

            new Action(() =>
            {
                for (int i = 0; i < supportLengthParameters.Length; i++)
                {
                    var trapeze = trapezes.ElementAtOrDefault(i);

                    var supportExtensionLeft = supportExtensionParameters.ElementAtOrDefault(i)?.FirstOrDefault();
                    var supportExtensionRight = supportExtensionParameters.ElementAtOrDefault(i)?.LastOrDefault();

                    var supportLengthParameter = supportLengthParameters.ElementAtOrDefault(i);
                    var supportOffsetParameter = supportOffsetParameters.ElementAtOrDefault(i);
                    var supportClampParameter = supportClampParameters.ElementAtOrDefault(i);

                    var tierDistanceParameter = tierDistanceParameters.ElementAtOrDefault(i);
                    var tierTopElevationParameter = tierElevationParameters.ElementAtOrDefault(i)?.FirstOrDefault();
                    var tierBotElevationParameter = tierElevationParameters.ElementAtOrDefault(i)?.LastOrDefault();

                    var tierSizeParameter = tierSizeParameters.ElementAtOrDefault(i);
                    var tierTypeParameter = tierTypeParameters.ElementAtOrDefault(i);

                    // Slots with a tier get their values; slots past the last tier have their
                    // support, clamp, distance and elevation parameters removed, while their size
                    // and type parameters are left unchanged.
                    if (trapeze != null)
                    {
                        double extensionLeft = trapeze.LeftOffset;
                        double extensionRight = trapeze.RightOffset;

                        // The first tier's support offset is always written as 0, whatever its
                        // Offset value; later tiers use their own Offset.
                        double offset = i > 0 ? trapeze.Offset : 0;

                        // Support length is the rounded rod span plus both extensions, e.g. a span
                        // of 24 with extensions of 3 and 3 gives 30.
                        double supportLength = rodOverallSpan + extensionLeft + extensionRight;
                        // Clamps belong to a tier when OwnerTier equals the tier's TierName
                        // exactly (ordinal, case-sensitive); a tier with no clamps still gets a
                        // description built from an empty sequence.
                        var clampsForTier = clamps.Where(x => string.Equals(x.OwnerTier, trapeze.TierName));

                        // Tier distance, top elevation and bottom elevation each use their own
                        // rounding constant, not the document's rounding configuration.
                        double tierDistance = RoundingUtils.GetRoundedLength(GetTierDistance(trapeze, trapezes, rods), Constants.HangerRounding.TIER_DISTANCE_ROUNDING);
                        double topElevation = RoundingUtils.GetRoundedLength(trapeze.TopElevation, Constants.HangerRounding.TOP_ELEVATION_ROUNDING);
                        double botElevation = RoundingUtils.GetRoundedLength(trapeze.BotElevation, Constants.HangerRounding.BOTTOM_ELEVATION_ROUNDING);

                        supportExtensionLeft?.SetLength(extensionLeft);
                        supportExtensionRight?.SetLength(extensionRight);

                        supportLengthParameter?.SetLength(supportLength);
                        supportOffsetParameter?.SetLength(offset);

                        supportClampParameter?.Set(ClampUtils.GetClampsDescription(clampsForTier));

                        tierDistanceParameter?.SetLength(tierDistance);
                        tierTopElevationParameter?.SetLength(topElevation);
                        tierBotElevationParameter?.SetLength(botElevation);

                        tierTypeParameter?.Set(trapeze.Type.GetDescription());

                        // The displayed tier size depends on the channel dimensions for the tier
                        // type; if none are found, the size parameter is not written.
                        IChannel channelDimensions = ChannelManager.GetInstance()
                            .GetChannelDimensionsByTierType(trapeze.Type);

                        if (channelDimensions != null)
                            tierSizeParameter?.Set(channelDimensions.GetDisplayValue(trapeze.TierSize));
                    }
                    else
                    {
                        supportExtensionLeft?.RemoveIfExist();
                        supportExtensionRight?.RemoveIfExist();

                        supportLengthParameter?.RemoveIfExist();
                        supportOffsetParameter?.RemoveIfExist();

                        supportClampParameter?.RemoveIfExist();

                        tierDistanceParameter?.RemoveIfExist();

                        tierTopElevationParameter?.RemoveIfExist();
                        tierBotElevationParameter?.RemoveIfExist();
                    }
                }
            }).RunSafe($"Parameter Assigner: it was failed to set tiers parameters for trapeze hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }
        /// <summary>
        /// Writes rod span parameters, then per-rod parameters, then rod size and quantity, each
        /// group in its own RunSafe, so a failure in the span loop does not stop the rod loop.
        /// </summary>
        private static void SetRodParameters(DirectShape directShape, List<TrapezeRodModel> rods, List<TrapezeModel> trapezes, RoundingConfiguration roundingConfig,
            GlobalHangerSettings globalSettings)
        {
            var rodQuanityParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hanger_Rod_Quantity);
            var rodSizeParameter = HangerSettingsParameters.GetHangerParameter(directShape, HangerSettingsParameters.Hangers_Rod_Size);
            var rodLengthParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Rod_Length);
            var rodCutLengthsParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Rod_Cut_Lengths);
            var rodLengthExtensionParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Rod_Length_Extension);
            var rodUpperAttachmentParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Rod_Upper_Attachement);
            var anchorNameParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Anchor_Name);
            var anchorNameCatalogParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Anchor_Name_Catalog);

            var rodSpanParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Rod_Span);

            var pointNameParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Point_Name);
            var pointDescriptionParameters = HangerSettingsParameters.GetHangerParameters(directShape, HangerSettingsParameters.Hangers_Point_Description);
            var pointsData = HangerParametersUtils.GetRodsPointData(directShape);

            // The view model is built from the rods and the tier types, and its Distances list
            // gives the span value for each span slot by index.
            var rodsSettingsViewModel = new RodsSettingsViewModel(rods, true, trapezes.Select(t => t.Type));
            
            new Action(() =>
            {
                for (int i = 0; i < rodSpanParameters.Length; i++)
                {
                    var distance = rodsSettingsViewModel.Distances.ElementAtOrDefault(i);
                    var rodSpanParameter = rodSpanParameters.ElementAtOrDefault(i);
                    // The span is written with plain Set from DistanceLength.Value, not with
                    // SetLength as the other lengths are; slots with no matching distance are
                    // removed.
                    if (distance != null) rodSpanParameter?.Set(distance.DistanceLength.Value);
                    else rodSpanParameter?.RemoveIfExist();
                }
            }).RunSafe($"Parameter Assigner: failed to set span parameters for hanger " +
                                              $"{directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");


            // The rod loop runs once per slot in the rod length parameters, and rods and the other
            // parameter arrays are read at the same index.
            new Action(() =>
            {
                for (int i = 0; i < rodLengthParameters.Length; i++)
                {
                    var rod = rods.ElementAtOrDefault(i);
                    var rodLengthParameter = rodLengthParameters.ElementAtOrDefault(i);
                    var rodCutLengthsParameter = rodCutLengthsParameters.ElementAtOrDefault(i);
                    var rodUpperAttachmentParameter = rodUpperAttachmentParameters.ElementAtOrDefault(i);
                    var anchorNameParameter = anchorNameParameters.ElementAtOrDefault(i);
                    var anchorNameCatalogParameter = anchorNameCatalogParameters.ElementAtOrDefault(i);
                    var rodLengthExtensionParameter = rodLengthExtensionParameters.ElementAtOrDefault(i);

                    var pointNameParameter = pointNameParameters.ElementAtOrDefault(i);
                    var pointDescriptionParameter = pointDescriptionParameters.ElementAtOrDefault(i);

                    if (rod != null)
                    {
                        // The rounded length is used for the length parameter, the coupler lookup
                        // and the cut lengths, so these three values agree.
                        double fullRodLength = RoundingUtils.GetRodRoundedLength(roundingConfig, rod.Length);

                        rodLengthParameter?.SetLength(fullRodLength);

                        rodUpperAttachmentParameter?.Set(rod.GetRodTopHardwareName());

                        // The anchor is looked up by description first and by catalog number only
                        // when that gives null; if both fail, the catalog name is set from a null
                        // value.
                        var anchor = DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetInstance().GetAnchorByDescription(rod.Anchor, 1) ?? DirectShapeModel.PrimaryAnchors.PrimaryAnchorManager.GetInstance().GetAnchorByCatalogNumber(rod.Anchor);

                        anchorNameCatalogParameter?.Set(anchor?.NameCatalog);

                        anchorNameParameter?.Set(rod.GetRodTopHardwareDescription());

                        // The extension written is the rod's bottom offset plus the extra length
                        // given for its anchor.
                        var anchorExtensionLenght = ParametersAssignerUtils.GetAnchorRodLengthExtensionOffset(rod);
                        
                        rodLengthExtensionParameter?.SetLength(rod.OffsetBot + anchorExtensionLenght);

                        // Point data is matched by an Id equal to the rod's index in the list, not
                        // by position in pointsData.
                        var pointData = pointsData.FirstOrDefault(p => p.Id == i);

                        pointNameParameter?.Set(pointData?.Name);
                        pointDescriptionParameter?.Set(pointData?.Description);

                        // When a coupler condition exists for this diameter and rounded length,
                        // the cut-lengths parameter holds that condition's display text; otherwise
                        // it holds the full rounded length as a single length.
                        var couplerCondition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, fullRodLength);
                        if (couplerCondition != null)
                        {
                            rodCutLengthsParameter?.Set(couplerCondition.GetDisplayCutLengthsValue(fullRodLength));
                        }
                        else
                        {
                            rodCutLengthsParameter?.SetLength(fullRodLength);
                        }
                    }
                    else
                    {
                        // Slots past the last rod lose their length, cut-length, attachment,
                        // extension and point parameters; their anchor name and catalog parameters
                        // are not removed.
                        rodLengthParameter?.RemoveIfExist();
                        rodCutLengthsParameter?.RemoveIfExist();
                        rodUpperAttachmentParameter?.RemoveIfExist();
                        rodLengthExtensionParameter?.RemoveIfExist();

                        pointNameParameter?.RemoveIfExist();
                        pointDescriptionParameter?.RemoveIfExist();
                    }
                }
                // Rod size comes from the first rod only, and quantity counts every rod in the
                // settings, whether or not a parameter slot exists for it.
                rodSizeParameter?.SetLength(rods.ElementAtOrDefault(0)?.Diameter);
                rodQuanityParameter?.Set(rods.Count);
            }).RunSafe($"Parameter Assigner: failed to set rod parameters for trapeze hanger " +
                                              $"{directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }
        #endregion

        #endregion
    }
}
