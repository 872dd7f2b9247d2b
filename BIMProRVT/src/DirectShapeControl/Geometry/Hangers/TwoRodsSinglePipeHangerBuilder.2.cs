/*
 * Builds Revit geometry for a single-pipe hanger carried by two rods, and works out where each rod
 * attaches above it. BuildGeometry combines the hanger body and shared rod geometry with each
 * rod's own top hardware and optional coupler, placing each rod through the abstract getRodCenter.
 * RefreshAttachmentProperties maps each rod's base into world space and looks for what lies above
 * it: a beam, another hanger's rod or trapeze, or a floor or anchor target. It writes the chosen
 * hardware, clamp offsets and rod length into that rod's RodModel, then stores the rod top points
 * in the settings. The RodModel objects are changed in place, so later geometry builds reflect
 * whatever the last refresh wrote.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.Anchors.Management;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.Clamp.HangerClampBuilders;
using DirectShapeControl.Geometry.Couplers.Management;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.PrimaryAnchors;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Anchors.Management;
using DirectShapeControl.Model.Couplers;
using DirectShapeControl.Model.Couplers.Management;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Static;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.Hangers
{
    /// <summary>
    /// Derived builders supply the hanger model and the rod placement; this base drives geometry,
    /// snapping and attachment for both rods.
    /// </summary>
    public abstract class TwoRodsSinglePipeHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// Hanger model whose properties and dimensions are read when building geometry and
        /// updating sizes.
        /// </summary>
        protected abstract TwoRodsSinglePipeHanger twoRodsHanger { get; }

        /// <summary>
        /// Returns a rod's base center in local coordinates, with true for the first (left) rod and
        /// false for the second. Geometry building and attachment refresh both call it, so the rods
        /// are drawn where their attachments were computed.
        /// </summary>
        protected abstract XYZ getRodCenter(XYZ center, bool isFirstRod);

        public TwoRodsSinglePipeHangerBuilder()
        {
        }

        /// <summary>
        /// Body and shared rod geometry come first, then each rod's top hardware and coupler, all
        /// built around the same geometry center.
        /// </summary>
        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            var geometry = new List<GeometryObject>();
            var geometryCenter = GetGeometryCenterByCenter(center);

            geometry.AddRange(twoRodsHanger.CreateHangerGeometry(geometryCenter, transform));
            geometry.AddRange(twoRodsHanger.CreateRod(geometryCenter, transform));
            // The first rod uses Properties.Rod and the second uses Properties.SecondRod, matching
            // the isFirstRod flag passed to getRodCenter.
            geometry.AddRange(BuildSeparateRodGeometry(transform, geometryCenter, twoRodsHanger.Properties.Rod, true));
            geometry.AddRange(BuildSeparateRodGeometry(transform, geometryCenter, twoRodsHanger.Properties.SecondRod, false));

            return geometry;
        }

        /// <summary>
        /// Updates the pipe size, elevation and hardware quantities after the base class refreshes
        /// the snapped MEP element.
        /// </summary>
        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

            // The settings are cast without a check and then used on every path, so this builder
            // expects TwoRodsSinglePipeHangerSettings.
            var snappedSettings = Settings as TwoRodsSinglePipeHangerSettings;
            if (snappedMep != null)
            {
                // Takes the width of the outer MEP size and counts insulation only when
                // IncludeInsulation is true; a null value counts as false.
                snappedSettings.MepSize = Galrinix.Revit.MepUtils.GetOuterMepSize(snappedMep, snappedSettings.IncludeInsulation ?? false, true).Width;
                // Hanger dimensions are recomputed only when an MEP element was snapped; otherwise
                // the previous size stays.
                twoRodsHanger.UpdateDimensions();
            }

            // Runs after the size update, so the elevation reads the new MEP size whenever one was
            // snapped.
            AssignElevationFloor(snappedSettings, origin, galrinix);
            snappedSettings.RefreshHardwareQuantity();
        }

        /// <summary>
        /// Refreshes both rods against their upper targets, then records the rod top points, using
        /// the hanger's transform to reach world coordinates.
        /// </summary>
        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            // The local center is taken at the origin, and the transform then places both rod
            // points in world space.
            var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
            var leftRodPoint = transform.OfPoint(getRodCenter(geometryCenter, true));
            var rightRodPoint = transform.OfPoint(getRodCenter(geometryCenter, false));
            var settings = Settings as TwoRodsSinglePipeHangerSettings;

            var leftDeckOffset = RefreshRodAttachment(doc, transform, directShapeHanger, leftRodPoint, settings.Rod, settings);
            var rightDeckOffset = RefreshRodAttachment(doc, transform, directShapeHanger, rightRodPoint, settings.SecondRod, settings);
            // Keeps the larger deck offset of the two rods; for example, 0.25 ft on a
            // floor-attached left rod and 0 on the right gives 0.25.
            var deckOffset = leftDeckOffset > rightDeckOffset ? leftDeckOffset : rightDeckOffset;
            SetFieldPoints(settings, leftRodPoint, rightRodPoint, transform, deckOffset);
        }

        /// <summary>
        /// For this builder the given center is also the geometry center.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            return center;
        }

        /// <summary>
        /// Chooses the top-of-rod geometry builder from RodTopHardware and returns its geometry at
        /// rodTopCenter.
        /// </summary>
        protected IEnumerable<GeometryObject> GetHangerRodAttachment(Transform transform, RodModel rodModel, XYZ rodTopCenter)
        {
            // Composes a world-Z shift by ClampZOffset after the hanger transform. Only the clamp,
            // weld, heavy and default branches use this shifted transform; the others pass
            // ClampZOffset as an argument or ignore it.
            var rodTopCenterTransform = Transform.CreateTranslation(XYZ.BasisZ.Multiply(rodModel.ClampZOffset)).Multiply(transform);

            switch (rodModel.RodTopHardware)
            {
                case RodTopHardware.Clamp:
                    var sideHangerClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp);
                    return sideHangerClampBuilder.CreateGeometry(rodTopCenterTransform, rodTopCenter, rodModel, false);

                case RodTopHardware.Weld:
                case RodTopHardware.Heavy:
                    var centerHangerClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.CenterHangerClamp);
                    return centerHangerClampBuilder.CreateGeometry(rodTopCenterTransform, rodTopCenter, rodModel, false);

                case RodTopHardware.Bolt:
                    var topHardwareBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
                    return topHardwareBuilder.CreateGeometry(transform, rodTopCenter, rodModel.ClampZOffset, rodModel.Diameter, null, null);

                case RodTopHardware.StrutNut:
                    var strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");
                    return strutNutBuilder.CreateTrapezeAttachmentGeometry(
                        transform, rodTopCenter, Constants.Geometry.Trapeze.INSIDE_WIDTH, rodModel.Diameter, rodModel.ClampZOffset, 0.0195);

                case RodTopHardware.Coupling:
                    // The coupler is looked up by the rod's coupling name and its diameter in
                    // decimal feet; when none matches, the rod top gets no geometry.
                    var coupler = CouplerManager.GetInstance().GetCouplerByDiameter(rodModel.CouplingRodToRodAttachment, new Length(rodModel.Diameter, LengthUnits.DecimalFeet));

                    if (coupler != null)
                    {
                        var couplerBuilder = CouplerBuilderManager.GetInstance().GetCouplerGeometryByName(coupler.Number);
                        return couplerBuilder.CreateGeometry(transform, rodTopCenter);
                    }

                    return Enumerable.Empty<GeometryObject>();

                case RodTopHardware.Anchor:
                    return AnchorBuilderManager.GetInstance(Document)
                        .GetAnchorGeometry(rodModel.Anchor)
                        .CreateGeometry(transform, rodTopCenter, rodModel.Diameter);

                default:
                    // Any other hardware value goes to the primary anchor builder chosen by
                    // hardware, diameter and anchor name.
                    return PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rodModel.RodTopHardware, rodModel.Diameter, rodModel.Anchor)
                        .CreateGeometry(rodTopCenterTransform, rodTopCenter, Document);
            }
        }

        /// <summary>
        /// Returns the vertical anchor offset in feet that is added to the rod length. It returns 0
        /// when the anchor name is empty or unknown, when no primary anchor builder exists, or when
        /// the hardware is neither kind.
        /// </summary>
        private double GetAnchorOffset(RodModel rodModel)
        {
            if (rodModel.RodTopHardware == RodTopHardware.Anchor && !String.IsNullOrEmpty(rodModel.Anchor))
            {
                var anchor = AnchorManager.GetInstance().GetAnchor(rodModel.Anchor);

                if (anchor == null)
                {
                    return 0.0;
                }

                return anchor.Offset[LengthUnits.DecimalFeet];
            }
            else if (PrimaryAnchorManager.GetInstance().RodTopHardwares.Contains(rodModel.RodTopHardware))
            {
                var braterioBuilder = PrimaryAnchorBuilderManager.GetInstance().GetBuilder(rodModel.RodTopHardware, rodModel.Diameter, rodModel.Anchor);

                if (braterioBuilder == null)
                {
                    return 0.0;
                }

                return braterioBuilder.GetRodOffset();
            }

            return 0.0;
        }

        /// <summary>
        /// Returns the Z of the rod top at its upper attachment, or 0 when none is found; callers
        /// treat 0 as no attachment. Along the way it may change the rod's hardware and clamp
        /// fields. Beams lead to weld or heavy clamps, hanger DirectShapes to rod-to-rod or
        /// hanger-to-hanger links, and otherwise beams near the rod are searched when a detection
        /// mode is enabled.
        /// </summary>
        private double GetUpperAttachmentInfo(Document doc, Element attachElement, MonoHangerSettings settings, RodModel rodModel, XYZ rod, XYZ attachPoint, Transform transform)
        {
            var globalHangerSettings = new GlobalHangerSettingStoringUtils(false);
            var beamSettings = globalHangerSettings.GetSettings().AutomatedBeamDetectionSettings;
            Element sourceElement = null;
            // Only the first MEP id is used. Without a source element the method returns 0 before
            // touching the rod's hardware.
            var sourceMepId = settings.MepIds.FirstOrDefault();

            if (!String.IsNullOrEmpty(sourceMepId))
            {
                sourceElement = doc.GetElement(sourceMepId);
            }

            if (sourceElement == null)
            {
                return 0.0;
            }

            // The pipe's location line is passed to the clamp calculations below.
            Line pipeLine = ElementLocation.GetLocationCurveLine(sourceElement);

            if (attachElement != null && TopClampUtils.IsBeamCategory(attachElement))
            {
                var weldBeamOffset = GetWeldBeamAttachment(attachElement, attachPoint, rodModel, doc, pipeLine, beamSettings, rod, transform);

                // A 0 from the weld path is not retried through the other branches and ends in the
                // final return of 0.
                if (weldBeamOffset != 0.0)
                {
                    return weldBeamOffset;
                }
            }
            else if (attachElement != null && attachElement is DirectShape directShapeHanger)
            {
                var rodToRodAttachRodModels = GetRodToRodAttachment(directShapeHanger, attachPoint, rodModel);

                if (rodToRodAttachRodModels)
                {
                    // A rod-to-rod coupling ends at the other rod's point, so its Z is the top.
                    return attachPoint.Z;
                }

                return GetHangerToHangerAttachment(directShapeHanger, attachPoint, rodModel, globalHangerSettings.GetSettings(), beamSettings.ChangesByDockablePanelValue);
            }
            else if (beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting > 0.0
                || beamSettings.ManualAttachFunctionality || beamSettings.ChangesByDockablePanelValue)
            {
                var previousClamp = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) as IHangerClampBuilder;
                // Tolerance bounds come from the side clamp builder for this rod diameter and are
                // 0 when it is not an IHangerClampBuilder.
                var minTolerance = previousClamp?.GetMinTolerance(rodModel.Diameter) ?? 0.0;
                var maxTolerance = previousClamp?.GetMaxTolerance(rodModel.Diameter) ?? 0.0;
                // Manual attach uses the clamp's maximum; otherwise the larger value wins, so a
                // clamp maximum of 0.5 and a setting of 0.75 give 0.75.
                var tolerance = beamSettings.ManualAttachFunctionality ? maxTolerance : Math.Max(maxTolerance, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
                // Elements are gathered inside a vertical cylinder of that radius around the rod
                // base, with an effectively unbounded height.
                var intersectedElements = GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, tolerance, Single.MaxValue, true);

                if (intersectedElements.Any())
                {
                    // The top-of-beam choice comes from the rod itself when panel changes are
                    // flagged, and from the global setting otherwise.
                    var beamSetting = beamSettings.ChangesByDockablePanelValue ? rodModel.ClampTopOfBeam.GetValueOrDefault() : beamSettings.TopOfBeam;
                    var clampCalculationResults = intersectedElements.Select(element =>
                        BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, element, beamSetting, transform, true, pipeLine, null, false, SideTopClampAttachment.None)).ToList();
                    ClampCalculationResult minResult = null;
                    var minDistance = Double.MaxValue;

                    foreach (var result in clampCalculationResults)
                    {
                        var originalDistance = GeometryUtils.ProjectOntoXYPlane(result.ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(rod));
                        var distance3d = result.ClampAttachmentPoint.DistanceTo(rod);

                        // The horizontal distance must lie between minTolerance and tolerance, or
                        // within 0.01 of minTolerance.
                        if (originalDistance <= tolerance && originalDistance >= minTolerance || originalDistance.IsAlmostEqualTo(minTolerance, 0.01))
                        {
                            // Keeps the candidate nearest in 3D that lies below any existing
                            // attach point and whose clamp bottom (attachment Z minus
                            // AdjustedDistance) stays above the rod base.
                            if (distance3d < minDistance && (attachPoint == null || result.ClampAttachmentPoint.Z < attachPoint.Z) &&
                                result.ClampAttachmentPoint.Z - result.AdjustedDistance > rod.Z)
                            {
                                minResult = result;
                                minDistance = distance3d;
                            }
                        }
                    }

                    // If the rod refuses side hardware, no field is copied and the method returns
                    // 0.
                    if (minResult != null && rodModel.TrySetSideHardware(RodTopHardware.Clamp))
                    {
                        rodModel.ClampZOffset = minResult.AdjustedDistance;
                        rodModel.UpperAttachmentWidth = minResult.AdjustedDistance;
                        rodModel.BeamProfileLength = minResult.BeamProfileLength;
                        rodModel.ClampAngle = minResult.ClampAngle;
                        rodModel.CloseClampAttachment = minResult.CloseClampAttachment;
                        rodModel.ClampTopOfBeam = minResult.TopOfBeam;
                        rodModel.BeamType = minResult.BeamType;
                        // Rod top Z is the attachment point minus the clamp depth; for example,
                        // 12.0 and an AdjustedDistance of 0.2 give 11.8.
                        return minResult.ClampAttachmentPoint.Z - minResult.AdjustedDistance;
                    }
                }
            }
            else
            {
                // With no attach element and no detection mode enabled, the rod goes back to its
                // original hardware.
                rodModel.RodTopHardware = rodModel.OriginalRodTopHardware;
            }

            return 0.0;
        }

        /// <summary>
        /// Picks a heavy clamp, or failing that a weld, on a beam directly above, and returns the
        /// resulting rod top Z or 0.
        /// </summary>
        private static double GetWeldBeamAttachment(Element attachElement, XYZ attachPoint, RodModel rodModel, Document doc, Line pipeLine, AutomatedBeamDetectionSettings beamSettings, XYZ rod, Transform transform)
        {
            // Clearance between a point one inch (1/12 ft) below the beam attach point and the rod
            // base; attach at 10.0 and rod at 8.0 give about 1.917.
            var heavyWeldOffset = attachPoint.Z - 1.0 / 12.0 - rod.Z;

            // Skipped when AlwaysBeamClamp is set, unless panel changes are flagged, and also when
            // there is no positive clearance.
            if ((!beamSettings.AlwaysBeamClamp || beamSettings.ChangesByDockablePanelValue) && heavyWeldOffset > 0)
            {
                // Heavy clamp is tried before weld; if the rod allows neither, nothing is set and
                // 0 is returned.
                if (rodModel.TrySetCenterHardware(RodTopHardware.Heavy))
                {
                    // If this builder is missing, the hardware stays Heavy but ClampZOffset keeps
                    // its previous value, which the return below then uses.
                    var heavyClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName("Heavy Beam Clamp") as HangerHeavyClampBuilder;

                    if (heavyClampBuilder != null)
                    {
                        rodModel.ClampZOffset = heavyClampBuilder.GetRodOffset();
                        var clampInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, attachElement, false, transform, true, pipeLine,
                            null, false, SideTopClampAttachment.Center);

                        rodModel.ClampAngle = clampInfo.ClampAngle;
                        rodModel.BeamProfileLength = clampInfo.BeamProfileLength;
                        rodModel.UpperAttachmentWidth = clampInfo.AdjustedDistance;
                        rodModel.BeamType = clampInfo.BeamType;
                    }
                }
                else if (rodModel.TrySetCenterHardware(RodTopHardware.Weld))
                {
                    // A weld drops the rod top one inch, which is 1/12 ft, below the attach point.
                    rodModel.ClampZOffset = (new Length("1\"", LengthUnits.FractionalFootInches))[LengthUnits.DecimalFeet];
                    rodModel.BeamType = BeamsLogicManager.GetInstance().GetBeamType(doc, attachElement, pipeLine);
                }
                else
                {
                    return 0.0;
                }

                // Both the heavy and weld paths end here with a centered, non-top-of-beam
                // attachment.
                rodModel.CloseClampAttachment = SideTopClampAttachment.Center;
                rodModel.ClampTopOfBeam = false;
                // For a weld at 10.0 this gives about 9.917.
                return attachPoint.Z - rodModel.ClampZOffset;
            }

            return 0.0;
        }

        /// <summary>
        /// Attaches the rod under the first trapeze of another hanger and returns the rod top Z, or
        /// 0 when the hanger is not a trapeze, has no trapeze, or yields no point.
        /// </summary>
        private static double GetHangerToHangerAttachment(DirectShape directShapeHanger, XYZ attachPoint, RodModel rodModel, GlobalHangerSettings globalHangerSettings, bool isChangesByDockablePanelValue)
        {
            var trapezeHangerSettings = HangerParametersUtils.GetHangerProperties(directShapeHanger) as TrapezeHangerSettings;

            if (trapezeHangerSettings == null)
            {
                return 0.0;
            }

            var targetTrapeze = trapezeHangerSettings.Trapezes.FirstOrDefault();

            if (targetTrapeze == null)
            {
                return 0.0;
            }

            var boltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
            var nutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");
            // A strut nut is used only for tier type None or DoubleStrut, and only when the
            // requested mode is StrutNut. That request comes from the rod when panel changes are
            // flagged and from the global hanger-to-hanger mode otherwise.
            var useStrutNut = (targetTrapeze.Type == TrapezeHangerTierTypes.None || targetTrapeze.Type == TrapezeHangerTierTypes.DoubleStrut) &&
                (globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue ? rodModel.RodTopHardware == RodTopHardware.StrutNut : globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut);
            // The length shift is the nut height when a strut nut is used and the bolt shift for
            // the rod diameter otherwise.
            var lengthShift = useStrutNut ? nutBuilder.GetHeightWithOffset() :
                boltBuilder.GetLenghtShift(rodModel.Diameter, null, null);
            // Item1 is the vertical shift from attachPoint and Item2 the clamp offset; an Item1 of
            // 0 means no attachment.
            var attachData = targetTrapeze.GetStrutNutAttachmentPoint(lengthShift, useStrutNut);

            if (attachData.Item1 != 0)
            {
                rodModel.ClampZOffset = attachData.Item2;
                rodModel.RodTopHardware = useStrutNut ? RodTopHardware.StrutNut : RodTopHardware.Bolt;
                rodModel.CloseClampAttachment = SideTopClampAttachment.None;
                rodModel.ClampTopOfBeam = false;
                rodModel.BeamType = BeamTypes.None;
                // Rod top is attachPoint.Z shifted by Item1.
                return attachPoint.Z + attachData.Item1;
            }

            return 0;
        }

        /// <summary>
        /// Returns true only when the target hanger has a rod point with the same XY as
        /// attachPoint, within 0.001, and a coupler is chosen; only then are the rod's fields
        /// changed.
        /// </summary>
        private bool GetRodToRodAttachment(DirectShape directShapeHanger, XYZ attachPoint, RodModel rodModel)
        {
            var data = HangerParametersUtils.GetRodsPointData(directShapeHanger);

            if (data.IsNullOrEmpty())
            {
                return false;
            }

            // Points are compared in the XY plane only, so a rod directly above or below still
            // matches.
            var selectedPoint = data.Select(p => GeometryUtils.ProjectOntoXYPlane(p.Point.AsXYZ()))
                .Where(p => p.IsAlmostEqualTo(GeometryUtils.ProjectOntoXYPlane(attachPoint), 0.001)).FirstOrDefault();

            if (selectedPoint == null)
            {
                return false;
            }

            // The coupler decision uses the global settings, which are read afresh here.
            var useCoupler = rodModel.UseCouplerForRodToRodConnection(globalHangerSettings);

            if (useCoupler)
            {
                rodModel.ClampZOffset = 0.0;
                rodModel.RodTopHardware = RodTopHardware.Coupling;
                rodModel.CloseClampAttachment = SideTopClampAttachment.None;
                rodModel.ClampTopOfBeam = false;
                rodModel.BeamType = BeamTypes.None;
            }

            return useCoupler;
        }

        /// <summary>
        /// Stores the pipe bottom's height above its level as ElevationFloor; an empty element list
        /// leaves the value unchanged.
        /// </summary>
        private void AssignElevationFloor(TwoRodsSinglePipeHangerSettings settings, XYZ origin, IEnumerable<Element> galrinix)
        {
            var element = galrinix.FirstOrDefault();

            if (element != null)
            {
                // Half the MEP size below the origin; an origin Z of 12 with a size of 0.5 gives
                // 11.75.
                var elevationPoint = new XYZ(origin.X, origin.Y, origin.Z - twoRodsHanger.HangerDimensions.MepSize.Value / 2.0);
                // A missing level counts as elevation 0, so with a level at 10 the result above
                // would be 1.75.
                var elevationLevel = Galrinix.Revit.MepUtils.GetMepLevel(element)?.ProjectElevation ?? 0.0;
                settings.ElevationFloor = elevationPoint.Z - elevationLevel;
            }
        }

        /// <summary>
        /// Rod top points are base plus rod length; entry 0 is the left rod and entry 1 the right.
        /// </summary>
        private void SetFieldPoints(TwoRodsSinglePipeHangerSettings settings, XYZ leftRodPoint, XYZ rightRodPoint, Transform transform, double deckOffset)
        {
            var leftPoint = (leftRodPoint + new XYZ(0, 0, settings.Rod.Length)).AsVector3();
            var rightPoint = (rightRodPoint + new XYZ(0, 0, settings.SecondRod.Length)).AsVector3();

            settings.Rod.Point = leftPoint;
            settings.SecondRod.Point = rightPoint;

            // A null list leaves only the rod points updated. A non-empty list is expected to hold
            // at least two entries.
            if (settings.FieldPoints != null)
            {
                if (settings.FieldPoints.Any())
                {
                    settings.FieldPoints[0].Point = leftPoint;
                    settings.FieldPoints[1].Point = rightPoint;
                }
                else
                {
                    // Indices 0 and 1 match the order used when updating an existing list.
                    settings.FieldPoints.Add(new FieldPointModel(0, leftPoint));
                    settings.FieldPoints.Add(new FieldPointModel(1, rightPoint));
                }
            }
        }

        /// <summary>
        /// Resolves one rod's upper target, sets its hardware through GetUpperAttachmentInfo, then
        /// recomputes its length unless it is overridden. Returns the deck offset for that rod.
        /// </summary>
        private double RefreshRodAttachment(Document doc, Transform transform, DirectShape directShapeHanger, XYZ rodPoint, RodModel rodModel, TwoRodsSinglePipeHangerSettings settings)
        {
            var attach = Attachable.GetAttach(Settings.RodAttachmentSettings.Type, Settings.RodAttachmentSettings.AttachedToUniqueId);
            // The hanger's own DirectShape is excluded so the rod does not find itself as a
            // target.
            var excludedIds = directShapeHanger == null ? null : new List<ElementId>() { directShapeHanger.Id };
            var (attachAnchor, attachObject) = attach.GetAttachPosition(rodPoint, doc, excludedIds);
            // This call may change RodTopHardware, so the hardware is read only afterwards.
            var upperDistance = GetUpperAttachmentInfo(doc, attachObject, settings, rodModel, rodPoint, attachAnchor, transform);
            // A deck offset applies only when the target is a floor.
            var deckOffset = isFloor(attachObject) ? globalHangerSettings.AnchorDeckOffsetSettings.DeckOffset : 0.0;
            var anchorOffset = GetAnchorOffset(rodModel);
            var rodTopHardware = rodModel.RodTopHardware;

            // An overridden length is kept, but hardware changes from the search above still
            // stand.
            if (rodModel.IsLengthOverridden == false)
            {
                if (attachAnchor != null && (rodTopHardware == RodTopHardware.Anchor || PrimaryAnchorManager.GetInstance().IsPrimaryAnchor(rodTopHardware)))
                {
                    // For example, an anchor at Z 20, a rod base at 12, a deck offset of 0.25 and
                    // an anchor offset of 0.05 give a length of 8.3.
                    rodModel.Length = attachAnchor.Z - rodPoint.Z + deckOffset + anchorOffset;
                }
                else if (rodTopHardware == RodTopHardware.Clamp && !upperDistance.IsAlmostEqualTo(0.0))
                {
                    // A clamp length runs to the rod top plus the configured beam clamp extension.
                    rodModel.Length = upperDistance - rodPoint.Z + globalHangerSettings.AutomatedBeamDetectionSettings.BeamClampRodExtension;
                }
                else if (rodTopHardware == RodTopHardware.Weld || rodTopHardware == RodTopHardware.Coupling || rodTopHardware == RodTopHardware.Bolt
                    || rodTopHardware == RodTopHardware.StrutNut || rodTopHardware == RodTopHardware.Heavy)
                {
                    if (!upperDistance.IsAlmostEqualTo(0.0))
                    {
                        rodModel.Length = upperDistance - rodPoint.Z;
                    }
                    else
                    {
                        // No upper target was found, so the hardware falls back to the type
                        // implied by the anchor name.
                        rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);
                    }
                }
                else
                {
                    rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);
                }
            }

            // The deck offset is returned even when the length is overridden, so the caller's
            // comparison covers both rods.
            return deckOffset;
        }

        /// <summary>
        /// Builds one rod's top hardware at the rod's top and adds a coupler when the rod's size
        /// and length match a coupler condition.
        /// </summary>
        private IList<GeometryObject> BuildSeparateRodGeometry(Transform transform, XYZ geometryCenter, RodModel rodModel, bool isFirstRod)
        {
            var geometry = new List<GeometryObject>();
            var rodCenter = getRodCenter(geometryCenter, isFirstRod);
            // The rod top lies Length above the base along local Z, matching the point stored by
            // SetFieldPoints.
            var rodTopCenter = rodCenter + XYZ.BasisZ.Multiply(rodModel.Length);
            geometry.AddRange(GetHangerRodAttachment(transform, rodModel, rodTopCenter));

            // A null condition means this size and length need no coupler.
            var condition = globalHangerSettings.RodCouplerSettings.GetConditionByRodSizeAndLength(rodModel.Diameter, rodModel.Length);
            if (condition != null)
            {
                geometry.AddRange(BuildCoupler(condition, twoRodsHanger.Properties.Rod.Diameter, transform, rodCenter, false));
            }

            return geometry;
        }

        /// <summary>
        /// Each access creates a new GlobalHangerSettingStoringUtils and calls GetSettings again.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();
    }
}
