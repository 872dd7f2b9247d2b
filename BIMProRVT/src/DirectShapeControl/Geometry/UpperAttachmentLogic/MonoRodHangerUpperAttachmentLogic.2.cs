using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Revit.VectorMath;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.Clamp.HangerClampBuilders;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeModel;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using BradeLia.Revit.ElementDistillation;

namespace DirectShapeControl.Geometry.UpperAttachmentLogic
{
    public class MonoRodHangerUpperAttachmentLogic
    {
        public double? GetUpperAttachmentInfo(Document doc, XYZ attachPoint, MonoHangerSettings settings, XYZ rod, Transform transform, Element attachElement)
        {
            try
            {
                var beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
                var docInfo = HangerUtils.GetDocumentInfo(doc, settings);

                // Without a linked MEP element there is no pipe line for the beam calculations, so
                // nothing is attached.
                Element associatedMepElement = default;
                var associatedMepElementId = settings.MepIds.FirstOrDefault();
                if (!string.IsNullOrEmpty(associatedMepElementId))
                    associatedMepElement = docInfo.MepDocument.GetElement(associatedMepElementId);
                if (associatedMepElement == null)
                    return default;

                var pipeLine = ElementLocation.GetTransformedLocationCurveLine(associatedMepElement, docInfo.GetRevitLinkTransform());

                // An element was selected for the attachment functionality.
                if (attachElement != null)
                {
                    // For a picked beam, a through bolt is tried only when the rod asks for a
                    // bolt. Weld or heavy clamp is the fallback.
                    if (TopClampUtils.IsBeamCategory(attachElement))
                    {
                        if (settings.Rod.CenterBeamAttachment == RodTopHardware.Bolt)
                        {
                            var boltBeamSettings = GetThroughBoltBeamAttachment(doc, settings, pipeLine, rod, transform, attachElement);
                            if (boltBeamSettings.HasValue)
                                return boltBeamSettings;
                        }

                        var weldBeamSettings = GetWeldBeamAttachment(doc, attachPoint, settings, pipeLine, beamSettings, rod, transform, attachElement);
                        if (weldBeamSettings.HasValue)
                            return weldBeamSettings;
                        return default;
                    }
                    else if (attachElement is DirectShape directShape && directShape.IsHanger())
                    {
                        // Rod-to-rod coupling is checked first. When a rod of the picked hanger
                        // lies under the point, the rod ends exactly at the picked Z.
                        if (GetRodToRodAttachment(directShape, attachPoint, settings))
                            return attachPoint.Z;
                        return GetHangerToHangerAttachment(directShape, attachPoint, settings);
                    }

                    // The picked element is neither a beam nor a hanger, so the hardware is taken
                    // from the rod's anchor and no Z is produced.
                    settings.Rod.RodTopHardware = PrimaryAnchorManager.GetHardwareType(settings.Rod.Anchor);
                    return default;
                }



                // With nothing picked, the bolt search comes first. Side clamps are searched next,
                // but only when the global settings allow automatic or manual attachment.
                if (settings.Rod.CenterBeamAttachment == RodTopHardware.Bolt)
                {
                    var boltBeamSettings = GetThroughBoltBeamAttachment(doc, settings, pipeLine, rod, transform);
                    if (boltBeamSettings.HasValue)
                        return boltBeamSettings;
                }

                if (AllowClampAttachmentBaseOnGlobalSettings(beamSettings))
                {
                    var clampBeamSettings = GetClampBeamAttachment(doc, attachPoint, settings, pipeLine, beamSettings, rod, transform);
                    if (clampBeamSettings.HasValue)
                        return clampBeamSettings;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                // After an error a picked element still gives its picked height, so the manual
                // choice is not lost. Automatic detection gives null.
                if (attachElement != null)
                    return attachPoint.Z;
            }
            return default;
        }

        /// <summary>
        /// Gets the through bolt beam attachment. Function to get the attachment to the roof with a bolt. 
        /// The function searches for the roof in the radius of the rod.
        /// </summary>
        /// <param name="doc">Base document</param>
        /// <param name="settings">Hanger settings</param>
        /// <param name="pipeLine">Pipe line</param>
        /// <param name="rod">Rod level</param>
        /// <param name="transform">Revit link transform if the pipe is a link</param>
        /// <param name="beamElement">Attached beam, if a beam was selected manually. Otherwise the attachment is not editabe by the user and the automatically calculated is take. </param>
        /// <returns>Z attachment level for rod to roof attachment</returns>
        private double? GetThroughBoltBeamAttachment(Document doc, MonoHangerSettings settings, Line pipeLine, XYZ rod, Transform transform, Element beamElement = null)
        {
            List<Element> intersectedBeams;
            // use the attached beam
            if (beamElement != null)
            {
                intersectedBeams = new List<Element> { beamElement };
            }
            // search for the beams because it was not attached by the user
            else
            {
                // With no beam picked, beams are searched in a narrow cylinder around the rod with
                // unlimited height.
                intersectedBeams = GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, 0.09, float.MaxValue);
            }

            // With no beams found, null is returned before any settings are changed.
            if (!intersectedBeams.Any()) return default;

            // Only valid beams that have a type and a centre attachment count. The one with its
            // attachment point nearest the rod in 3D wins.
            var bestBeam = intersectedBeams
                .Select(e => BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, e, false, transform, true, pipeLine))
                .Where(i => i.IsValid &&
                            i.BeamType != BeamTypes.None &&
                            i.CloseClampAttachment == SideTopClampAttachment.Center)
                .OrderBy(i => i.ClampAttachmentPoint.DistanceTo(rod))
                .ToList()
                .FirstOrDefault();

            if (bestBeam == null) return default;

            // Settings are written only after the bolt hardware is accepted. If it is refused, the
            // rod keeps its earlier hardware and the caller can fall through to other options.
            if (!settings.Rod.TrySetCenterHardware(RodTopHardware.Bolt)) return default;
            settings.Rod.BeamType = bestBeam.BeamType;
            settings.Rod.CloseClampAttachment = SideTopClampAttachment.Center;
            settings.Rod.ClampTopOfBeam = false;

            var geometry = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
            var lenghtShift = geometry.GetLenghtShift(settings.Rod.Diameter);
            // The offset adds the bolt length shift for this rod diameter on top of the beam's
            // adjusted distance. The returned Z is raised by the same shift.
            settings.Rod.ClampZOffset = bestBeam.AdjustedDistance + lenghtShift;
            return bestBeam.ClampAttachmentPoint.Z + lenghtShift;
        }

        /// <summary>
        /// Gets the heavy clamp or weld beam attachment for a manually attached beam.
        /// </summary>
        /// <param name="doc">Base document</param>
        /// <param name="attachPoint">Attachment Point for Manuel Attachment</param>
        /// <param name="settings">Hanger settigns</param>
        /// <param name="pipeLine">Pipe line</param>
        /// <param name="rod">Rod level</param>
        /// <param name="transform">Revit link transform if the pipe is a link</param>
        /// <returns>Attachment level for the heavy clamp</returns>
        private double? GetWeldBeamAttachment(Document doc, XYZ attachPoint, MonoHangerSettings settings,
            Line pipeLine, AutomatedBeamDetectionSettings beamSettings, XYZ rod, Transform transform, Element attachElement)
        {
            // Rod.Z is the requested rod top and attachPoint.Z the manually picked point; the
            // constant is a fixed drop below that point. Example: attachPoint.Z = 10.0, rod.Z =
            // 9.5 gives 10.0 - 0.0833 - 9.5 = 0.4167, so the weld/heavy path goes on. If the rod
            // top lies within that drop of the point, the result is zero or less and no weld
            // attachment is made.
            double heavyClampPipeEdgeDistance = attachPoint.Z - 0.08333333333333333 - rod.Z;

            // When the global settings force a beam clamp, weld is skipped unless the dockable
            // panel may change the value.
            if (beamSettings.AlwaysBeamClamp && !beamSettings.ChangesByDockablePanelValue)
                return default;

            if (heavyClampPipeEdgeDistance <= 0)
                return default;

            // Heavy clamp is tried before weld. Weld is tried only when the heavy hardware is
            // refused.
            if (settings.Rod.TrySetCenterHardware(RodTopHardware.Heavy))
            {
                var iniHeavyClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName("Heavy Beam Clamp");
                if (iniHeavyClampBuilder is HangerHeavyClampBuilder heavyClampBuilder)
                {
                    settings.Rod.ClampZOffset = heavyClampBuilder.GetRodOffset();

                    var beamInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, attachElement, false, transform, true, pipeLine, null, false, SideTopClampAttachment.Center);
                    settings.Rod.ClampAngle = beamInfo.ClampAngle;
                    settings.Rod.BeamProfileLength = beamInfo.BeamProfileLength;

                    settings.Rod.UpperAttachmentWidth = beamInfo.AdjustedDistance;
                    settings.Rod.BeamType = beamInfo.BeamType;
                }
            }
            else if (settings.Rod.TrySetCenterHardware(RodTopHardware.Weld))
            {
                // Weld uses a fixed 1 inch offset, converted to decimal feet because the Revit
                // internal length unit is feet.
                settings.Rod.ClampZOffset = new Length("1\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];

                settings.Rod.BeamType = BeamsLogicManager.GetInstance().GetBeamType(doc, attachElement, pipeLine);
            }
            else
            {
                return default;
            }
            settings.Rod.CloseClampAttachment = SideTopClampAttachment.Center;
            settings.Rod.ClampTopOfBeam = false;

            // Both branches set ClampZOffset before this point; if neither hardware is accepted,
            // null is returned above.
            return attachPoint.Z - settings.Rod.ClampZOffset;

        }

        /// <summary>
        /// Gets the clamp beam attachment. For attachment functionality is enabled.
        /// </summary>
        /// <param name="doc">Base document</param>
        /// <param name="settings">Hanger settigns</param>
        /// <param name="pipeLine">Pipe line</param>
        /// <param name="rod">Rod level</param>
        /// <param name="transform">Revit link transform if the pipe is a link</param>
        /// <returns>Attachment level for the clamp attachment</returns>
        private double? GetClampBeamAttachment(Document doc, XYZ attachPoint, MonoHangerSettings settings,
            Line pipeLine, AutomatedBeamDetectionSettings beamSettings, XYZ rod, Transform transform)
        {
            var hangerClampGeometryBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.Rod.SideHangerClamp) as IHangerClampBuilder;
            if (hangerClampGeometryBuilder == null)
                return default;

            var miniTol = hangerClampGeometryBuilder?.GetMinTolerance(settings.Rod.Diameter) ?? 0;
            var maxTol = hangerClampGeometryBuilder?.GetMaxTolerance(settings.Rod.Diameter) ?? 0;
            // In manual attach mode only the clamp's own maximum applies. In automatic mode the
            // search radius widens to the single-rod tolerance setting when that is larger.
            // Example: clamp max 0.3 and setting 0.5 gives a radius of 0.5.
            double maxTolerance = beamSettings.ManualAttachFunctionality ? maxTol : Math.Max(maxTol, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
            var intersectedBeams = GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, maxTolerance, float.MaxValue);

            if (!intersectedBeams.Any()) return default;

            // The dockable panel value overrides the global top-of-beam choice while
            // ChangesByDockablePanelValue is set. A null panel value counts as false.
            var topOfBeamFlag = beamSettings.ChangesByDockablePanelValue ? settings.Rod.ClampTopOfBeam.GetValueOrDefault() : beamSettings.TopOfBeam;

            var result = intersectedBeams.Select(element => BeamsLogicManager.GetInstance()
                                                            .GetClampCalculationInfo(doc, rod, element, topOfBeamFlag, transform, true, pipeLine))
                                                            .ToList();

            ClampCalculationResult selectedResult = null;
            double shortestDistance = double.MaxValue;

            foreach (var clampInfo in result)
            {
                double distanceXYZ = clampInfo.ClampAttachmentPoint.DistanceTo(rod);
                // shortestDistance only drops when a candidate is accepted. Each accepted result
                // must therefore be strictly nearer, in 3D, than the last one accepted.
                if (AllowClampAttachment(clampInfo, maxTolerance, miniTol, distanceXYZ, shortestDistance, attachPoint, rod))
                {
                    selectedResult = clampInfo;
                    shortestDistance = distanceXYZ;
                }
            }

            // The hardware is set last, so a failed TrySetSideHardware leaves the settings from
            // earlier steps untouched and returns null.
            if (selectedResult != null && settings.Rod.TrySetSideHardware(RodTopHardware.Clamp))
            {
                settings.Rod.ClampZOffset = selectedResult.AdjustedDistance;
                settings.Rod.UpperAttachmentWidth = selectedResult.AdjustedDistance;
                settings.Rod.BeamProfileLength = selectedResult.BeamProfileLength;
                settings.Rod.ClampAngle = selectedResult.ClampAngle;
                settings.Rod.CloseClampAttachment = selectedResult.CloseClampAttachment;
                settings.Rod.ClampTopOfBeam = selectedResult.TopOfBeam;
                settings.Rod.BeamType = selectedResult.BeamType;
                // The rod ends below the clamp point by the beam's adjusted distance. That same
                // distance is stored as ClampZOffset.
                return selectedResult.ClampAttachmentPoint.Z - selectedResult.AdjustedDistance;
            }

            return default;
        }

        /// <summary>
        /// Gets the attachment level with the strut nut or top bolt.
        /// </summary>
        /// <param name="directShapeHanger">The direct shape hanger.</param>
        /// <param name="attachPoint">The direct shape whanger bottom location.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>Attachment level of the direct shape hanger</returns>
        private double? GetHangerToHangerAttachment(DirectShape directShapeHanger, XYZ attachPoint, MonoHangerSettings settings)
        {
            if (HangerParametersUtils.GetHangerProperties(directShapeHanger) is not TrapezeHangerSettings parameters)
                return default;

            var trapeze = parameters.Trapezes.FirstOrDefault();
            if (trapeze == null)
                return default;

            var topBoltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection");
            var strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");

            // Strut nut is used only for a single or double strut trapeze. When the dockable panel
            // drives the value, the rod's own hardware must already be StrutNut; otherwise the
            // global hanger-to-hanger mode must be StrutNut. Every other case falls back to a top
            // bolt.
            bool useStrutNut = ((trapeze.Type == TrapezeHangerTierTypes.SingleStrut || trapeze.Type == TrapezeHangerTierTypes.DoubleStrut) &&
                (!globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue || settings.Rod.RodTopHardware == RodTopHardware.StrutNut) &&
                ((globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue &&
                settings.Rod.RodTopHardware == RodTopHardware.StrutNut) || 
                (!globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue && 
                    globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut)));

            var lengthShift = useStrutNut ? strutNutBuilder.GetHeightWithOffset() : topBoltBuilder.GetLenghtShift(settings.Rod.Diameter);

            var (intersection, boltHeight) = trapeze.GetStrutNutAttachmentPoint(lengthShift, useStrutNut);
            // A zero intersection means the trapeze gave no usable point, so no hardware is
            // written and null is returned.
            if (intersection == 0) return default;

            settings.Rod.ClampZOffset = boltHeight;

            settings.Rod.RodTopHardware = useStrutNut ? RodTopHardware.StrutNut : RodTopHardware.TopBolt;
            settings.Rod.CloseClampAttachment = SideTopClampAttachment.None;
            settings.Rod.ClampTopOfBeam = false;
            settings.Rod.BeamType = BeamTypes.None;

            // The result is measured from the picked hanger's bottom location, so the intersection
            // is an offset added to attachPoint.Z.
            return attachPoint.Z + intersection;
        }

        /// <summary>
        /// Gets the rod to rod attachment with a rod coupler.
        /// </summary>
        /// <param name="directShapeHanger">The direct shape hanger.</param>
        /// <param name="attachPoint">The direct shape whanger bottom location.</param>
        /// <param name="settings">The settings.</param>
        /// <returns><c>true</c> if a rod coupler connection was set; otherwise, <c>false</c>.</returns>
        private bool GetRodToRodAttachment(DirectShape directShapeHanger, XYZ attachPoint, MonoHangerSettings settings)
        {
            var points = HangerParametersUtils.GetRodsPointData(directShapeHanger);
            if (points.IsNullOrEmpty())
                return false;

            // Rods match only by plan position within 1e-3, so height is ignored when finding the
            // rod to couple to.
            var intersectionPoint = points.Select(p => GeometryUtils.ProjectOntoXYPlane(p.Point.AsXYZ()))
                                          .Where(p => p.IsAlmostEqualTo(GeometryUtils.ProjectOntoXYPlane(attachPoint), 1e-3))
                                          .FirstOrDefault();
            if (intersectionPoint == null)
                return false;

            var setCoupling = settings.Rod.UseCouplerForRodToRodConnection(globalHangerSettings);

            if (setCoupling)
            {
                // A coupler joins the rods end to end, so no vertical offset and no beam data
                // remain.
                settings.Rod.ClampZOffset = 0;
                settings.Rod.RodTopHardware = RodTopHardware.Coupling;
                settings.Rod.CloseClampAttachment = SideTopClampAttachment.None;
                settings.Rod.ClampTopOfBeam = false;
                settings.Rod.BeamType = BeamTypes.None;
            }
            return setCoupling;
        }

        /// <summary>
        /// Determines whether an valid clamp attachment is given
        /// </summary>
        /// <param name="clampCalculationInfo">The clamp calculation information.</param>
        /// <param name="monoHangerMaxTolreance">The mono hanger maximum tolreance.</param>
        /// <param name="monoHangerMinTolreance">The mono hanger minimum tolreance.</param>
        /// <param name="distanceXYZ">The distance for the clamp.</param>
        /// <param name="shortestDistance">The shortest distance to other clamps that are found.</param>
        /// <param name="attachPoint">The mep element mid point</param>
        /// <param name="rod">The point of the rod</param>
        /// <returns>
        ///   <c>true</c> if [is allow clamp attachment] [the specified hanger monitoring data]; otherwise, <c>false</c>.
        /// </returns>
        private bool AllowClampAttachment(ClampCalculationResult clampCalculationInfo, double monoHangerMaxTolreance
            , double monoHangerMinTolreance, double distanceXYZ, double shortestDistance, XYZ attachPoint, XYZ rod)
        {
            var distanceToAttachPoint = GeometryUtils.ProjectOntoXYPlane(clampCalculationInfo.ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(rod));

            var pipeEdgeWithinTolerance = distanceToAttachPoint >= monoHangerMinTolreance && distanceToAttachPoint <= monoHangerMaxTolreance;
            // A distance just under the minimum still passes when it lies within 1e-2 of it, so
            // small rounding at the lower bound does not reject a clamp.
            var pipeEdgeAlmostEqualToMinTolerance = distanceToAttachPoint.IsAlmostEqualTo(monoHangerMinTolreance, 1e-2);
            if (clampCalculationInfo.IsValid && (pipeEdgeWithinTolerance || pipeEdgeAlmostEqualToMinTolerance) && distanceXYZ < shortestDistance)
            {
                // if nothing is attached or the attached clamp is under the mep element.
                if (attachPoint == null || clampCalculationInfo.ClampAttachmentPoint.Z < attachPoint.Z)
                {
                    var clampAttachmentBottom = clampCalculationInfo.ClampAttachmentPoint.Z - clampCalculationInfo.AdjustedDistance;
                    // hanger rod has to be lower than the clamp.
                    return clampAttachmentBottom > rod.Z;
                }
            }

            return false;
        }

        /// <summary>
        /// Determines whether the automatic beam attachment functionality is allowed.
        /// </summary>
        /// <param name="beamSettings">The beam settings</param>
        /// <returns>
        ///   <c>true</c> if the automatic beam attachment functionality is allowed; otherwise, <c>false</c>.
        /// </returns>
        private bool AllowClampAttachmentBaseOnGlobalSettings(AutomatedBeamDetectionSettings beamSettings)
        {
            // Automatic connection counts only with a positive single-rod tolerance. Manual attach
            // or a panel override enables clamping on its own.
            if ((beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting > 0)
                || beamSettings.ManualAttachFunctionality
                || beamSettings.ChangesByDockablePanelValue)
                return true;

            return false;
        }

        /// <summary>
        /// A new settings reader is created on every access, so each read gets the stored global
        /// settings at that moment.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();
    }
}
