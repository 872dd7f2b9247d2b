/*
 * Builds and updates the Revit DirectShape geometry of a trapeze hanger: rods, trapeze tiers,
 * rod-top hardware, couplers, insulation inserts and pipe clamps. The Settings setter picks a
 * composed TrapezeHanger by type and clears the snapped group. RefreshSnappingProperties groups
 * the given MEP elements around a picked point, rebuilds tiers, struts, rod shifts and tier
 * coverage from that group, and stores it in snappedMepGroup, which
 * GetNewAlignedDirectShapeTransform reads to place and orient the hanger.
 * RefreshAttachmentProperties sizes rods from what lies above them, and BuildGeometry turns the
 * resulting settings into geometry. Rod positions come from getDirectShapeRods, which geometry
 * building, attachment refresh and edge lookup all use.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Anchors;
using DirectShapeControl.Geometry.Anchors.Management;
using DirectShapeControl.Geometry.Clamps.PipeClamps;
using DirectShapeControl.Geometry.Couplers.Management;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeControl.Geometry.PrimaryAnchors.Builders;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Geometry.UpperAttachmentLogic;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Traverse;
using DirectShapeControl.Utils;
using DirectShapeManagement.Models;
using DirectShapeModel;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Clamps;
using DirectShapeModel.PrimaryAnchors;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Numerics;

namespace DirectShapeControl.Geometry.Hangers.TrapezeHangers
{
    /// <summary>
    /// MEF export, so a composition container resolving HangerBuilder exports can create this
    /// builder through its parameterless constructor.
    /// </summary>
    [Export(typeof(HangerBuilder))]
    public class TrapezeHangerBuilder : HangerBuilder
    {
        /// <summary>
        /// Every TrapezeHanger export, read once when the type is initialized and materialized with
        /// ToList. The list is static, so all builders of this class share these instances, and the
        /// Settings setter assigns Properties on a shared object.
        /// </summary>
        private static readonly IEnumerable<TrapezeHanger> _hangers = Model.Composition.Composition.CompositionContainer.GetExportedValues<TrapezeHanger>().ToList();

        /// <summary>
        /// Set by processCustomUpdateOption. When true, RefreshSnappingProperties leaves the right
        /// rod shift as it was (unless beam clamps are forced), and
        /// GetNewAlignedDirectShapeTransform keeps the DirectShape's existing placement and only
        /// resets its Z.
        /// </summary>
        private bool IsCustomUpdateTriggered;
        /// <summary>
        /// Written by BuildGeometry: the rod-shifted center moved by GetGeometryCenterByCenter. It
        /// is both the pivot for the half-turn and the origin of the local rod points.
        /// </summary>
        private XYZ geometryCenter;
        /// <summary>
        /// The group chosen by the last RefreshSnappingProperties. It is null after a Settings
        /// assignment or when no group was found, and GetNewAlignedDirectShapeTransform then
        /// returns null outside the single-element case.
        /// </summary>
        private RuleGroup snappedMepGroup;
        /// <summary>
        /// Current composed hanger. Its Properties hold the settings every method here reads and
        /// edits, so it must be set through Settings before any of them runs.
        /// </summary>
        private TrapezeHanger hanger;

        public override HangerSettings Settings
        {
            get => hanger.Properties;
            set
            {
                // A value of another HangerSettings subtype becomes null here. Initialize is the
                // place that rejects such subtypes with an ArgumentException.
                TrapezeHangerSettings props = value as TrapezeHangerSettings;
                // Takes the first composed hanger of the matching Type. If none matches, hanger is
                // null and the next line throws a NullReferenceException.
                hanger = _hangers.FirstOrDefault(h => h.Type == props.Type);
                hanger.Properties = props;

                // The old group was computed for the previous settings. Clearing it forces a new
                // RefreshSnappingProperties before alignment can use a group again.
                snappedMepGroup = null;
            }
        }

        public override HangerTypes HangerShape => HangerTypes.TRAPEZE;

        /// <summary>
        /// Used by MEF and by createTemporaryUpdatedBuilder. The hanger field stays null until
        /// Settings or that method fills it.
        /// </summary>
        public TrapezeHangerBuilder()
        {
        }

        public override void Initialize(Document document, DirectShape directShape, HangerSettings hangerSettings)
        {
            document.ThrowIfNull(nameof(document));
            hangerSettings.ThrowIfNull(nameof(hangerSettings));

            // Checks the subtype before the base class stores anything, so a wrong settings object
            // fails with a clear exception instead of a null cast later.
            if (!(hangerSettings is TrapezeHangerSettings))
            {
                throw new ArgumentException($"Wrong settings parameter subtype passed into {this.GetType().FullName} initializer.", nameof(hangerSettings));
            }

            base.Initialize(document, directShape, hangerSettings);
        }

        /// <summary>
        /// Builds around the origin. Callers that know the hanger center use the other overload.
        /// </summary>
        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            return BuildGeometry(transform, XYZ.Zero);
        }

        /// <summary>
        /// Works in local coordinates: shifts the center by the rod settings, derives the geometry
        /// center, and computes rod points without a transform. For each rod it adds top hardware
        /// and a coupler, then rods, tiers, insulation inserts and clamps, each receiving the final
        /// transform.
        /// </summary>
        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            // The shifted center drives the rod points and is passed unchanged to CreateTrapezes
            // and to the clamp builder.
            XYZ shiftedCenter = Utils.GeometryUtils.ShiftByRodsSettings(hanger.Properties.Rods, center, transform);
            geometryCenter = GetGeometryCenterByCenter(shiftedCenter);

            // For a south-east facing transform, a half turn about the vertical axis through
            // geometryCenter is appended. With Multiply, that rotation is applied to local points
            // first and the original transform after it.
            if (GeometryUtils.IsInSouthEastDirection(transform))
            {
                transform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI, geometryCenter));
            }

            List<GeometryObject> geometries = new List<GeometryObject>();
            // An identity translation keeps the points local. Each geometry builder applies
            // transform itself, so applying it here as well would place parts twice.
            List<XYZ> rodsCenterPoints = getDirectShapeRods(Transform.CreateTranslation(XYZ.Zero), geometryCenter);

            // The index pairs each point with Rods[index], because getDirectShapeRods maps Rods in
            // order.
            rodsCenterPoints.ForEach((cylinderCenter, index) =>
            {
                TrapezeRodModel rod = hanger.Properties.Rods[index];

                if (rod.IsAttached.Value)
                {
                    // The rod top is its lower center raised by Length. For example, a center at Z
                    // = 0 with Length 2 places the attachment at Z = 2.
                    XYZ position = cylinderCenter + XYZ.BasisZ.Multiply(rod.Length);
                    geometries.AddRange(GetHangerRodAttachment(transform, index, rod, position));
                }

                // Global settings are read again for every rod. The coupler condition is chosen by
                // rod diameter and length, and a null result means the rod gets no coupler.
                GlobalHangerSettings globalHangerSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
                RodCouplerCondition condition = globalHangerSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rod.Diameter, rod.Length);
                if (condition != null)
                {
                    geometries.AddRange(BuildCoupler(condition, rod.Diameter, transform, cylinderCenter, globalHangerSettings.RodCouplerSettings.UsingCouplerJamNut));
                }
            });

            geometries.AddRange(hanger.CreateRods(rodsCenterPoints, transform));
            // Tiers are positioned from the shifted center, not from geometryCenter. The tier
            // builder applies its own offset.
            geometries.AddRange(hanger.CreateTrapezes(rodsCenterPoints, shiftedCenter, transform));

            // The document info points at the document that holds the MEP elements, plus the Revit
            // link transform, so inserts and clamps can follow MEP that lives in a linked model.
            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(Document, hanger.Properties);
            Document doc = documentInfo.MepDocument;

            // Inserts need three things: insulation included, an insert type chosen, and at least
            // one clamp. They receive the unshifted center.
            if (hanger.Properties.IncludeInsulation.GetValueOrDefault() && hanger.Properties.InsulationInsert != InsulationInsertsTypes.None && hanger.Properties.Clamps.Any())
            {
                geometries.AddRange(hanger.CreateInsulationInserts(doc, transform, center, documentInfo.GetRevitLinkTransform()));
            }

            if (hanger.Properties.ClampType != PipeClampTypes.None && hanger.Properties.Clamps.Any())
            {
                geometries.AddRange(ClampBuilderManager.BuildGeometry(doc, hanger.Properties, transform, shiftedCenter, documentInfo.GetRevitLinkTransform()));
            }

            return geometries;
        }

        /// <summary>
        /// First chooses a RuleGroup of MEP elements, either from the single element in manual mode
        /// or by rule grouping near origin. It passes the group's elements to the base class. When
        /// a group exists, it rebuilds tiers, struts, rod shifts, tier coverage, rounding, widths,
        /// hardware counts and clamp settings from it. Without a group, only the base refresh and
        /// the insulation specification run, and the trapeze properties stay as they were.
        /// </summary>
        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            // Resetting both first means a refresh that finds no group leaves no stale group, and
            // update mode is decided again from scratch.
            snappedMepGroup = null;
            IsCustomUpdateTriggered = false;
            RuleGroup newGroup = null;

            // Manual mode applies to a hanger that is not distributed and has exactly one element.
            // That element alone then defines the group.
            bool useManualMode = !Settings.IsDistributed && galrinix.Count() == 1;
            Transform linkTransform = null;

            if (useManualMode)
            {
                Element element = galrinix.FirstOrDefault();

                // The outer size includes insulation when the settings ask for it. Its height
                // gives the tier bounds below.
                MepSize elementSize = MepUtils.GetOuterMepSize(element, Settings.IncludeInsulation.GetValueOrDefault(), true);
                linkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, Document);

                // Elements with a geometry instance, such as fittings, take their center from the
                // instance origin mapped through the link transform. Others fall back to the
                // midpoint of their location line.
                XYZ elementCenter = GeometryUtils.ExtractGeometryInstance(element) is GeometryInstance instance ? linkTransform.OfPoint(instance.Transform.Origin) : null;
                if (elementCenter == null)
                {
                    Autodesk.Revit.DB.Line elementLine = ElementLocation.GetTransformedLocationCurveLine(element, linkTransform);
                    if (elementLine != null)
                    {
                        elementCenter = GeometryUtils.GetCenter(elementLine);
                    }
                }

                if (elementCenter != null)
                {
                    // The tier spans the element's outer height around its center. For example,
                    // center Z 10 and height 1 give bounds 9.5 and 10.5 with a half height of 0.5.
                    double delta = elementSize.Height / 2;
                    RuleTierGroup ruleTierGroup = new RuleTierGroup(galrinix.ToList(), elementCenter.Z - delta, delta, elementCenter.Z + delta, delta);
                    newGroup = new RuleGroup(new List<RuleTierGroup>() { ruleTierGroup }, 0);
                }
            }
            else
            {
                DirectHangerPlacementRuleModel rule = hanger.Properties.Rule;
                // The picked point is mapped into link coordinates through the inverse link
                // transform, because grouping works on the elements in their own document.
                IEnumerable<RuleGroup> groups = TraverseGroupingUtils.GroupByRules(galrinix, rule, hanger.Properties.IncludeInsulation ?? false, HangerAlignUtils.GetRevitLinkTransform(this.Settings, Document).Inverse.OfPoint(origin));

                // If clicked point is outside the MEP geometry area, a suitable group cannot be found.
                // In order to give user a chance to correct Hanger position a second attempt to find a group near mep is done
                if (!groups.Any() && !clearOutOfScope)
                {
                    // The fallback center uses only elements that have a location line. Elements
                    // without one are dropped by the null filter.
                    XYZ geometricPointFromGalrinix = GeometryUtils.GetCenter(
                        galrinix.Select(mep =>
                        {
                            Autodesk.Revit.DB.Line meplacation = ElementLocation.GetLocationCurveLine(mep);
                            if (meplacation == null)
                                return null;

                            return GeometryUtils.GetCenter(meplacation);
                        }).Where(c => c != null)
                    );

                    groups = TraverseGroupingUtils.GroupByRules(galrinix, rule, hanger.Properties.IncludeInsulation ?? false, geometricPointFromGalrinix);
                }

                // Picks the first group with the most elements. For example, groups of 2, 3 and 3
                // elements yield the first group of 3. No groups yields null.
                newGroup = groups.FirstOrDefault(g => g.AllGalrinix.Count() == groups.Select(gr => gr.AllGalrinix.Count()).Max());
            }

            // An empty list lets the base class refresh with no snapped elements when no group was
            // found.
            IEnumerable<Element> galrinixForGroup = (newGroup != null)
                ? newGroup.AllGalrinix
                : new List<Element>();

            base.RefreshSnappingProperties(origin, galrinixForGroup, clearOutOfScope);

            // The insulation specification is taken from all passed elements, not only those in
            // the chosen group.
            Settings.InsulationSpecification = galrinix.GetGalrinixInsulationSpecification(Settings.IncludeInsulation ?? false);

            if (newGroup != null)
            {
                // Only the first tier decides inversion and double-sidedness for the whole group.
                bool isInverted = hanger.Properties.Trapezes.FirstOrDefault()?.IsInverted.GetValueOrDefault() ?? false;
                double topDimension = newGroup.SubGroups.Select(sg => sg.TopOffset).Min();
                double botDimension = newGroup.SubGroups.Select(sg => sg.BotOffset).Min();
                double minOffset = 0;
                // A double-sided tier sits midway between the lowest top offset and the lowest
                // bottom offset. For example, 12 and 10 give 11. Otherwise an inverted tier uses
                // the top offset and a regular tier the bottom one.
                if (hanger.Properties.Trapezes.FirstOrDefault().IsDoubleSided)
                {
                    minOffset = (topDimension + botDimension) / 2;
                }
                else
                {
                    minOffset = isInverted ? topDimension : botDimension;
                }

                double maxDist = newGroup.Length;
                double maxMepSize = GetMaxMepSize(newGroup, origin, linkTransform, galrinixForGroup, useManualMode);
                // The span the trapeze must cover is the group length plus the largest MEP size.
                // For example, 2 and 0.5 give 2.5.
                double distanceBetweenGalrinix = maxDist + maxMepSize;
                // The old tier count is kept to shift rod coverage after tiers are rebuilt.
                int oldTrapezesCount = hanger.Properties.Trapezes.Count;
                double prevOffset = 0;

                // Tiers are rebuilt bottom-up. GetTier receives the running sum of the offsets
                // already built and the old tier list, which is still the current Trapezes value
                // until ToList finishes. For example, offsets 0.5, 1.5 and 1 receive running sums
                // 0, 0.5 and 2.0.
                hanger.Properties.Trapezes = newGroup.SubGroups
                    .OrderBy(sg => sg.BotOffset)
                    .Select((sg, indexer) =>
                    {
                        TrapezeModel model = sg.GetTier(indexer, minOffset, prevOffset, hanger.Properties.Trapezes);
                        prevOffset += model.Offset;
                        return model;
                    })
                    .ToList();

                int newTrapezesCount = hanger.Properties.Trapezes.Count;
                // A positive difference means tiers were added. For example, 2 to 3 tiers gives
                // +1.
                int tierCountDiff = newTrapezesCount - oldTrapezesCount;

                // Both uniform strut values start from the hanger's single Strut value. They
                // replace the per-rod struts when a non-default update mode applies.
                double strut = hanger.Properties.Strut;
                double lastStrut = strut;
                RoundAdjustmentResult result = null;
                RoundAdjustmentResult resultOld = null;

                RoundAdjustmentResult resultTotal = null;

                RoundingConfiguration roundSettings = DirectShapeRevitManagement.Settings.RoundingSettings.GetSettings(Document);
                if (roundSettings.IsStrutLengthRounding)
                {
                    // The rounding target is the span plus half of each rod diameter. For example,
                    // 2.5 ft with two 0.0417 ft rods gives about 2.5417 ft.
                    Length targetTotal = new Length(distanceBetweenGalrinix + hanger.Properties.LeftRod.Diameter / 2 + hanger.Properties.RightRod.Diameter / 2, LengthUnits.DecimalFeet);
                    // The rounded per-rod struts are written back at once. resultTotal keeps this
                    // rounding for the tier offsets below.
                    result = resultTotal = RoundRodsOffsets(targetTotal, hanger.Properties.LeftRod.Strut, hanger.Properties.RightRod.Strut, roundSettings);
                    hanger.Properties.LeftRod.Strut = result.NewLeftAdjustment[LengthUnits.DecimalFeet];
                    hanger.Properties.RightRod.Strut = result.NewRightAdjustment[LengthUnits.DecimalFeet];

                    // The same rounding for the uniform strut pair, used when update mode replaces
                    // per-rod struts.
                    resultOld = RoundRodsOffsets(targetTotal, strut, lastStrut, roundSettings);
                    strut = resultOld.NewLeftAdjustment[LengthUnits.DecimalFeet];
                    lastStrut = resultOld.NewRightAdjustment[LengthUnits.DecimalFeet];
                }

                // The outer distance between struts is the span plus both rod diameters and both
                // struts. For example, 2.5 + 0.0417 + 0.0417 + 0.1 + 0.1 = 2.7833.
                double distanceBetweenStruts = distanceBetweenGalrinix
                    + hanger.Properties.LeftRod.Diameter
                    + hanger.Properties.RightRod.Diameter
                    + hanger.Properties.LeftRod.Strut
                    + hanger.Properties.RightRod.Strut;

                double distanceBetweenStrutsByStrutSameSize = distanceBetweenGalrinix
                    + hanger.Properties.LeftRod.Diameter
                    + hanger.Properties.RightRod.Diameter
                    + strut + lastStrut;

                Model.Utils.TrapezeHangerModelUtils.UpdateCovering(hanger.Properties.Rods, hanger.Properties.Trapezes, tierCountDiff);

                // Rod coverage is fitted to the new tier count. A rod reaching the last tier is
                // clamped so it ends at the new last tier, and other rods grow or shrink by the
                // tier difference but keep at least one tier.
                foreach (TrapezeRodModel rodModel in hanger.Properties.Rods)
                {
                    if (rodModel.TierStart + rodModel.TierCover >= newTrapezesCount)
                    {
                        // For example, with 2 tiers, start 1 and cover 2 become start 1 and cover
                        // 1. Start 3 becomes start 0 and cover 1. Start 0 and cover 2 stay
                        // unchanged.
                        rodModel.TierCover = newTrapezesCount - rodModel.TierStart >= 1 ? newTrapezesCount - rodModel.TierStart : 1;
                        rodModel.TierStart = newTrapezesCount - rodModel.TierStart >= 1 ? rodModel.TierStart : 0;
                    }
                    else
                    {
                        // For example, cover 2 with a difference of -1 gives 1, and cover 1 with
                        // -1 still gives 1.
                        rodModel.TierCover = Math.Max(1, rodModel.TierCover + tierCountDiff);
                    }
                }

                // A single tier spans every rod.
                if (newTrapezesCount == 1)
                {
                    hanger.Properties.Trapezes.FirstOrDefault().RodStart = 0;
                    hanger.Properties.Trapezes.FirstOrDefault().RodCover = hanger.Properties.Rods.Count;
                }

                // Check for Update option
                GlobalHangerSettings globalHangerSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
                // Only rule mode can trigger the custom update. In manual mode the flag stays
                // false from the reset at the top.
                if (!useManualMode)
                    processCustomUpdateOption(origin, newGroup, distanceBetweenStruts, distanceBetweenGalrinix);
                // The right rod shift is recomputed unless the custom update kept the current
                // width. Forced beam clamps always recompute it.
                if (!IsCustomUpdateTriggered || globalHangerSettings.AutomatedBeamDetectionSettings.AlwaysBeamClamp)
                {
                    // In non-default update modes, the uniform strut pair and its rounding replace
                    // the per-rod values.
                    if (new GlobalHangerSettingStoringUtils(false).GetSettings().TrapezeUpdateMode != TrapezeUpdateMode.DEFAULT && !globalHangerSettings.AutomatedBeamDetectionSettings.AlwaysBeamClamp)
                    {
                        hanger.Properties.LeftRod.Strut = strut;
                        hanger.Properties.RightRod.Strut = lastStrut;
                        distanceBetweenStruts = distanceBetweenStrutsByStrutSameSize;
                        resultTotal = resultOld;
                    }
                    // The right rod sits at the strut distance minus its own diameter. For
                    // example, 2.7833 - 0.0417 = 2.7417.
                    hanger.Properties.RightRod.Shift = distanceBetweenStruts - hanger.Properties.RightRod.Diameter;
                }

                // Stored after processCustomUpdateOption, so INCREASE_DECREASE compares the new
                // span against the span stored by the previous refresh.
                hanger.Properties.MepGroupSettings.DistanceBetweenGalrinix = distanceBetweenGalrinix;

                // resultTotal is set only when strut rounding is enabled, so tier offsets are
                // rounded only then.
                if (resultTotal != null)
                {
                    RoundTiersOffsets(resultTotal.RoundedTotal, roundSettings);
                }
                // Widths are refreshed after the right rod shift, because each tier width is
                // derived from rod shifts.
                RefreshTrapezeWidth();

                hanger.Properties.RefreshHardwareQuantity();
                hanger.Properties.RefreshCouplingJamNutsQuantity();
                // The group is stored before the clamp refresh, because
                // GetNewAlignedDirectShapeTransform reads snappedMepGroup.
                snappedMepGroup = newGroup;

                // A failing clamp refresh is logged rather than rethrown, so the tier and rod
                // changes already made remain.
                try
                {
                    ClampBuilderManager.RefreshClampSettings(Document, hanger.Properties, GetNewAlignedDirectShapeTransform(origin));
                }
                catch (Exception e)
                {
                    Log.Instance.Error(e, $"There was an error trying to refresh clamp properties for {Settings.Name}");
                }
            }
        }

        /// <summary>
        /// A single snapped element on a hanger that is not distributed is aligned by
        /// HangerAlignUtils. Otherwise the hanger is placed on the group's axis at tier height,
        /// nearest the old position, and turned so local Y follows the horizontal run direction. It
        /// returns null when the group has no center or direction.
        /// </summary>
        public override Transform GetNewAlignedDirectShapeTransform(XYZ oldPosition)
        {
            Transform linkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, Document);
            Transform result;
            if (!Settings.IsDistributed && snappedMepGroup?.AllGalrinix?.Count() == 1)
            {
                return HangerAlignUtils.GetAlignedTransform(
                    snappedMepGroup.AllGalrinix.FirstOrDefault(),
                    oldPosition,
                    Settings.Rotation,
                    linkTransform,
                    Settings.IncludeInsulation.GetValueOrDefault());
            }

            result = null;
            XYZ center = snappedMepGroup?.ComputeMidpointBetweenExtremeEdges(Settings.IncludeInsulation.GetValueOrDefault());
            XYZ direction = snappedMepGroup?.Direction;
            if (direction != null && center != null)
            {
                // The group's center and direction are in link coordinates and are mapped into the
                // host model here.
                center = linkTransform.OfPoint(center);
                direction = linkTransform.OfVector(direction);

                bool isInverted = hanger.Properties.Trapezes.FirstOrDefault()?.IsInverted.GetValueOrDefault() ?? false;
                // The Z follows the same tier rule as RefreshSnappingProperties. Adding only the
                // link origin Z moves it into host height.
                double meepsZ = 0;
                double topDimension = snappedMepGroup.SubGroups.Select(sg => sg.TopOffset).Min();
                double botDimension = snappedMepGroup.SubGroups.Select(sg => sg.BotOffset).Min();
                if (hanger.Properties.Trapezes.FirstOrDefault().IsDoubleSided)
                {
                    meepsZ = (topDimension + botDimension) / 2;
                }
                else
                {
                    meepsZ = isInverted ? topDimension : botDimension;
                }

                meepsZ += linkTransform.Origin.Z;

                // When the custom update was triggered, the existing hanger keeps its X, Y and
                // rotation, and only its height follows the group.
                if (IsCustomUpdateTriggered && DirectShape != null)
                {
                    result = HangerUtils.ExtractHangerTransform(DirectShape);
                    result.Origin = new XYZ(result.Origin.X, result.Origin.Y, meepsZ);
                    return result;
                }

                center = new XYZ(center.X, center.Y, meepsZ);


                // SET GALRINIX CENTER
                XYZ start = center;
                XYZ end = center + direction;

                // The old position is projected onto the group axis, which runs through center
                // along direction.
                center = GeometryUtils.ProjectOntoLine(oldPosition, start, end);

                // Maps each element's transformed location line to its Curve.Distance from the
                // point ProjectOntoLine gives for center on it. A gap larger than zero means that
                // point misses the bounded line.
                Dictionary<Autodesk.Revit.DB.Line, double> lines = snappedMepGroup.AllGalrinix
                    .Select(mep =>
                    {
                        if (mep == null) return null;

                        return ElementLocation.GetTransformedLocationCurveLine(mep, linkTransform);
                    })
                    .Where(line => line != null)
                    .ToList()
                    .ToDictionary(
                        line => line,
                        line => line.Distance(GeometryUtils.ProjectOntoLine(center, line))
                    );

                // When the projected center misses every line by more than SNAPPING_E, it snaps to
                // the end of the nearest line, taken on the axis, whichever end is closer.
                if (lines.All(distance => distance.Value > Constants.Geometry.SNAPPING_E))
                {
                    Autodesk.Revit.DB.Curve line = lines
                        .OrderBy(distance => distance.Value)
                        .Select(distance => distance.Key)
                        .FirstOrDefault();

                    XYZ projectedStartPoint = GeometryUtils.ProjectOntoLine(line.GetEndPoint(0), start, end);
                    XYZ projectedEndPoint = GeometryUtils.ProjectOntoLine(line.GetEndPoint(1), start, end);

                    center = center.DistanceTo(projectedStartPoint) < center.DistanceTo(projectedEndPoint)
                        ? projectedStartPoint
                        : projectedEndPoint;
                }



                // The rotation is applied first and the translation after. For example, direction
                // (1, 0, 0.1) flattens to (1, 0, 0), so local Y turns onto world X.
                Transform translation = Transform.CreateTranslation(center);

                XYZ flatVector = new XYZ(direction.X, direction.Y, 0).Normalize();
                result = translation.Multiply(
                    GeometryUtils.GetRotationTransformByTwoVectors(XYZ.BasisY, flatVector)
                );
            }

            return result;
        }

        /// <summary>
        /// Finds what lies above each rod, derives the rod length from that attachment and the tier
        /// layout unless the length is overridden, then recomputes rod top points and syncs field
        /// points by rod index. Rod positions are computed twice because ShiftByRodsSettings
        /// depends on the rods, whose lengths change in between.
        /// </summary>
        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            XYZ offsetCenter = GetGeometryCenterByCenter(GeometryUtils.ShiftByRodsSettings(hanger.Properties.Rods, XYZ.Zero, transform));
            List<XYZ> rods = getDirectShapeRods(transform, offsetCenter);
            // The attachment strategy is chosen by the configured attachment type and the id of
            // the element it is attached to.
            IAttachable attach = Attachable.GetAttach(hanger.Properties.RodAttachmentSettings.Type, hanger.Properties.RodAttachmentSettings.AttachedToUniqueId);

            GlobalHangerSettingStoringUtils globalHangerSettingStoringUtils = new GlobalHangerSettingStoringUtils(false);
            Model.AnchorDeckOffsetSettings anchorDeckOffsetSettings = globalHangerSettingStoringUtils.GetSettings().AnchorDeckOffsetSettings;
            AutomatedBeamDetectionSettings beamSettings = globalHangerSettingStoringUtils.GetSettings().AutomatedBeamDetectionSettings;
            string mepId = hanger.Properties.MepIds.FirstOrDefault();

            HangerDocumentInfo documentInfo = HangerUtils.GetDocumentInfo(doc, Settings);
            if (!string.IsNullOrEmpty(mepId))
            {
                documentInfo.MepDocument.GetElement(mepId);
            }

            List<double> distances = hanger.Properties.Trapezes.Select(t => t.Offset).ToList();
            // The distance over the tiers above the first one is the offset sum minus the first
            // offset. For example, 0.5, 1 and 1.5 give 2.5.
            double maxTierDistance = distances.Sum() - distances[0];

            // Tiers are sorted by TierName descending so TierStart and TierCover can index them
            // below.
            List<TrapezeModel> orderedTiers = hanger.Properties.Trapezes.OrderByDescending(tr => tr.TierName).ToList();

            // Uses the same south-east test under which BuildGeometry turns the hanger. Reversing
            // pairs Rods[0] with the last computed position.
            if (GeometryUtils.IsInSouthEastDirection(transform))
            {
                rods.Reverse();
            }

            rods.ForEach((rod, index) =>
            {
                TrapezeRodModel rodModel = hanger.Properties.Rods[index];
                (XYZ attachPosition, Element attachedElement) = attach.GetAttachPosition(rod, doc, directShapeHanger is null ? null : new List<ElementId>() { directShapeHanger.Id });

                // RefreshTrapezeWidth is passed as a callback, so the upper attachment logic can
                // refresh widths of this hanger.
                ClampCalculationResult upperAttachmentInfo = new TrapezeHangerUpperAttachmentLogic(hanger, RefreshTrapezeWidth).GetUpperAttachmentInfo(doc, attachPosition, rods, index, attachedElement, transform);
                double clampAttachmentPoint = upperAttachmentInfo.ClampAttachmentPoint.Z;
                double attachedElementDistance = upperAttachmentInfo.AdjustedDistance;
                // Deck offset applies only to anchor hardware fixed into a floor.
                double deckOffset = rodModel.RodTopHardware == RodTopHardware.Anchor && isFloor(attachedElement) ? anchorDeckOffsetSettings.DeckOffset : 0;
                // Lengths are computed when a position was found, or for non-anchor hardware whose
                // clamp point is not the zero point.
                if (attachPosition != null || (attachPosition is null && rodModel.RodTopHardware != RodTopHardware.Anchor && !upperAttachmentInfo.ClampAttachmentPoint.IsAlmostEqualTo(XYZ.Zero)))
                {
                    double attachmentShift = 0;
                    if (!rodModel.IsAttached.Value)
                    {
                        // The channel height of the last tier the rod covers, counted in the
                        // descending tier order.
                        double uncoveredHeight = orderedTiers[rodModel.TierCover + rodModel.TierStart - 1].GetTotalChannelHeight();

                        // For example, clamp Z 10, rod Z 2, tier distance 2.5, OffsetBot 0.2 and
                        // channel height 0.3 give 5.0, before the offsets of the tiers the rod
                        // does not cover are added back.
                        attachmentShift = clampAttachmentPoint - rod.Z - maxTierDistance - rodModel.OffsetBot - uncoveredHeight;
                        rodModel.ForUncovered(orderedTiers, tier =>
                        {
                            attachmentShift += tier.Offset;
                        });
                    }

                    double anchorOffset = GetAnchorOffset(rodModel);
                    double rodExtension = rodModel.RodTopHardware == RodTopHardware.Clamp ? beamSettings.BeamClampRodExtension : 0;
                    // The target top Z. For example, clamp 10, deck 0.1, anchor 0.05, shift 5,
                    // adjusted distance 0.2 and extension 0 give 4.95.
                    double distance = clampAttachmentPoint + deckOffset + anchorOffset - attachmentShift - attachedElementDistance + rodExtension;

                    //  It is required that user can resize the hanger so that bottom hardware elements are covered
                    if (rodModel.IsLengthOverridden == false)
                    {
                        double newLength = distance - rod.Z;
                        // A non-positive length drops by a further anchor offset. For example,
                        // -0.1 with offset 0.05 gives -0.15.
                        if (ScalarMath.IsLessThanEqualTo(newLength, 0))
                        {
                            newLength -= anchorOffset;
                        }
                        rodModel.Length = newLength;
                    }
                }
                else
                {
                    // With no attachment found, the top hardware type is derived again from the
                    // rod's anchor description.
                    rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);
                }
            });

            offsetCenter = GetGeometryCenterByCenter(GeometryUtils.ShiftByRodsSettings(hanger.Properties.Rods, XYZ.Zero, transform));
            rods = getDirectShapeRods(transform, offsetCenter);

            List<FieldPointModel> fieldPoints = hanger.Properties.FieldPoints;
            HashSet<int> rodIndexes = new HashSet<int>();

            rods.ForEach((rod, index) =>
            {
                TrapezeRodModel rodModel = hanger.Properties.Rods[index];
                // The field point is the rod top: the rod's lower point raised by its new length.
                Vector3 rodPoint = new XYZ(rod.X, rod.Y, rod.Z + rodModel.Length).AsVector3();
                rodModel.Point = rodPoint;

                if (fieldPoints != null)
                {
                    // Field points are keyed by rod index. A missing one is added and an existing
                    // one is moved.
                    FieldPointModel fieldPoint = fieldPoints.FirstOrDefault(f => f.Id == index);
                    if (fieldPoint == null)
                    {
                        fieldPoints.Add(new FieldPointModel(index, rodPoint));
                    }
                    else
                    {
                        fieldPoint.Point = rodPoint;
                    }
                }

                rodIndexes.Add(index);
            });

            // Stale points are removed only when there are more field points than rods. Their ids
            // are then checked against the current rod indexes.
            if (fieldPoints != null && fieldPoints.Count > rods.Count)
            {
                fieldPoints.RemoveAll(fp => !rodIndexes.Contains(fp.Id));
            }

            hanger.Properties.RefreshCouplingJamNutsQuantity();
        }

        /// <summary>
        /// Returns the anchor's offset in feet for plain anchors, the builder's rod offset for
        /// primary anchor hardware, and 0 for other hardware or when no anchor or builder is found.
        /// </summary>
        private double GetAnchorOffset(RodModel rod)
        {
            if (rod.RodTopHardware == RodTopHardware.Anchor)
            {
                Model.Anchors.Anchor anchor = Model.Anchors.Management.AnchorManager.GetInstance().GetAnchor(rod.Anchor);
                if (anchor == null)
                {
                    return 0;
                }
                return anchor.Offset[LengthUnits.DecimalFeet];
            }
            else if (PrimaryAnchorManager.GetInstance().RodTopHardwares.Contains(rod.RodTopHardware))
            {
                BraterioBuilder braterio = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rod.RodTopHardware, rod.Diameter, rod.Anchor);
                if (braterio == null)
                {
                    return 0;
                }

                return braterio.GetRodOffset();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Moves the center by half the difference between the effective left and right tier
        /// offsets. For example, a left offset of 0.25 and a right of 0.15, both rods of radius
        /// 0.02, give (0.23 - 0.13) / 2 = 0.05 subtracted from X. Unless the first tier is
        /// inverted, it also lowers the center by that tier's channel height.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            TrapezeModel tier = hanger.Properties.Trapezes.FirstOrDefault();
            double leftRadius = hanger.Properties.LeftRod.Diameter / 2;
            double rightRadius = hanger.Properties.RightRod.Diameter / 2;
            XYZ offsetCenter = center - new XYZ((tier.LeftOffset - leftRadius - (tier.RightOffset - rightRadius)) / 2, 0, 0);
            if (!tier.IsInverted.HasValue || !tier.IsInverted.Value)
            {
                offsetCenter -= new XYZ(0, 0, tier.GetTotalChannelHeight());
            }

            return offsetCenter;
        }

        /// <summary>
        /// For a single rectangular duct elbow in manual mode, the size comes from the elbow center
        /// line. Otherwise it is the group's sum of radii between extreme edges.
        /// </summary>
        private double GetMaxMepSize(RuleGroup group, XYZ origin, Transform revitLinkTransform, IEnumerable<Element> galrinix, bool isSingleManual)
        {
            Element mep = galrinix.FirstOrDefault();

            if (isSingleManual && mep.IsElbow() && MepFilter.IsRectMepSystem(mep, true))
            {
                Autodesk.Revit.DB.Line centerPoint = HangerAlignUtils.GetSquareDuctElbowCenterLine(mep, this.Settings.Rotation, Settings.IncludeInsulation.GetValueOrDefault(), revitLinkTransform, out XYZ elbowCenter);
                if (Settings.Rotation == HangerFittingRotation.DEFAULT)
                {
                    XYZ projection = centerPoint.Project(origin)?.XYZPoint;
                    // Twice the distance from the projected origin to the line's far end. For
                    // example, a length of 2 with the projection 0.5 from the start gives 3. It
                    // assumes the origin projects onto the line.
                    return (centerPoint.Length - centerPoint.GetEndPoint(0).DistanceTo(projection)) * 2;
                }
                else
                {
                    return centerPoint.Length;
                }
            }

            return group.ComputeSumOfRadiusBetweenExtremeEdges(Settings.IncludeInsulation.GetValueOrDefault());
        }

        private IEnumerable<GeometryObject> GetHangerRodAttachment(Transform transform, int index, TrapezeRodModel rod, XYZ rodTopCenter)
        {
            // The lifted transform raises hardware by ClampZOffset. Clamps, welds and primary
            // anchors use it, while bolts and strut nuts take the original transform with the
            // offset as an argument.
            Transform newTransform = Transform.CreateTranslation(XYZ.BasisZ.Multiply(rod.ClampZOffset)).Multiply(transform);
            // Each case returns no geometry when its builder is not registered. The default case
            // has no such check.
            switch (rod.RodTopHardware)
            {
                case RodTopHardware.Clamp:
                    IClampBuilder hangerClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rod.SideHangerClamp);
                    if (hangerClampBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return hangerClampBuilder.CreateGeometry(newTransform, rodTopCenter, rod, false);
                case RodTopHardware.Weld:
                    IClampBuilder hangerCenterClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rod.CenterHangerClamp);
                    if (hangerCenterClampBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return hangerCenterClampBuilder.CreateGeometry(newTransform, rodTopCenter, rod, false);
                case RodTopHardware.Bolt:
                    IHangerTopBoltBuilder boltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
                    if (boltBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return boltBuilder.CreateGeometry(transform, rodTopCenter, rod.ClampZOffset, rod.Diameter, null, null);
                case RodTopHardware.StrutNut:
                    IStrutNutBuilder strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");
                    if (strutNutBuilder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    //area between rods + trapeze offset + deviation defined by hardware height
                    return strutNutBuilder.CreateTrapezeAttachmentGeometry(transform, rodTopCenter, Constants.Geometry.Trapeze.INSIDE_WIDTH, rod.Diameter, rod.ClampZOffset, 0.0195);
                case RodTopHardware.Coupling:
                    // Couplings use the rod-to-rod attachment setting and the jam nut option from
                    // the attachment settings, read fresh through globalHangerSettings.
                    return BuildCoupler(transform, rod.CouplingRodToRodAttachment, rod.Diameter, rodTopCenter, globalHangerSettings.AttachmentSettings.UsingCouplerJamNut);
                case RodTopHardware.Anchor:
                    IAnchorBuilder builder = AnchorBuilderManager.GetInstance(Document).GetAnchorGeometry(rod.Anchor);
                    if (builder == null)
                    {
                        return Enumerable.Empty<GeometryObject>();
                    }

                    return builder.CreateGeometry(transform, rodTopCenter, rod.Diameter);
                default:
                    // Any other hardware is treated as a primary anchor.
                    List<GeometryObject> geometries = new List<GeometryObject>(PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rod.RodTopHardware, rod.Diameter, rod.Anchor).CreateGeometry(newTransform, rodTopCenter, Document));
                    PrimaryAnchorDimensionsBase secondaryParameters = PrimaryAnchorManager.GetInstance().GetAnchorByDescription(rod.Anchor, rod.Length).DimensionBase;
                    // A male connector that needs a secondary part gets a coupler sized by its
                    // first connection size, or 0 when none is listed.
                    if (secondaryParameters.RequireSecondary && secondaryParameters.ConnectorType == BoltConnectorType.Male)
                    {
                        Length connectionSize = new Length(secondaryParameters.ConnectionSizes?.FirstOrDefault() ?? 0, LengthUnits.FractionalFootInches);
                        geometries.AddRange(CouplerBuilderManager.BuildCoupler(connectionSize, rodTopCenter, newTransform));
                    }
                    return geometries;
            }
        }


        /// <summary>
        /// Each tier's width runs from its first covered rod's shift to its last covered rod's
        /// shift plus that rod's diameter. For example, shifts 0 and 2.7417 with a 0.0417 rod give
        /// 2.7833. Rod shifts are refreshed afterwards.
        /// </summary>
        private void RefreshTrapezeWidth()
        {
            hanger.Properties.Trapezes.ForEach(tier =>
            {
                TrapezeRodModel firstRod = hanger.Properties.Rods[tier.RodStart];
                TrapezeRodModel lastRod = hanger.Properties.Rods[tier.RodStart + tier.RodCover - 1];

                tier.TrapezeWidth = lastRod.Shift + lastRod.Diameter - firstRod.Shift;
            });

            hanger.Properties.RefreshRodsShifts();
        }

        /// <summary>
        /// Repeats BuildGeometry's local rod layout and half-turn for another builder, then applies
        /// the transform and flattens the points to the XY plane. It returns the first and last rod
        /// as the hanger's two edges.
        /// </summary>
        private static (XYZ startPoint, XYZ endPoint) getHangerEdges(TrapezeHangerBuilder trapezeHangerBuilder, Transform transform)
        {
            XYZ offsetCenter = Utils.GeometryUtils.ShiftByRodsSettings((trapezeHangerBuilder.Settings as TrapezeHangerSettings).Rods, XYZ.Zero, transform);
            XYZ offsetedCenter = trapezeHangerBuilder.GetGeometryCenterByCenter(offsetCenter);

            if (GeometryUtils.IsInSouthEastDirection(transform))
            {
                transform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI, offsetedCenter));
            }

            IEnumerable<XYZ> rodsCenterPoints = trapezeHangerBuilder.getDirectShapeRods(Transform.CreateTranslation(XYZ.Zero), offsetedCenter)
                .Select(c => GeometryUtils.ProjectOntoXYPlane(transform.OfPoint(c)));

            return (rodsCenterPoints.First(), rodsCenterPoints.Last());
        }

        /// <summary>
        /// Signed movement of one edge. It is positive when the edge moved away from the other
        /// edge, negative when it moved toward it, and null when the movement is not along the
        /// hanger. For example, left old (0,0), new (-0.1,0) and right new (2,0) give +0.1. An
        /// unchanged edge gives 0.
        /// </summary>
        private static double? getStrutShift(XYZ oldRod, XYZ newRod, XYZ newOtherRod)
        {
            XYZ oldDirection = oldRod.DirectionTo(newRod);
            XYZ newDirection = newRod.DirectionTo(newOtherRod);
            bool? areDirectionsEqual = oldDirection.IsParallelTo(newDirection) || oldDirection.IsAlmostEqualTo(XYZ.Zero)
                ? oldDirection.IsAlmostEqualTo(newDirection.Negate())
                : (bool?)null;

            if (areDirectionsEqual.HasValue)
            {
                double oldDistance = oldRod.DistanceTo(newRod);
                return areDirectionsEqual.Value
                    ? oldDistance
                    : -oldDistance;
            }

            return null;
        }

        /// <summary>
        /// Builds a throwaway builder on cloned settings, sharing this builder's DirectShape,
        /// document and the given group. The new layout can then be placed without changing this
        /// builder's state.
        /// </summary>
        private static TrapezeHangerBuilder createTemporaryUpdatedBuilder(TrapezeHangerBuilder trapezeHangerBuilder, RuleGroup group, double newTrapezeWidth)
        {
            TrapezeHangerBuilder newBuilder = new TrapezeHangerBuilder();
            newBuilder.hanger = new DefaultHanger()
            {
                Properties = trapezeHangerBuilder.Settings.Clone() as TrapezeHangerSettings
            };
            newBuilder.snappedMepGroup = group;
            newBuilder.DirectShape = trapezeHangerBuilder.DirectShape;
            newBuilder.Document = trapezeHangerBuilder.Document;
            // The right rod shift comes from the proposed width, the same way
            // RefreshSnappingProperties derives it.
            newBuilder.hanger.Properties.RightRod.Shift = newTrapezeWidth - trapezeHangerBuilder.hanger.Properties.RightRod.Diameter;
            newBuilder.hanger.Properties.Trapezes.ForEach(tier =>
            {
                TrapezeRodModel firstRod = trapezeHangerBuilder.hanger.Properties.Rods[tier.RodStart];
                TrapezeRodModel lastRod = trapezeHangerBuilder.hanger.Properties.Rods[tier.RodStart + tier.RodCover - 1];

                tier.TrapezeWidth = lastRod.Shift + lastRod.Diameter - firstRod.Shift;
            });

            return newBuilder;
        }

        /// <summary>
        /// Compares the hanger's current edges with the edges it would have at the new width. Both
        /// shifts stay null when either transform is unavailable, and a failure reading the current
        /// transform is only logged.
        /// </summary>
        private (double? leftStrut, double? rightStrut) getStrutShiftByUpdatedWidth(double newTrapezeWidth, XYZ origin, RuleGroup group)
        {
            double? leftStrut = null;
            double? rightStrut = null;

            Transform trapezeHangerTransform = null;
            try
            {
                trapezeHangerTransform = DirectShape?.ExtractHangerTransform();
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }

            TrapezeHangerBuilder newBuilder = createTemporaryUpdatedBuilder(this, group, newTrapezeWidth);
            Transform newTrapezeHangerTransform = newBuilder.GetNewAlignedDirectShapeTransform(origin);

            if (trapezeHangerTransform != null && newTrapezeHangerTransform != null)
            {
                (XYZ oldHangerLeftEdge, XYZ oldHangerRightEdge) = getHangerEdges(this, trapezeHangerTransform);
                (XYZ newHangerLeftEdge, XYZ newHangerRightEdge) = getHangerEdges(newBuilder, newTrapezeHangerTransform);

                leftStrut = getStrutShift(oldHangerLeftEdge, newHangerLeftEdge, newHangerRightEdge);
                rightStrut = getStrutShift(oldHangerRightEdge, newHangerRightEdge, newHangerLeftEdge);
            }

            return (leftStrut, rightStrut);
        }

        /// <summary>
        /// Decides, per the global update mode, whether the existing hanger can keep its width.
        /// newTrapezeWidth receives the strut-to-strut distance.
        /// </summary>
        private void processCustomUpdateOption(XYZ origin, RuleGroup group, double newTrapezeWidth, double newGalrinixDistance)
        {
            GlobalHangerSettings globalHangerSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            double? limitLeftStrut = null;
            double? limitRightStrut = null;
            bool isLimitSatisfied = false;

            if (globalHangerSettings.TrapezeUpdateMode != TrapezeUpdateMode.DEFAULT)
            {
                (limitLeftStrut, limitRightStrut) = getStrutShiftByUpdatedWidth(newTrapezeWidth, origin, group);
                // Both edge movements must be known and fit within the current strut of their
                // side. For example, a strut of 0.1 allows an edge movement of up to 0.1.
                isLimitSatisfied = limitLeftStrut.HasValue
                    && limitRightStrut.HasValue
                    && limitLeftStrut <= hanger.Properties.LeftRod.Strut
                    && limitRightStrut <= hanger.Properties.RightRod.Strut;
            }

            switch (globalHangerSettings.TrapezeUpdateMode)
            {
                case TrapezeUpdateMode.ONLY_INCREASE:
                    IsCustomUpdateTriggered = isLimitSatisfied;

                    break;
                case TrapezeUpdateMode.INCREASE_DECREASE_BY_STRUT:
                    // Additionally, neither edge may move inward beyond the tolerance.
                    IsCustomUpdateTriggered = isLimitSatisfied
                        && ScalarMath.IsGreaterThanEqualTo(limitLeftStrut.Value, 0, Constants.Geometry.TRAPEZE_HANGER_UPDATE_TOLERANCE)
                        && ScalarMath.IsGreaterThanEqualTo(limitRightStrut.Value, 0, Constants.Geometry.TRAPEZE_HANGER_UPDATE_TOLERANCE);

                    break;
                case TrapezeUpdateMode.INCREASE_DECREASE:
                    // Additionally, the new span must not be smaller, within tolerance, than the
                    // span stored by the last refresh.
                    bool isDistanceSatisfied = ScalarMath.IsGreaterThanEqualTo(newGalrinixDistance, hanger.Properties.MepGroupSettings.DistanceBetweenGalrinix, Constants.Geometry.TRAPEZE_HANGER_UPDATE_TOLERANCE);
                    IsCustomUpdateTriggered = isLimitSatisfied
                        && isDistanceSatisfied;

                    break;
                case TrapezeUpdateMode.DEFAULT:
                default:
                    IsCustomUpdateTriggered = false;
                    break;
            }
        }

        /// <summary>
        /// Moves along dir by half of the width plus both tier offsets minus both radii, back by
        /// the rod radius plus its own offset, and down by trapezedRodOffsetBot. For example, with
        /// dir -X, width 3, offsets 0.25, radii 0.02 and rod offset 0.23, X ends at center.X - 1.73
        /// + 0.25.
        /// </summary>
        private XYZ getRodCenter(XYZ center, XYZ dir, double cylinderRadius, double trapezedRodOffset, double trapezedRodOffsetBot)
        {
            TrapezeModel tier = hanger.Properties.Trapezes.FirstOrDefault();
            double leftRadius = hanger.Properties.LeftRod.Diameter / 2;
            double rightRadius = hanger.Properties.RightRod.Diameter / 2;
            double delta = (hanger.Properties.Width + tier.LeftOffset + tier.RightOffset - leftRadius - rightRadius) / 2;
            XYZ move = dir.Multiply(delta);
            XYZ space = dir.Multiply(-cylinderRadius - trapezedRodOffset);
            XYZ height = new XYZ(0, 0, trapezedRodOffsetBot);
            return center + move + space - height;
        }

        /// <summary>
        /// For each rod, sums the offsets of tiers 0 through tiersCount - TierCover - TierStart.
        /// Subtracting OffsetBot minus that sum lifts the rod's lower point. For example, 3 tiers
        /// with cover 2 and start 0 sum tiers 1 and 0. Offsets 0.5 and 1 with OffsetBot 0.2 raise Z
        /// by 1.3.
        /// </summary>
        private List<XYZ> getDirectShapeRods(Transform transform, XYZ center)
        {
            TrapezeModel tier = hanger.Properties.Trapezes.FirstOrDefault();
            int tiersCount = hanger.Properties.Trapezes.Count();
            double leftRadius = hanger.Properties.LeftRod.Diameter / 2;

            return hanger.Properties.Rods.Select(rod =>
            {
                int rodCoveredTier = tiersCount - rod.TierCover - rod.TierStart;
                double coveredTiers = 0;
                for (int i = rodCoveredTier; i >= 0; i--)
                {
                    coveredTiers += hanger.Properties.Trapezes[i].Offset;
                }

                XYZ rodCenter = getRodCenter(center, -XYZ.BasisX, rod.Diameter / 2, tier.LeftOffset - leftRadius + rod.Shift, rod.OffsetBot - coveredTiers);
                return transform.OfPoint(rodCenter);
            }).ToList();
        }

        /// <summary>
        /// Rounds up, to multiples of the StrutRounding setting read as decimal inches, around the
        /// given distance between rods.
        /// </summary>
        private RoundAdjustmentResult RoundRodsOffsets(Length distanceBetweenRods, double leftStrut, double rightStrut, RoundingConfiguration roundingSettings)
        {
            DirectShapeControl.Geometry.Utils.TierRounder tierRounder = new DirectShapeControl.Geometry.Utils.TierRounder(RoundingMode.Up);
            Length roundTo = new Length((double)roundingSettings.StrutRounding, LengthUnits.DecimalInches);
            return tierRounder.AdjustForRoundedTotal(new Length(leftStrut, LengthUnits.DecimalFeet), distanceBetweenRods, new Length(rightStrut, LengthUnits.DecimalFeet), roundTo);
        }

        /// <summary>
        /// Tiers starting at the first rod with the largest left offset, and tiers ending at the
        /// last rod with the largest right offset, are rounded together against the rounded total.
        /// Ties within tolerance all receive the new value. The local hanger is the settings
        /// object, not the field.
        /// </summary>
        private void RoundTiersOffsets(Length roundedTotal, RoundingConfiguration roundingSettings)
        {
            TrapezeHangerSettings hanger = this.hanger.Properties;
            DirectShapeControl.Geometry.Utils.TierRounder tierRounder = new DirectShapeControl.Geometry.Utils.TierRounder(RoundingMode.Up);
            Length roundTo = new Length((double)roundingSettings.StrutRounding, LengthUnits.DecimalInches);

            double offsetLeftMax = double.NegativeInfinity;
            double offsetRightMax = double.NegativeInfinity;

            List<TrapezeModel> tiersLeft = new List<TrapezeModel>();
            List<TrapezeModel> tiersRight = new List<TrapezeModel>();

            foreach (TrapezeModel tier in hanger.Trapezes)
            {
                if (tier.RodStart == 0)
                {
                    if (ScalarMath.IsGreaterThan(tier.LeftOffset, offsetLeftMax))
                    {
                        offsetLeftMax = tier.LeftOffset;

                        tiersLeft.Clear();
                        tiersLeft.Add(tier);
                    }
                    else if (ScalarMath.IsAlmostEqualTo(tier.LeftOffset, offsetLeftMax))
                    {
                        tiersLeft.Add(tier);
                    }
                }

                if (tier.RodStart + tier.RodCover == hanger.Rods.Count)
                {
                    if (ScalarMath.IsGreaterThan(tier.RightOffset, offsetRightMax))
                    {
                        offsetRightMax = tier.RightOffset;

                        tiersRight.Clear();
                        tiersRight.Add(tier);
                    }
                    else if (ScalarMath.IsAlmostEqualTo(tier.RightOffset, offsetRightMax))
                    {
                        tiersRight.Add(tier);
                    }
                }
            }

            RoundAdjustmentResult result = tierRounder.AdjustForRoundedTotal(new Length(offsetLeftMax, LengthUnits.DecimalFeet), roundedTotal, new Length(offsetRightMax, LengthUnits.DecimalFeet), roundTo);
            double newLeft = result.NewLeftAdjustment[LengthUnits.DecimalFeet];
            double newRight = result.NewRightAdjustment[LengthUnits.DecimalFeet];

            tiersLeft.ForEach(t => t.LeftOffset = newLeft);
            tiersRight.ForEach(t => t.RightOffset = newRight);
        }

        /// <summary>
        /// Read fresh on every access, so the coupling case sees the current stored settings.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();
    }
}
