/*
 * Works out how the top of a single-rod hanger meets the structure above it. It returns the
 * elevation for the rod top, or null when no attachment applies. GetUpperAttachmentInfo finds the
 * pipe line, then branches on the picked element. A beam tries a through bolt, then a heavy clamp
 * or weld. An existing hanger tries a rod coupling, then a hanger-to-hanger connection. Anything
 * else tries a through bolt found by search, then a side clamp. Each successful helper writes its
 * hardware choice, offsets and beam data into settings.Rod, which goes with the returned
 * elevation.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.Clamp.HangerClampBuilders;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Linq;
using System.Numerics;

namespace DirectShapeControl.Geometry.UpperAttachmentLogic
{
    public class MonoRodHangerUpperAttachmentLogic
    {
        /// <summary>
        /// Returns null without touching settings when the first MEP id is missing or does not
        /// resolve in the MEP document. A beam element and a hanger DirectShape each return from
        /// their own block. So the search-based bolt and clamp paths and the anchor reset run only
        /// for other elements, including a null attachElement.
        /// </summary>
        public double? GetUpperAttachmentInfo(Document doc, XYZ attachPoint, MonoHangerSettings settings, XYZ rod, Transform transform, Element attachElement)
        {
            try
            {
                // Read once here and passed down, while later uses of globalHangerSettings in the
                // helpers read the stored settings again.
                var beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
                var hangerDocInfo = HangerUtils.GetDocumentInfo(doc, settings);

                // Get the MEP element
                Element pipeElement = null;
                // Only the first MEP id is used; an empty id leaves pipeElement null and ends the
                // call with null.
                var pipeId = settings.MepIds.FirstOrDefault();
                if (!string.IsNullOrEmpty(pipeId))
                {
                    pipeElement = hangerDocInfo.MepDocument.GetElement(pipeId);
                }

                if (pipeElement == null)
                {
                    return null;
                }

                // The pipe curve is taken through the document info's link transform, so a pipe
                // from the MEP document is compared in the same space as the rod and beams.
                var pipeLine = pipeElement.GetTransformedLocationCurveLine(hangerDocInfo.GetRevitLinkTransform());

                // filter for beam attachment
                if (attachElement != null && attachElement.IsBeamCategory())
                {
                    // The bolt is tried first only when the rod asks for bolt center hardware;
                    // when no centered valid clamp position is found on this beam, control falls
                    // to the heavy clamp or weld below.
                    if (settings.Rod.CenterBeamAttachment == RodTopHardware.Bolt)
                    {
                        var zBeamAttachment = GetThroughBoltBeamAttachment(doc, settings, pipeLine, rod, transform, attachElement);

                        if (zBeamAttachment != null)
                        {
                            return zBeamAttachment;
                        }
                    }

                    var zWeldAttachment = GetWeldBeamAttachment(doc, attachPoint, settings, pipeLine, beamSettings, rod, transform, attachElement);
                    if (zWeldAttachment != null)
                    {
                        return zWeldAttachment;
                    }

                    // A beam that takes neither hardware returns null here, skipping the
                    // search-based paths and leaving RodTopHardware as it was rather than
                    // resetting it from the anchor.
                    return null;
                }

                // Filter for Rod to Rod and Hanger to Hanger Connection
                if (attachElement is DirectShape directShapeHanger && HangerUtils.IsHanger(directShapeHanger))
                {
                    // Try Rod to Rod connection first
                    if (GetRodToRodAttachment(directShapeHanger, attachPoint, settings))
                    {
                        // Rod-to-rod keeps the picked elevation unchanged, matching the zero
                        // ClampZOffset set for the coupling.
                        return attachPoint.Z; // Return attachment point for rod to rod
                    }

                    // Fall back to hanger to hanger attachment
                    return GetHangerToHangerAttachment(directShapeHanger, attachPoint, settings);
                }

                // Filter and sort for beam attachment on the go
                if (settings.Rod.CenterBeamAttachment == RodTopHardware.Bolt)
                {
                    // Without a given element the bolt helper searches for elements crossing a
                    // cylinder around the rod, so this can attach to a beam that was not picked.
                    var zThroughBoltBeamAttachment = GetThroughBoltBeamAttachment(doc, settings, pipeLine, rod, transform);

                    if (zThroughBoltBeamAttachment != null)
                    {
                        return zThroughBoltBeamAttachment;
                    }
                }

                // filter for Automated Beam Detection.
                if (AllowClampAttachmentBaseOnGlobalSettings(beamSettings))
                {
                    // Side clamps are looked for only when the global beam-detection settings
                    // enable automatic, manual or panel-driven attachment.
                    var zClampAttachment = GetClampBeamAttachment(doc, attachPoint, settings, pipeLine, beamSettings, rod, transform);

                    if (zClampAttachment != null)
                    {
                        return zClampAttachment;
                    }
                }

                // Reached only when no bolt or clamp was set on this path; the top hardware falls
                // back to the anchor's hardware type and the method returns null.
                settings.Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(settings.Rod.Anchor);
            }
            catch (Exception e)
            {
                // Any exception is logged; with a picked element the rod still ends at the picked
                // elevation, otherwise null is returned.
                Log.Instance.Error(e);

                if (attachElement != null)
                {
                    return attachPoint.Z;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the elevation of the closest centered clamp position plus the bolt length shift.
        /// With beamElement given, only that element is checked; otherwise every element crossing
        /// the search cylinder is a candidate.
        /// </summary>
        private double? GetThroughBoltBeamAttachment(Document doc, MonoHangerSettings settings, Line pipeLine, XYZ rod, Transform transform, Element beamElement = null)
        {
            var intersectElements = beamElement != null ? new System.Collections.Generic.List<Element> { beamElement } : doc.GetIntersectedElementsByCylinder(rod, 0.09, float.MaxValue, true);

            if (!intersectElements.Any())
            {
                return null;
            }

            // Candidates must be valid, on a recognised beam type and centered. The nearest by 3D
            // distance to the rod wins, and an empty result returns null with settings untouched.
            var clampCalculationInfo = intersectElements
                .Select(e => BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, e, false, transform, true, pipeLine))
                .ToList()
                .Where(i => i.IsValid && i.BeamType != BeamTypes.None && i.CloseClampAttachment == SideTopClampAttachment.Center)
                .OrderBy(i => i.ClampAttachmentPoint.DistanceTo(rod)).FirstOrDefault();

            if (clampCalculationInfo == null)
            {
                return null;
            }

            // The rod may refuse bolt center hardware; nothing in settings has been written before
            // this point, so a refusal leaves it unchanged.
            if (!settings.Rod.TrySetCenterHardware(RodTopHardware.Bolt))
            {
                return null;
            }

            settings.Rod.BeamType = clampCalculationInfo.BeamType;
            settings.Rod.CloseClampAttachment = SideTopClampAttachment.Center;
            settings.Rod.ClampTopOfBeam = false;

            // The shift depends on rod diameter and is added both to ClampZOffset and to the
            // returned elevation. Example: clamp point Z 10.0 and shift 0.25 return 10.25, while
            // ClampZOffset becomes AdjustedDistance plus 0.25.
            double htShift = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection")
                            .GetLenghtShift(settings.Rod.Diameter);
            settings.Rod.ClampZOffset = clampCalculationInfo.AdjustedDistance + htShift;

            return clampCalculationInfo.ClampAttachmentPoint.Z + htShift;
        }

        /// <summary>
        /// Picks a heavy beam clamp or a weld at the centre of a picked beam and returns
        /// attachPoint.Z minus the resulting ClampZOffset. It gives null when global settings force
        /// a beam clamp without panel control, when diff is not positive, or when the rod accepts
        /// neither hardware.
        /// </summary>
        private double? GetWeldBeamAttachment(Document doc, XYZ attachPoint, MonoHangerSettings settings, Line pipeLine, AutomatedBeamDetectionSettings beamSettings, XYZ rod, Transform transform, Element attachElement)
        {
            // Example: attachPoint.Z 12.0 and rod.Z 10.0 give diff about 1.917, so hardware is
            // chosen; when the two elevations differ by no more than the constant, diff is not
            // positive and null is returned.
            double diff = attachPoint.Z - 0.08333333333333333 - rod.Z;

            // condition is false only when AlwaysBeamClamp is on and ChangesByDockablePanelValue
            // is off.
            bool condition = !(beamSettings.AlwaysBeamClamp && !beamSettings.ChangesByDockablePanelValue);
            if (condition)
            {
                // Prioritize Clamps over Weld if the distance is > 0. Else fall to Weld
                if (diff > 0)
                {
                    // The heavy clamp is tried before the weld. If neither can be set, no weld
                    // or heavy clamp is set and null is returned.
                    if (settings.Rod.TrySetCenterHardware(RodTopHardware.Heavy))
                    {
                        if (BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName("Heavy Beam Clamp") is HangerHeavyClampBuilder builder)
                        {
                            settings.Rod.ClampZOffset = builder.GetRodOffset();

                            // The clamp info is requested with top of beam off and a centred
                            // attachment, matching the Center and false values written after the
                            // hardware branch.
                            var clampCalculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo
                                (doc, rod, attachElement, false, transform, true, pipeLine, null, false, SideTopClampAttachment.Center);

                            settings.Rod.ClampAngle = clampCalculationInfo.ClampAngle;
                            settings.Rod.BeamProfileLength = clampCalculationInfo.BeamProfileLength;
                            settings.Rod.UpperAttachmentWidth = clampCalculationInfo.AdjustedDistance;
                            settings.Rod.BeamType = clampCalculationInfo.BeamType;
                        }
                    }
                    else if (settings.Rod.TrySetCenterHardware(RodTopHardware.Weld))
                    {
                        // The weld offset is one inch converted to decimal feet, about 0.0833;
                        // example: attachPoint.Z 12.0 then returns about 11.917.
                        settings.Rod.ClampZOffset = new Length("1\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];
                        settings.Rod.BeamType = DirectShapeControl.Geometry.BeamsLogic.BeamsManagement.BeamsLogicManager.GetInstance().GetBeamType(doc, attachElement, pipeLine);
                    }
                    else
                    {
                        return null;
                    }

                    settings.Rod.CloseClampAttachment = SideTopClampAttachment.Center;
                    settings.Rod.ClampTopOfBeam = false;

                    return attachPoint.Z - settings.Rod.ClampZOffset;
                }
            }

            return null;
        }

        /// <summary>
        /// Picks the nearest side clamp position within tolerance on any element crossing the
        /// search cylinder. It writes that position's geometry into settings.Rod and returns the
        /// clamp point Z minus AdjustedDistance.
        /// </summary>
        private double? GetClampBeamAttachment(Document doc, XYZ attachPoint, MonoHangerSettings settings, Line pipeLine, AutomatedBeamDetectionSettings beamSettings, XYZ rod, Transform transform)
        {
            // get translation math.
            if (!(BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.Rod.SideHangerClamp) is IHangerClampBuilder builder))
            {
                return null;
            }

            // The builder is non-null after the pattern match above, so the fallbacks to 0 do not
            // apply here.
            double monoHangerMinTolreance = builder?.GetMinTolerance(settings.Rod.Diameter) ?? 0;
            double monoHangerMaxTolreance = builder?.GetMaxTolerance(settings.Rod.Diameter) ?? 0;
            // Manual attach uses the builder's maximum only; otherwise the larger of it and the
            // global single-rod tolerance. Example: builder maximum 0.5 and tolerance 1.0 give 1.0
            // in automatic mode and 0.5 in manual mode.
            double maxDistance = beamSettings.ManualAttachFunctionality ? monoHangerMaxTolreance : Math.Max(monoHangerMaxTolreance, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);

            var intersectElements = doc.GetIntersectedElementsByCylinder(rod, maxDistance, float.MaxValue, true);
            if (!intersectElements.Any())
            {
                return null;
            }

            // Panel-driven mode uses the rod's own top-of-beam choice, with null read as false;
            // otherwise the global TopOfBeam applies.
            bool topOfBeamFlag = beamSettings.ChangesByDockablePanelValue ? settings.Rod.ClampTopOfBeam.GetValueOrDefault() : beamSettings.TopOfBeam;
            var clampCalculationInfos = intersectElements
                .Select(element => BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, element, topOfBeamFlag, transform, true, pipeLine)).ToList();

            ClampCalculationResult clampCalculationInfo = null;
            double shortestDistance = double.MaxValue;
            // Passing shortestDistance into the filter keeps only strictly closer candidates, so
            // the loop ends on the nearest valid one and, on ties, the first. maxDistance is
            // passed as the upper horizontal bound, so in automatic mode the window can reach the
            // global tolerance rather than the builder maximum.
            foreach (var info in clampCalculationInfos)
            {
                var distanceXYZ = info.ClampAttachmentPoint.DistanceTo(rod);
                if (!AllowClampAttachment(info, maxDistance, monoHangerMinTolreance, distanceXYZ, shortestDistance, attachPoint, rod))
                {
                    continue;
                }

                // get the shortest distance
                clampCalculationInfo = info;
                shortestDistance = distanceXYZ;
            }

            if (clampCalculationInfo != null)
            {
                // A refused side hardware returns null before any clamp geometry is written.
                if (!settings.Rod.TrySetSideHardware(RodTopHardware.Clamp))
                {
                    return null;
                }

                // ClampZOffset and UpperAttachmentWidth both take AdjustedDistance, which is also
                // subtracted from the clamp point Z in the returned elevation.
                settings.Rod.ClampZOffset = clampCalculationInfo.AdjustedDistance;
                settings.Rod.UpperAttachmentWidth = clampCalculationInfo.AdjustedDistance;
                settings.Rod.BeamProfileLength = clampCalculationInfo.BeamProfileLength;
                settings.Rod.ClampAngle = clampCalculationInfo.ClampAngle;
                settings.Rod.CloseClampAttachment = clampCalculationInfo.CloseClampAttachment;
                settings.Rod.ClampTopOfBeam = clampCalculationInfo.TopOfBeam;
                settings.Rod.BeamType = clampCalculationInfo.BeamType;

                // We dont Want to adjust automatically the attached Hanger Connections. (Why? Because we dont have flexibility in the beam attachment function to do so.)
                if (AllowHangerMovementToBeam(beamSettings))
                {
                    // The offset is replaced only in automatic mode. IsAlongMove chooses a
                    // computed shift toward the clamp, otherwise zero, and in manual or panel mode
                    // the previous offset stays.
                    settings.AttachmentPositionOffset = clampCalculationInfo.IsAlongMove
                        ? GetAttachmentPositionOffset(rod, clampCalculationInfo.ClampAttachmentPoint, pipeLine, monoHangerMinTolreance, transform)
                        : Vector3.Zero;
                }

                return clampCalculationInfo.ClampAttachmentPoint.Z - clampCalculationInfo.AdjustedDistance;
            }

            return null;
        }

        /// <summary>
        /// Compute the attachment position offset to place the rod so the remaining distance to the clamp
        /// is equal to <paramref name="minTolerance"/>.
        /// </summary>
        /// <param name="rod">The rod attachment point in Revit model space (external reference).</param>
        /// <param name="clampAttachmentPoint">The clamp attachment point (Revit model space).</param>
        /// <param name="pipeLine">Pipe location curve already transformed into Revit model space.</param>
        /// <param name="minTolerance">Minimum tolerance distance to maintain to the clamp.</param>
        /// <param name="transform">Transform from external reference to Revit model (used to convert result back to external reference).</param>
        /// <returns>Vector3 offset expressed in external (model-local) reference coordinates.</returns>
        private Vector3 GetAttachmentPositionOffset(XYZ rod, XYZ clampAttachmentPoint, Line pipeLine, double minTolerance, Transform transform)
        {
            // Both points are flattened to the XY plane, so the offset is purely horizontal.
            // Example: rod at (0,0), clamp at (3,4), minTolerance 0.5 give distance 5, target 4.5
            // and offset (2.7, 3.6) before the inverse transform, leaving the rod 0.5 from the
            // clamp.
            var v = (clampAttachmentPoint.ProjectOntoXYPlane() - rod.ProjectOntoXYPlane());
            double rodToClampDistance = v.GetLength();

            // Near-coincident points give a zero offset, which also avoids normalising a
            // zero-length vector.
            if (rodToClampDistance < 1e-6)
            {
                return Vector3.Zero;
            }

            // A clamp already closer than minTolerance yields target 0, so the rod is not pushed
            // away from the clamp.
            double targetDistance = Math.Max(0.0, rodToClampDistance - minTolerance);

            var revitModelOffset = v.Normalize().Multiply(targetDistance);

            // OfVector on the inverse applies no translation, so only the direction and length of
            // the offset are mapped back.
            return transform.Inverse.OfVector(revitModelOffset).AsVector3(9);
        }

        /// <summary>
        /// Connects the rod to the first trapeze of an existing trapeze hanger with a strut nut or
        /// a top bolt, and returns attachPoint.Z plus COff. Non-trapeze hangers, hangers with no
        /// trapeze and a zero COff all give null with settings untouched.
        /// </summary>
        private double? GetHangerToHangerAttachment(DirectShape directShapeHanger, XYZ attachPoint, MonoHangerSettings settings)
        {
            // Get hanger settings.
            // Currently, we support only trapeze hangers (TrapezeHangerSettings)
            if (!(HangerParametersUtils.GetHangerProperties(directShapeHanger) is TrapezeHangerSettings hangerSettings))
            {
                return null;
            }

            var trapezeModel = hangerSettings.Trapezes.FirstOrDefault();
            if (trapezeModel == null)
            {
                return null;
            }

            var boltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
            var strutNubBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");

            // A strut nut needs a Strut or DoubleStrut tier. When panel-driven, the rod's current
            // top hardware decides; otherwise the global hanger-to-hanger mode does.
            var isStrutNut = (trapezeModel.Type == TrapezeHangerTierTypes.Strut || trapezeModel.Type == TrapezeHangerTierTypes.DoubleStrut) &&
                            (globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue ?
                            settings.Rod.RodTopHardware == RodTopHardware.StrutNut :
                            globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut);

            // The offset handed to the trapeze is the strut nut height with offset or the bolt
            // length shift for the rod diameter.
            var hangerOffset = isStrutNut ?
                                strutNubBuilder.GetHeightWithOffset() :
                                boltBuilder.GetLenghtShift(settings.Rod.Diameter);

            // Retrieve the points and offsets.
            var (COff, y) = trapezeModel.GetStrutNutAttachmentPoint(hangerOffset, isStrutNut);

            // A COff of exactly zero counts as no attachment; otherwise y becomes ClampZOffset and
            // the hardware matches the strut nut decision.
            if (COff != 0)
            {
                settings.Rod.ClampZOffset = y;
                settings.Rod.RodTopHardware = isStrutNut ? RodTopHardware.StrutNut : RodTopHardware.Bolt;
                settings.Rod.CloseClampAttachment = SideTopClampAttachment.None;
                settings.Rod.ClampTopOfBeam = false;
                settings.Rod.BeamType = BeamTypes.None;

                return attachPoint.Z + COff;
            }

            return null;
        }

        /// <summary>
        /// Returns true only when an existing rod sits at the attach point in plan and the rod
        /// settings allow a coupler. Settings are written only in that case, so false leaves them
        /// for the hanger-to-hanger attempt.
        /// </summary>
        private bool GetRodToRodAttachment(DirectShape directShapeHanger, XYZ attachPoint, MonoHangerSettings settings)
        {
            // Perform Rod to Rod connection via Coupling
            var allExistRodPoints = HangerParametersUtils.GetRodsPointData(directShapeHanger);
            if (allExistRodPoints.IsNullOrEmpty())
            {
                return false;
            }

            // Points are compared in plan with a 0.001 tolerance, so a rod at any height at that
            // plan position matches.
            var attachRodPoint = allExistRodPoints
                .Select(p => p.Point.AsXYZ().ProjectOntoXYPlane())
                .Where(p => p.IsAlmostEqualTo(attachPoint.ProjectOntoXYPlane(), 0.001))
                .FirstOrDefault();

            if (attachRodPoint == null)
            {
                return false;
            }

            // Perform Coupler Logic when special flag is true
            var isUseCoupler = settings.Rod.UseCouplerForRodToRodConnection(globalHangerSettings);
            if (isUseCoupler)
            {
                settings.Rod.ClampZOffset = 0;
                settings.Rod.RodTopHardware = RodTopHardware.Coupling;
                settings.Rod.CloseClampAttachment = SideTopClampAttachment.None;
                settings.Rod.ClampTopOfBeam = false;
                settings.Rod.BeamType = BeamTypes.None;

                return isUseCoupler;
            }

            return false;
        }

        /// <summary>
        /// Accepts a candidate when it is valid and its horizontal distance lies between the two
        /// tolerances or within 0.01 of the minimum. It must also be strictly closer in 3D than the
        /// best so far and lie below attachPoint, or attachPoint is null. Its point minus
        /// AdjustedDistance must also stay above rod.Z.
        /// </summary>
        private bool AllowClampAttachment(ClampCalculationResult clampCalculationInfo, double monoHangerMaxTolreance, double monoHangerMinTolreance, double distanceXYZ, double shortestDistance, XYZ attachPoint, XYZ rod)
        {
            var clampProject = clampCalculationInfo.ClampAttachmentPoint.ProjectOntoXYPlane();
            var rodProject = rod.ProjectOntoXYPlane();

            var prjectedDist = clampProject.DistanceTo(rodProject); //Edge case fixed Revit 2022 - 2025
            var condition1 = prjectedDist >= monoHangerMinTolreance && prjectedDist <= monoHangerMaxTolreance;
            // Example: with minimum 0.25 and maximum 1.0, horizontal 0.245 passes through
            // condition2, while 0.2 and 1.05 fail.
            var condition2 = ScalarMath.IsAlmostEqualTo(prjectedDist, monoHangerMinTolreance, 0.01);

            return clampCalculationInfo.IsValid && (condition1 || condition2) && distanceXYZ < shortestDistance && (attachPoint == null || clampCalculationInfo.ClampAttachmentPoint.Z < attachPoint.Z) &&
                   clampCalculationInfo.ClampAttachmentPoint.Z - clampCalculationInfo.AdjustedDistance > rod.Z;
        }

        /// <summary>
        /// True when automatic connection has a positive tolerance, or in manual or panel-driven
        /// mode.
        /// </summary>
        private bool AllowClampAttachmentBaseOnGlobalSettings(AutomatedBeamDetectionSettings beamSettings)
        {
            return (beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting > 0)
                || beamSettings.ManualAttachFunctionality || beamSettings.ChangesByDockablePanelValue;
        }

        /// <summary>
        /// Stricter than the clamp gate: only automatic mode with a positive tolerance, and neither
        /// manual nor panel-driven, may shift the hanger toward the beam.
        /// </summary>
        private bool AllowHangerMovementToBeam(AutomatedBeamDetectionSettings beamSettings)
        {
            return !beamSettings.ManualAttachFunctionality
                && !beamSettings.ChangesByDockablePanelValue
                && beamSettings.AutomaticBeamConnectionSettings
                && beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting > 0;
        }

        /// <summary>
        /// Each access builds a new storing utility and reads the settings again; nothing is cached
        /// in this class.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();
    }
}
