/*
 * Writes a trapeze hanger's settings onto the shared parameters of its Revit DirectShape:
 * description, type and insulation, per-tier support dimensions, per-rod lengths and anchors,
 * hardware, and finally the hanger name. The instance Assign is reached through the exported
 * IParametersAssigner and forwards only TrapezeHangerSettings to the static Assign. The static
 * Assign runs a fixed sequence: header parameters, tier parameters, rod parameters (skipped with
 * fewer than two rods), the base assignment, then the name. Parameter slots fetched per index from
 * the shape are filled from the tier or rod at the same index, and slots with no matching model
 * are removed. Each group of writes runs inside RunSafe with a message carrying the shape's id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl;
using DirectShapeControl.DirectShapeUtils;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using DirectShapeControl.UI.ViewModel;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeRevitManagement.Settings;
using BradeLia.Revit.Extensions;
using DirectShapeParameters.ParametersAssigners;

namespace DirectShapeParameters.TagsAssigners
{
    /// <summary>
    /// MEF exports this class under IParametersAssigner, and SettingsType below declares
    /// TrapezeHangerSettings as the settings type it handles.
    /// </summary>
    [Export(typeof(IParametersAssigner))]
    public class TrapezeHangerTagsAssigner : ParametersAssigner
    {
        /// <summary>
        /// Every parameter write here and in the helpers uses a null-conditional call, so a
        /// parameter the shape does not carry is skipped rather than failing.
        /// </summary>
        public static void Assign(DirectShape directShape, TrapezeHangerSettings settings)
        {
            // The global hanger settings are read once here and used only for the rod coupler
            // lookup in SetRodParameters; the rounding configuration comes from the shape's own
            // document.
            var globalSettings = new GlobalHangerSettingStoringUtils().GetSettings();
            var roundingConfig = RoundingSettings.GetSettings(directShape.Document);

            var description = settings.Description;

            var hangerType = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Type);
            var hangerDescription = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Description);
            var hangerInsulationSpecification = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Specification);
            var hangerInsulationThickness = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Insulation_Thickness);
            var nameParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Name);

            hangerDescription?.Set(description);
            hangerType?.Set(settings.HangerVisualName);
            hangerInsulationSpecification?.Set(settings.InsulationSpecification.Name);
            hangerInsulationThickness?.Set(settings.InsulationSpecification.Thickness);

            // Tier and rod parameters are written before BaseParametersAssignment. The name is
            // written last, inside its own RunSafe, so a failure while building it does not undo
            // or block the writes above.
            SetTrapezeParameters(directShape, settings, roundingConfig);
            SetRodParameters(directShape, settings, roundingConfig, globalSettings);

            BaseParametersAssignment(directShape, settings);

            Action action = () =>
            {
                var trapezeHangerName = HangerNamesCreator.GetName(directShape, settings);
                nameParameter?.Set(trapezeHangerName);
            };
            action.RunSafe($"Parameter Assigner: failed to set {HangerSettingsParameters.Hanger_Name} parameter for trapeze hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        public override Type SettingsType { get; set; } = typeof(TrapezeHangerSettings);

        /// <summary>
        /// Settings of any other type fall through the pattern match and the call does nothing.
        /// </summary>
        public override void Assign(DirectShape directShape, HangerSettings settings)
        {
            if (settings is TrapezeHangerSettings trapezeHangerSettings)
            {
                Assign(directShape, trapezeHangerSettings);
            }
        }

        /// <summary>
        /// The overall span is rounded with the strut rounding rule before use. The same rounded
        /// value is written as Rod Overall Span and added into each tier's support length.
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
        /// With fewer than two rods the method returns before span, rod and hardware parameters are
        /// touched, so whatever values they already hold stay in place.
        /// </summary>
        public static void SetRodParameters(DirectShape directShape, TrapezeHangerSettings settings, RoundingConfiguration roundingConfig, GlobalHangerSettings globalSettings)
        {
            var rods = settings.Rods.ToArray();
            if (rods == null || rods.Length < 2)
            {
                return;
            }

            SetRodParameters(directShape, settings.Rods, settings.Trapezes, roundingConfig, globalSettings);
            SetHardwareMultiHangerParameters(directShape, settings);
        }

        /// <summary>
        /// Hardware text joins the first rod's diameter, formatted by GetLength, with the first
        /// tier's nut and washer, giving "&lt;diameter&gt; &lt;nut&gt; &amp; &lt;washer&gt;".
        /// </summary>
        public static void SetHardwareMultiHangerParameters(DirectShape directShape, TrapezeHangerSettings settings)
        {
            var quantity = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware_Quantity);
            var hardware = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Hardware);

            quantity?.Set(settings.HardwareQuantity);

            var trapeze = settings.Trapezes.FirstOrDefault();
            var rod = settings.Rods.FirstOrDefault();

            var hardwareDescription = $"{rod.Diameter.GetLength()} {trapeze.HangerNut} & {trapeze.HangerWasher}";
            hardware?.Set(hardwareDescription);
        }

        /// <summary>
        /// For a tier with a positive Offset, the distance is that offset minus its own channel
        /// depth: Offset 12 and ChannelDepth 1.625 give 10.375. Otherwise the remainder of the last
        /// rod is used. Rod length 60, positive offsets 12 and 18 (sum 30), last tier channel depth
        /// 1.625 and rod OffsetBot 2 give 60 - (30 + 1.625 + 2) = 26.375. The result is 0 if either
        /// array is empty.
        /// </summary>
        private static double GetTierDistance(TrapezeModel trapeze, TrapezeModel[] trapezes, TrapezeRodModel[] rods)
        {
            double tierDistance = 0;

            if (trapeze.Offset > 0)
            {
                tierDistance = trapeze.Offset - trapeze.TierSize.ChannelDepth;
            }
            else
            {
                var lastRod = rods.LastOrDefault();
                var lastTier = trapezes.LastOrDefault();

                if (lastRod != null && lastTier != null)
                {
                    var tiersDistance = trapezes.Where(t => t.Offset > 0)
                        .Sum(t => t.Offset);

                    tierDistance = lastRod.Length - (tiersDistance + lastTier.TierSize.ChannelDepth + lastRod.OffsetBot);
                }
            }

            return tierDistance;
        }

        /// <summary>
        /// Each Get*Parameters call returns one entry per tier slot. Extension and elevation
        /// entries are themselves sequences, whose first and last elements are used as left/right
        /// and top/bottom.
        /// </summary>
        private static void SetTrapezeParameters(DirectShape directShape, TrapezeModel[] trapezes, TrapezeRodModel[] rods, List<DirectShapeModel.Clamps.ClampModel> clamps, double rodOverallSpan)
        {
            var rodOverallSpanParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Overall_Span);

            // Tier dimensions
            var supportExtensionParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Extension);
            var supportLengthParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Length);
            var supportOffsetParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Support_Offset);
            var supportClampParameters = directShape.GetHangerParameters(HangerSettingsParameters.HangerSupportClamps);
            var tierDistanceParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Tier_Distance);
            var tierElevationParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hanger_Tier_Elevations);


            rodOverallSpanParameter?.SetLength(rodOverallSpan);

            Action action = () =>
            {
                // The loop count comes from the Support Length slots, not from the tier count.
                // Tiers beyond the slot count are never written, and slots beyond the tier count
                // are cleared below.
                for (int i = 0; i < supportLengthParameters.Length; i++)
                {
                    var trapeze = trapezes.ElementAtOrDefault(i);


                    var supportExtensionLeftParameter = supportExtensionParameters.ElementAtOrDefault(i)?.FirstOrDefault();
                    var supportExtensionRightParameter = supportExtensionParameters.ElementAtOrDefault(i)?.LastOrDefault();

                    var supportLengthParameter = supportLengthParameters.ElementAtOrDefault(i);
                    var supportOffsetParameter = supportOffsetParameters.ElementAtOrDefault(i);
                    var supportClampsParameter = supportClampParameters.ElementAtOrDefault(i);
                    var tierDistanceParameter = tierDistanceParameters.ElementAtOrDefault(i);
                    var tierTopElevationParameter = tierElevationParameters.ElementAtOrDefault(i)?.FirstOrDefault();
                    var tierBotElevationParameter = tierElevationParameters.ElementAtOrDefault(i)?.LastOrDefault();

                    if (trapeze != null)
                    {
                        var supportExtensionLeft = trapeze.LeftOffset;
                        var supportExtensionRight = trapeze.RightOffset;
                        // The first tier's offset is always written as 0; later tiers write their
                        // own Offset.
                        var supportOffset = i > 0 ? trapeze.Offset : 0;
                        // Support length is the rounded span plus both extensions: span 48 with
                        // extensions 3 and 3 gives 54.
                        var supportLength = rodOverallSpan + supportExtensionLeft + supportExtensionRight;
                        // Clamps belong to a tier when their OwnerTier matches the tier name by
                        // ordinal comparison. The query is deferred and only evaluated when
                        // GetClampsDescription enumerates it.
                        var clampDescription = from x in clamps
                                               where string.Equals(x.OwnerTier, trapeze.TierName)
                                               select x;

                        // Tier distance and both elevations are rounded with fixed constants, not
                        // with the document's rounding configuration used for span and rod
                        // lengths.
                        var tierDistance = RoundingUtils.GetRoundedLength(GetTierDistance(trapeze, trapezes, rods), Constants.HangerRounding.TIER_DISTANCE_ROUNDING);
                        var tierTopElevation = RoundingUtils.GetRoundedLength(trapeze.TopElevation, Constants.HangerRounding.TOP_ELEVATION_ROUNDING);
                        var tierBotElevation = RoundingUtils.GetRoundedLength(trapeze.BotElevation, Constants.HangerRounding.BOTTOM_ELEVATION_ROUNDING);

                        supportExtensionLeftParameter?.SetLength(supportExtensionLeft);
                        supportExtensionRightParameter?.SetLength(supportExtensionRight);

                        supportLengthParameter?.SetLength(supportLength);
                        supportOffsetParameter?.SetLength(supportOffset);
                        supportClampsParameter?.Set(clampDescription.GetClampsDescription());

                        tierDistanceParameter?.SetLength(tierDistance);
                        tierTopElevationParameter?.SetLength(tierTopElevation);
                        tierBotElevationParameter?.SetLength(tierBotElevation);

                        continue;
                    }

                    // A slot with no matching tier has every one of its tier parameters removed,
                    // so stale values from a hanger that had more tiers do not remain.
                    supportExtensionLeftParameter?.RemoveIfExist();
                    supportExtensionRightParameter?.RemoveIfExist();
                    supportLengthParameter?.RemoveIfExist();
                    supportOffsetParameter?.RemoveIfExist();
                    supportClampsParameter?.RemoveIfExist();
                    tierDistanceParameter?.RemoveIfExist();
                    tierTopElevationParameter?.RemoveIfExist();
                    tierBotElevationParameter?.RemoveIfExist();
                }
            };

            // The whole tier loop shares one RunSafe. An exception partway through leaves earlier
            // tiers written and later slots unchanged.
            action.RunSafe($"Parameter Assigner: it was failed to set tiers parameters for trapeze hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }

        private static void SetRodParameters(DirectShape directShape, List<TrapezeRodModel> rods, List<TrapezeModel> trapezes, RoundingConfiguration roundingConfig, GlobalHangerSettings globalSettings)
        {
            var rodSpanParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Rod_Span);
            var rodQuanityParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hanger_Rod_Quantity);
            var rodSizeParameter = directShape.GetHangerParameter(HangerSettingsParameters.Hangers_Rod_Size);
            var rodLengthParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Rod_Length);
            var rodCutLengthsParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Rod_Cut_Lengths);
            var rodLengthExtensionParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Rod_Length_Extension);
            var rodUpperAttachmentParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Rod_Upper_Attachement);
            var anchorNameParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Anchor_Name);
            var anchorNameCatalogParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Anchor_Name_Catalog);
            var pointNameParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Point_Name);
            var pointDescriptionParameters = directShape.GetHangerParameters(HangerSettingsParameters.Hangers_Point_Description);

            // Point data is read from the shape and later matched to rods by loop index. The view
            // model, built from the rods and the tier types, supplies the span distances.
            var pointsData = directShape.GetRodsPointData();
            var rodsSettingsViewModel = new RodsSettingsViewModel(rods, true, trapezes.Select(t => t.Type));

            Action spanAction = () =>
            {
                // Span slots are filled in order from the view model's Distances, and slots beyond
                // the available distances are removed.
                for (var i = 0; i < rodSpanParameters.Length; i++)
                {
                    var spanParameter = rodsSettingsViewModel.Distances.ElementAtOrDefault(i);
                    var rodSpanParameter = rodSpanParameters.ElementAtOrDefault(i);

                    if (spanParameter != null)
                    {
                        // The span is written with Set on the raw DistanceLength value, unlike the
                        // other lengths here, which go through SetLength.
                        rodSpanParameter?.Set(spanParameter.DistanceLength.Value);
                        continue;
                    }

                    rodSpanParameter?.RemoveIfExist();
                }
            };
            // Spans run in their own RunSafe, so a failure there still lets the rod loop below
            // run.
            spanAction.RunSafe($"Parameter Assigner: failed to set span parameters for hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");

            Action rodAction = () =>
            {
                // As with tiers, the number of Rod Length slots bounds the loop. Each slot is
                // paired with the rod at the same index.
                for (int i = 0; i < rodLengthParameters.Length; i++)
                {
                    var rod = rods.ElementAtOrDefault(i);
                    var rodLengthParameter = rodLengthParameters.ElementAtOrDefault(i);
                    var rodCutLengthParameter = rodCutLengthsParameters.ElementAtOrDefault(i);
                    var rodUpperAttachmentParameter = rodUpperAttachmentParameters.ElementAtOrDefault(i);

                    var anchorNameParameter = anchorNameParameters.ElementAtOrDefault(i);
                    var anchorNameCatalogParameter = anchorNameCatalogParameters.ElementAtOrDefault(i);

                    var rodLengthExtensionParameter = rodLengthExtensionParameters.ElementAtOrDefault(i);

                    var pointNameParameter = pointNameParameters.ElementAtOrDefault(i);
                    var pointDescriptionParameter = pointDescriptionParameters.ElementAtOrDefault(i);

                    if (rod != null)
                    {
                        // The rod length is rounded once, and that rounded value feeds the length
                        // parameter, the coupler lookup and the cut-length text.
                        var rodLength = RoundingUtils.GetRodRoundedLength(roundingConfig, rod.Length);
                        rodLengthParameter?.SetLength(rodLength);
                        rodUpperAttachmentParameter?.Set(rod.GetRodTopHardwareName());
                        // The rod's Anchor string is tried first as a description and then as a
                        // catalog number. If neither lookup matches, the catalog parameter is set
                        // with null.
                        var anchor = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(rod.Anchor) ??
                                     PrimaryAnchorManager.GetInstance().GetAnchorByCatalogNumber(rod.Anchor);
                        anchorNameCatalogParameter?.Set(anchor?.NameCatalog);
                        anchorNameParameter?.Set(rod.GetRodTopHardwareDescription());
                        rodLengthExtensionParameter?.SetLength(rod.OffsetBot);

                        // Point data is matched where its Id equals the slot index, so a missing
                        // point leaves the name and description set with null.
                        var pointData = pointsData.FirstOrDefault(p => p.Id == i);
                        pointNameParameter?.Set(pointData?.Name);
                        pointDescriptionParameter?.Set(pointData?.Description);

                        // When a coupler condition exists for this diameter and rounded length,
                        // its display text for the cut lengths is written. Otherwise the single
                        // rounded rod length is written as the cut length.
                        var rodCouplerCondition = globalSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rodLength);

                        if (rodCouplerCondition != null)
                        {
                            rodCutLengthParameter?.Set(rodCouplerCondition.GetDisplayCutLengthsValue(rodLength));
                            continue;
                        }

                        rodCutLengthParameter?.SetLength(rodLength);
                        continue;
                    }

                    // Slots without a rod lose their length, cut length, attachment, extension and
                    // point parameters. The anchor name and catalog parameters are left as they
                    // are.
                    rodLengthParameter?.RemoveIfExist();
                    rodCutLengthParameter?.RemoveIfExist();
                    rodUpperAttachmentParameter?.RemoveIfExist();
                    rodLengthExtensionParameter?.RemoveIfExist();
                    pointNameParameter?.RemoveIfExist();
                    pointDescriptionParameter?.RemoveIfExist();
                }

                // Rod size comes from the first rod's diameter. Quantity is the full rod count,
                // independent of how many slots were written.
                rodSizeParameter?.SetLength(rods.ElementAtOrDefault(0)?.Diameter);
                rodQuanityParameter?.Set(rods.Count);

            };
            rodAction.RunSafe($"Parameter Assigner: failed to set rod parameters for trapeze hanger {directShape?.Id.GetValue_Integer().ToString() ?? "null"}.");
        }
    }
}
