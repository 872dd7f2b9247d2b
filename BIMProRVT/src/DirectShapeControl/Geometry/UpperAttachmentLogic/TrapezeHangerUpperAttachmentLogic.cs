/*
 * Works out how one rod of a trapeze hanger attaches at its top, writing the hardware, vertical
 * offset, clamp angle and strut change onto the rod model and returning a ClampCalculationResult
 * that describes the attachment point. GetUpperAttachmentInfo first tries the element the rod
 * already hits (weld, through bolt or clamp on a beam, or a rod coupling or nut/bolt connection to
 * another trapeze hanger). If that yields no valid result, it searches around the rod for a beam
 * within the side clamp's tolerance. Every accepted case ends in SetUpperAttachmentInfo, which may
 * also widen the trapeze by shifting the right rod and calling the refresh callback. Global hanger
 * settings are read afresh on each access.
 */
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Model;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using DirectShapeModel.PrimaryAnchors;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using BradeLia.Revit.ElementDistillation;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.Utils;
using Autodesk.Revit.DB;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.VectorMath;
using DirectShapeControl.DirectShapeUtils;

namespace DirectShapeControl.Geometry.UpperAttachmentLogic
{
    /// <summary>
    /// Holds a single hanger and a width-refresh callback, so one instance serves the rods of that
    /// hanger and its methods mutate both the passed rod model and the hanger's right rod.
    /// </summary>
    public class TrapezeHangerUpperAttachmentLogic
    {
        /// <summary>
        /// Called after an outer rod's strut changes, once the right rod's shift has been updated.
        /// </summary>
        private Action RefreshTrapezeWidth;
        /// <summary>
        /// Supplies the MEP element ids, the rod attachment settings and the right rod that strut
        /// changes are pushed onto.
        /// </summary>
        private Hangers.TrapezeHangers.TrapezeHanger Hanger;

        public TrapezeHangerUpperAttachmentLogic (Hangers.TrapezeHangers.TrapezeHanger hanger, Action refreshTrapezeWidth)
        {
            RefreshTrapezeWidth = refreshTrapezeWidth;
            Hanger = hanger;
        }

        /// <summary>
        /// Entry point for one rod: rods holds the bottom points of all rods, and index picks this
        /// rod. A three-rod hanger's index 1 is treated as the centre rod throughout.
        /// </summary>
        public ClampCalculationResult GetUpperAttachmentInfo (Document doc, XYZ currentAttachPosition,
            List<XYZ> rods, int index, Element attachElement, TrapezeRodModel rodModel, Transform transform)
        {
            // The rod's bottom point is the reference for beam searches, height checks and XY
            // distances below.
            var bottomRodPoint = rods[index];
            Element pipe = null;
            // Only the first MEP id is used. The pipe's location line feeds the beam-type and
            // clamp calculations, and with no pipe both stages return the default result.
            var pipeID = Hanger.Properties.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(pipeID))
            {
                pipe = doc.GetElement(pipeID);
            }

            var rodSettings = Hanger.Properties.RodAttachmentSettings;
            var rodAttachmentType = rodSettings.Type;

            try
            {
                // Stage one looks only at the element already hit above the rod.
                var attachInfo = GetUpperAttachmentBaseOnTopIntersection(doc, currentAttachPosition, rodModel, rods, index, bottomRodPoint, pipe, transform, attachElement, rodAttachmentType);
                // Stage two returns stage one's result untouched when it is already valid, so the
                // cylinder search only runs as a fallback.
                attachInfo = GetUpperAttachmentBasOnTolerance(doc, currentAttachPosition, rodModel, rods, index, bottomRodPoint, pipe, transform, attachInfo, rodSettings);
                // When neither stage found an attachment, the rod falls back to the hardware of
                // its primary anchor with no vertical clamp offset.
                if (!attachInfo.IsValid)
                {
                    rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType (rodModel.Anchor);
                    rodModel.ClampZOffset = 0;
                }
                return attachInfo;
            }
            catch (Exception ex)
            {
                // Any exception is logged and turned into a result positioned at the current
                // attach point, or the origin when that is null, so callers always receive an
                // object.
                Log.Instance.Error(ex);
                return new ClampCalculationResult() { ClampAttachmentPoint = currentAttachPosition ?? XYZ.Zero };
            }
        }

        /// <summary>
        /// Picks an attachment to attachElement in a fixed priority: weld, then through bolt, then
        /// beam clamp, and for non-beam elements a connection to another trapeze hanger.
        /// </summary>
        private ClampCalculationResult GetUpperAttachmentBaseOnTopIntersection (Document doc, XYZ currentAttachPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index, XYZ bottomRodPoint, Element pipe, 
            Transform transform, Element attachElement, RodAttachment rodAttachmentType)
        {
            var clampAttachInfo = new ClampCalculationResult() { ClampAttachmentPoint = currentAttachPosition ?? XYZ.Zero };
            // Without a pipe, a hit element or a hit position there is nothing to measure against,
            // so the default result goes on to the tolerance stage.
            if (pipe is null || attachElement is null || currentAttachPosition is null)
            {
                return clampAttachInfo;
            }
            var beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
            // Weld is checked before bolt and clamp, so a rod that qualifies for a weld never gets
            // a clamp from this stage.
            if (AllowBeamAttachment (attachElement, beamSettings, rodModel))
            {
                if (AllowWeldAttachment(rodModel, beamSettings, currentAttachPosition, bottomRodPoint))
                {
                    return GetWeldConnectionInfo (clampAttachInfo, currentAttachPosition, rodModel, rods, index, attachElement, pipe, doc);
                }
                else if (AllowThroughBoltAttachment(attachElement, rodModel))
                {
                    return GetThroughBoltInfo (doc, clampAttachInfo, rodModel, rods, index, pipe, bottomRodPoint, transform, attachElement);
                }
                else if (AllowClampAttachment(beamSettings, rodModel))
                {
                    // A side clamp position chosen in the dockable panel is honoured only while
                    // the rod is still marked as welded; otherwise the clamp is centred on the
                    // beam.
                    var closeClampAttachment = beamSettings.ChangesByDockablePanelValue && rodModel.RodTopHardware == RodTopHardware.Weld ? rodModel.CloseClampAttachment : SideTopClampAttachment.Center;
                    var _clampAttachInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, currentAttachPosition, attachElement, beamSettings.TopOfBeam, transform, ignoreDockablePanelFlag: false, ElementLocation.GetLocationCurveLine (pipe), null, beamSettings.ChangesByDockablePanelValue, closeClampAttachment);
                    if (_clampAttachInfo.IsValid)
                    {
                        return GetClampConnectionInfo (_clampAttachInfo, currentAttachPosition, rodModel, rods, index, attachElement, pipe, transform, bottomRodPoint, doc);
                    }
                }
            }
            else if (AllowConnectionToHanger(attachElement))
            {
                // AllowConnectionToHanger has already checked the element is a DirectShape, so
                // this cast is not null.
                return GetHangerAttachmentInfo (clampAttachInfo, currentAttachPosition, rodModel, rods, index, attachElement as DirectShape);
            }
            // Reached when the clamp calculation was invalid or no rule applied, leaving the
            // default result for the tolerance stage.
            return clampAttachInfo;
        }

        /// <summary>
        /// Fallback search: looks for a beam near the rod's bottom point instead of relying on a
        /// direct hit. The incoming result is the object mutated and returned on success.
        /// </summary>
        private ClampCalculationResult GetUpperAttachmentBasOnTolerance(Document doc, XYZ currentAttachPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index, XYZ bottomRodPoint, Element pipe, Transform transform, 
            ClampCalculationResult clampAttachInfo, RodAttachmentSettings rodSettings)
        {
            // Reference planes and levels above are not beams, so this search is skipped for them,
            // as it is when stage one already succeeded.
            if (pipe is null || rodSettings.Type == RodAttachment.REFERENCE_PLANE || rodSettings.Type == RodAttachment.LEVEL_ABOVE || clampAttachInfo.IsValid)
            {
                return clampAttachInfo;
            }
            var beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
            // A through bolt is tried first when the rod's centre attachment is a bolt. Without a
            // beam element, GetThroughBoltInfo runs its own narrow cylinder search.
            if (rodModel.CenterBeamAttachment == RodTopHardware.Bolt)
            {
                var _clampAttachInfo = GetThroughBoltInfo(doc, clampAttachInfo, rodModel, rods, index, pipe, bottomRodPoint, transform);
                if (_clampAttachInfo.IsValid)
                {
                    return _clampAttachInfo;
                }
            }
            // The search runs only when automatic connection has a positive tolerance, a
            // dockable-panel clamp is set, or manual attachment is on.
            if (AllowBeamConnection(rodModel, beamSettings))
            {
                // The side clamp type decides the allowed offset range, so without a matching
                // builder no clamp can be placed.
                var sideClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) as IHangerClampBuilder;
                if (null == sideClampBuilder)
                {
                    return clampAttachInfo;
                }
                // minTolerance and maxTolerance bound how far, in XY, the clamp point may sit from
                // the rod, and both depend on rod diameter.
                var minTolerance = sideClampBuilder.GetMinTolerance(rodModel.Diameter);
                var maxTolerance = sideClampBuilder.GetMaxTolerance(rodModel.Diameter);
                // Panel or manual placement always searches the full clamp range; automatic mode
                // uses the user tolerance setting instead.
                var tolerance = beamSettings.ChangesByDockablePanelValue || beamSettings.ManualAttachFunctionality ? maxTolerance : beamSettings.AutomaticBeamConnectionToleranceSetting;
                // Searches a cylinder centred on the bottom rod point with the chosen tolerance,
                // restricted to linked models or to the element with the stored unique id as the
                // settings say.
                var beam = GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(doc, bottomRodPoint, tolerance, float.MaxValue, rodSettings.Type == RodAttachment.LINKED_MODEL, rodSettings.AttachedToUniqueId);
                if (beam is not null)
                {
                    // Top-of-beam placement comes from the rod's own value when the dockable panel
                    // drives it, with false when the rod has none, and from the global setting
                    // otherwise.
                    var _clampAttachInfo = BeamsLogicManager.GetInstance ()
                        .GetClampCalculationInfo (doc, bottomRodPoint, beam,
                            beamSettings.ChangesByDockablePanelValue
                                ? rodModel.ClampTopOfBeam.GetValueOrDefault()
                                : beamSettings.TopOfBeam, transform, false,
                            ElementLocation.GetLocationCurveLine (pipe), null,
                            beamSettings.ChangesByDockablePanelValue,
                            rodModel.CloseClampAttachment);
                    // Horizontal offset between clamp point and rod, compared against the
                    // tolerance range further down.
                    var distance = GeometryUtils.ProjectOntoXYPlane(_clampAttachInfo.ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(bottomRodPoint));
                    // Clamps that point at the origin, sit above the current hit point, or are
                    // rejected under manual mode are ignored, leaving the result invalid.
                    if (AllowClampConnection(_clampAttachInfo, currentAttachPosition, beamSettings, rodModel))
                    {
                        // The strut before any change is kept so SetUpperAttachmentInfo can shift
                        // the right rod by the difference.
                        var strut = rodModel.Strut;
                        var rod1St = GeometryUtils.ProjectOntoXYPlane (rods.First ());
                        var rod2St = GeometryUtils.ProjectOntoXYPlane (rods.Last ());
                        var rod = GeometryUtils.ProjectOntoXYPlane (bottomRodPoint);
                        var attachingPt = GeometryUtils.ProjectOntoXYPlane(_clampAttachInfo.ClampAttachmentPoint);
                        // flag is true when the clamp point lies outward along the rod line, away
                        // from the other rod. The centre rod of three is measured against the
                        // first rod instead of the last.
                        var flag = rods.Count == 3 && index == 1
                            ? IsSameDirection (rodModel, rod1St, GeometryUtils.ProjectOntoXYPlane(rods[1]), rod, attachingPt)
                            : IsSameDirection (rodModel, rod2St, rod1St, rod, attachingPt);

                        // A centred clamp result is turned into a weld placed one twelfth of a
                        // foot (one inch) up, rather than a side clamp.
                        if (_clampAttachInfo.CloseClampAttachment == SideTopClampAttachment.Center)
                        {
                            clampAttachInfo = _clampAttachInfo;
                            clampAttachInfo.UpdateAdditionalStrutBaseOnDirectionFlag(flag);
                            // The returned distance gets the inch added, while the rod's
                            // ClampZOffset is set to exactly one twelfth regardless of the clamp's
                            // own distance.
                            clampAttachInfo.AdjustedDistance += 1.0/12;

                            rodModel.RodTopHardware = RodTopHardware.Weld;
                            SetUpperAttachmentInfo(rodModel,
                                clampAttachInfo.AdditionalStrut, strut, 1.0 / 12, 0,
                                false,
                                clampAttachInfo.CloseClampAttachment, RodTopHardware.Weld, rods.Count == 3 && index == 1,
                                clampAttachInfo.BeamType);
                            return clampAttachInfo;
                        }

                        // For side clamps, the extra strut is recomputed from panel mode,
                        // direction and the tolerance range before the acceptance tests.
                        _clampAttachInfo.UpdateAdditionalStrutBaseOnInputParameters(beamSettings.ChangesByDockablePanelValue, flag, bottomRodPoint, maxTolerance, minTolerance);

                        // Tests whether the clamp point lies on the XY line through the first and
                        // last rods, that is, along the strut.
                        var isPointOnLine = GeometryUtils.IsPointOnLine(rod1St, rod2St, attachingPt, 0.001);
                        // Off the strut line the clamp is accepted by distance: within [min, max]
                        // or within 0.01 of min. For example min 0.1 and max 0.3 accept 0.2 and
                        // 0.095 but reject 0.35.
                        var isCloseToAttachPoint = !isPointOnLine && ((distance <= maxTolerance && distance >= minTolerance) || ScalarMath.IsAlmostEqualTo(distance, minTolerance, 0.01));
                        // On the strut line, the clamp is acceptable only if the strut stays
                        // positive after adding the extra length.
                        var isStrutCorrect = rodModel.Strut + _clampAttachInfo.AdditionalStrut > 0 & isPointOnLine;
                        if (isStrutCorrect || isCloseToAttachPoint)
                        {
                            clampAttachInfo = _clampAttachInfo;
                            // When only the distance test passed, the strut is left unchanged; an
                            // extra strut is applied only in the on-line case.
                            SetUpperAttachmentInfo(rodModel,
                                !isStrutCorrect & isCloseToAttachPoint ? 0 : clampAttachInfo.AdditionalStrut,
                                strut,
                                clampAttachInfo.AdjustedDistance, clampAttachInfo.ClampAngle,
                                clampAttachInfo.TopOfBeam,
                                clampAttachInfo.CloseClampAttachment, RodTopHardware.Clamp,
                                rods.Count == 3 && index == 1,
                                clampAttachInfo.BeamType);
                        }
                    }
                }
            }
            return clampAttachInfo;
        }

        /// <summary>
        /// Marks the supplied result as a weld at the current hit position and returns that same
        /// object.
        /// </summary>
        private ClampCalculationResult GetWeldConnectionInfo(ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, TrapezeRodModel rodModel,
            List<XYZ> rods, int index, Element attachElement, Element pipe, Document doc)
        {
            SetWeldInfo(clampAttachInfo, attachInfoPosition, rodModel, rods, index, attachElement, pipe, doc);
            return clampAttachInfo;
        }

        /// <summary>
        /// Checks a clamp found on the hit beam. It either applies it with a signed strut extension
        /// or falls back to a weld, or leaves the rod unchanged when neither fits.
        /// </summary>
        private ClampCalculationResult GetClampConnectionInfo(ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index,
            Element attachElement, Element pipe, Transform transform, XYZ bottomRodPoint, Document doc)
        {
            var automatedBeamDetectionSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
            var strut = rodModel.Strut;

            var sideClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) as IHangerClampBuilder;
            // Base extension is the clamp's minimum offset (zero with no builder) plus the clamp's
            // extra strut. For example 0.1 + 0.05 gives 0.15.
            var minTolerance = (sideClampBuilder != null ? sideClampBuilder.GetMinTolerance(rodModel.Diameter) : 0) + clampAttachInfo.AdditionalStrut;

            // Unlike other methods, rod1ST here is the last rod and rod2ST the first, so the
            // arguments to IsSameDirection below line up with its parameter order.
            var rod1ST = GeometryUtils.ProjectOntoXYPlane(rods.Last());
            var rod2ST = GeometryUtils.ProjectOntoXYPlane(rods.First());
            var rod = GeometryUtils.ProjectOntoXYPlane(attachInfoPosition);
            var clampAttachPoint = GeometryUtils.ProjectOntoXYPlane(clampAttachInfo.ClampAttachmentPoint);

            // The extension becomes negative when the clamp lies inward, towards the other rod.
            // For example 0.15 becomes -0.15, which shortens the strut.
            minTolerance = (rods.Count == 3 && index == 1 ? IsSameDirection(rodModel, rod2ST, GeometryUtils.ProjectOntoXYPlane(rods[1]), rod, clampAttachPoint)
                                                           : IsSameDirection(rodModel, rod1ST, rod2ST, rod, clampAttachPoint)) ? minTolerance : -minTolerance;
            // The clamp is rejected when automated detection's distance limit is reached, when the
            // signed extension would make the strut negative, or when the clamp is off the strut
            // line. With strut 0.1 and extension -0.15 it is rejected.
            if (automatedBeamDetectionSettings.AutomatedDectection && automatedBeamDetectionSettings.AutomatedDetectionToleranceSetting <= clampAttachPoint.DistanceTo(rod) ||
                    rodModel.Strut + minTolerance < 0 || !GeometryUtils.IsPointOnLine(rod2ST, rod1ST, GeometryUtils.ProjectOntoXYPlane(clampAttachInfo.ClampAttachmentPoint), 0.001))
            {
                // One twelfth of a foot is the minimum height a weld needs above the rod bottom.
                var zAttachemntPointOffset = 1.0 / 12;
                // With too little headroom, or a non-centred panel clamp, no weld is made: only
                // the z offset is cleared and the clamp result is returned as is.
                if (clampAttachInfo.ClampAttachmentPoint.Z - zAttachemntPointOffset - bottomRodPoint.Z < 0 ||
                    automatedBeamDetectionSettings.ChangesByDockablePanelValue && rodModel.CloseClampAttachment != SideTopClampAttachment.Center)
                {
                    rodModel.ClampZOffset = 0;
                    return clampAttachInfo;
                }
                SetWeldInfo(clampAttachInfo, attachInfoPosition, rodModel, rods, index, attachElement, pipe, doc);
                return clampAttachInfo;
            }
            // Accepted clamps apply the signed extension as the strut change and take top-of-beam
            // from the panel value or the global setting.
            SetUpperAttachmentInfo(rodModel,
                minTolerance, strut,
                clampAttachInfo.AdjustedDistance, clampAttachInfo.ClampAngle,
                automatedBeamDetectionSettings.ChangesByDockablePanelValue
                    ? rodModel.ClampTopOfBeam.GetValueOrDefault()
                    : automatedBeamDetectionSettings.TopOfBeam,
                clampAttachInfo.CloseClampAttachment, RodTopHardware.Clamp, rods.Count == 3 && index == 1,
                clampAttachInfo.BeamType);
            return clampAttachInfo;
        }

        /// <summary>
        /// Rewrites the result as a centred weld one inch up at the hit position, with no strut
        /// change, and records the beam type against the pipe line.
        /// </summary>
        private void SetWeldInfo(ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index, Element attachElement, Element pipe, Document doc)
        { 
            clampAttachInfo.AdjustedDistance = 1.0 / 12;
            clampAttachInfo.IsValid = true;
            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition ?? XYZ.Zero;
            clampAttachInfo.AdditionalStrut = 0;
            clampAttachInfo.BeamType = BeamsLogicManager.GetInstance().GetBeamType(doc, attachElement, ElementLocation.GetLocationCurveLine(pipe));
            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.Center;
            SetUpperAttachmentInfo(rodModel,
                clampAttachInfo.AdditionalStrut, rodModel.Strut,
                clampAttachInfo.AdjustedDistance, 0, false,
                clampAttachInfo.CloseClampAttachment, RodTopHardware.Weld, rods.Count == 3 && index == 1,
                clampAttachInfo.BeamType);
        }

        /// <summary>
        /// Rod-to-rod coupling takes priority. Hanger-to-hanger nut or bolt placement is tried only
        /// when no coupling applies.
        /// </summary>
        private ClampCalculationResult GetHangerAttachmentInfo (ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index, DirectShape directShapeHanger)
        {
            var rodToRodResult = GetRodToRodInfo (clampAttachInfo, attachInfoPosition, rodModel, rods, index, directShapeHanger);
            if (rodToRodResult.IsValid)
            {
                return rodToRodResult;
            }
            return GetHangerToHangerInfo (clampAttachInfo, attachInfoPosition, rodModel, rods, index, directShapeHanger);
        }

        /// <summary>
        /// Couples straight onto a rod of the other hanger, with zero offset and no beam type.
        /// </summary>
        private ClampCalculationResult GetRodToRodInfo(ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, TrapezeRodModel rodModel, List<XYZ> rods, int index, DirectShape directShapeHanger)
        {
            // Requires a rod of the other hanger at the same XY position and the rod model
            // agreeing to use a coupler.
            if (!GetRodToRodAttachment(directShapeHanger, attachInfoPosition, rodModel))
            {
                return clampAttachInfo;
            }
            clampAttachInfo.AdjustedDistance = 0;
            clampAttachInfo.IsValid = true;
            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition;
            clampAttachInfo.AdditionalStrut = 0;
            clampAttachInfo.BeamType = BeamTypes.None;
            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.None;
            SetUpperAttachmentInfo(rodModel,
                clampAttachInfo.AdditionalStrut, rodModel.Strut,
                clampAttachInfo.AdjustedDistance, 0, false,
                clampAttachInfo.CloseClampAttachment, RodTopHardware.Coupling, rods.Count == 3 && index == 1,
                clampAttachInfo.BeamType);
            return clampAttachInfo;
        }

        /// <summary>
        /// Looks for a beam to bolt through and places the rod at the nearest centred beam
        /// attachment, raised by the bolt's length shift.
        /// </summary>
        ClampCalculationResult GetThroughBoltInfo(Document doc, ClampCalculationResult attachInfo, TrapezeRodModel rodModel, List<XYZ> rods, int index, Element pipe, XYZ rod, Transform transform, Element beamElement = null)
        {
            // Narrow search radius used only when no beam element is passed in.
            var diameter = 0.09;
            var pipeLine = ElementLocation.GetLocationCurveLine(pipe);
            // A given beam element bypasses the search, so stage one bolts to exactly the element
            // it hit.
            var elements = beamElement is not null ? new List<Element> { beamElement } : GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, diameter, float.MaxValue, true);
            var automatedBeamDetectionSettings = globalHangerSettings.AutomatedBeamDetectionSettings;
            var dockablePanelFlag = automatedBeamDetectionSettings.ChangesByDockablePanelValue;
            var sideTopClampAttachment = dockablePanelFlag ? rodModel.CloseClampAttachment : SideTopClampAttachment.Center;
            if (!elements.Any())
            {
                return attachInfo;
            }
            // Every candidate beam is evaluated; only valid, typed, centred results survive, and
            // the one closest to the rod wins.
            var beamInfo = elements.Select((e) => BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rod, e, false, transform, ignoreDockablePanelFlag: false, pipeLine, null, dockablePanelFlag, sideTopClampAttachment)).ToList()
                .Where(i => i.IsValid && i.BeamType != BeamTypes.None && i.CloseClampAttachment == SideTopClampAttachment.Center)
                .OrderBy((i) => i.ClampAttachmentPoint.DistanceTo(rod)).FirstOrDefault();
            // TrySetCenterHardware is only attempted once a beam is found, and its refusal leaves
            // the result unchanged.
            if (beamInfo is null || !rodModel.TrySetCenterHardware(RodTopHardware.Bolt))
            {
                return attachInfo;
            }

            // Bolt length shift for this rod diameter, added both to the attachment height and to
            // the rod's vertical offset.
            var offset = TopBoltConnection.Management.HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName("Bolt connection").GetLenghtShift(rodModel.Diameter);
            attachInfo.BeamType = beamInfo.BeamType;
            attachInfo.CloseClampAttachment = SideTopClampAttachment.Center;
            attachInfo.TopOfBeam = false;
            attachInfo.AdjustedDistance = 0;
            attachInfo.IsValid = true;

            var isCenterRod = rods.Count == 3 && index == 1;
            // For example, a beam distance of 0.2 with a 0.05 shift gives a rod offset of 0.25 and
            // a point 0.05 above the beam's point.
            var distance = beamInfo.AdjustedDistance + offset;
            attachInfo.ClampAttachmentPoint = beamInfo.ClampAttachmentPoint + new XYZ(0, 0, offset);
            // Only in panel mode does the bolt carry the beam's extra strut, signed by direction;
            // otherwise the strut is left unchanged.
            if (dockablePanelFlag)
            {
                //get rod position for each case
                var rod1St = GeometryUtils.ProjectOntoXYPlane(rods.First());
                var rod2St = GeometryUtils.ProjectOntoXYPlane(rods.Last());
                var rodPt = GeometryUtils.ProjectOntoXYPlane(rod);
                var attachingPt = GeometryUtils.ProjectOntoXYPlane(attachInfo.ClampAttachmentPoint);
                attachInfo.AdditionalStrut = beamInfo.AdditionalStrut;
                var flag = isCenterRod
                    ? IsSameDirection(rodModel, rod1St, GeometryUtils.ProjectOntoXYPlane(rods[1]), rodPt, attachingPt)
                    : IsSameDirection(rodModel, rod2St, rod1St, rodPt, attachingPt);
                attachInfo.UpdateAdditionalStrutBaseOnDirectionFlag(flag);
                SetUpperAttachmentInfo(rodModel,
                    attachInfo.AdditionalStrut, rodModel.Strut,
                    distance, 0, attachInfo.TopOfBeam,
                    attachInfo.CloseClampAttachment, RodTopHardware.Bolt, isCenterRod, attachInfo.BeamType);
            }
            else
            {
                SetUpperAttachmentInfo(rodModel,
                    0, rodModel.Strut,
                    distance, 0, attachInfo.TopOfBeam,
                    attachInfo.CloseClampAttachment, RodTopHardware.Bolt, isCenterRod, attachInfo.BeamType);
            }
            return attachInfo;
        }

        /// <summary>
        /// Places the rod on the other trapeze's strut using nut or bolt offsets taken from that
        /// hanger.
        /// </summary>
        private ClampCalculationResult GetHangerToHangerInfo(ClampCalculationResult clampAttachInfo, XYZ attachInfoPosition, 
            TrapezeRodModel rodModel, List<XYZ> rods, int index, DirectShape directShapeHanger)
        {
            var offsets = GetHangerToHangerAttachment(directShapeHanger, rodModel);
            // A zero point offset means the other hanger offered no usable attachment.
            if (offsets.ZAttachemntPointOffset == 0)
            {
                return clampAttachInfo;
            }
            // The result distance is the negated point offset, while the rod's own vertical offset
            // is the separate ZOffset.
            clampAttachInfo.AdjustedDistance = -offsets.ZAttachemntPointOffset;
            clampAttachInfo.IsValid = true;
            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition;
            clampAttachInfo.AdditionalStrut = 0;
            clampAttachInfo.BeamType = BeamTypes.None;
            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.None;
            SetUpperAttachmentInfo(rodModel,
                clampAttachInfo.AdditionalStrut, rodModel.Strut,
                offsets.ZOffset, 0,
                false, clampAttachInfo.CloseClampAttachment,
                offsets.RodTopHardware, rods.Count == 3 && index == 1,
                clampAttachInfo.BeamType);
            return clampAttachInfo;
        }

        /// <summary>
        /// Writes all attachment fields onto the rod, then applies the strut change. A centre rod
        /// only moves sideways, while an outer rod lengthens the strut and pushes the right rod.
        /// </summary>
        private void SetUpperAttachmentInfo(TrapezeRodModel rodModel, double additionalStrut, double oldStrut, double clampZOffset, double clampAngle, bool topOfBeam,
            SideTopClampAttachment sideTopClampAttachment, RodTopHardware rodTopHardware, bool isCenterRod, BeamTypes beamType)
        {
            rodModel.RodTopHardware = rodTopHardware;
            rodModel.ClampZOffset = clampZOffset;
            rodModel.ClampAngle = clampAngle;
            rodModel.ClampTopOfBeam = topOfBeam;
            rodModel.CloseClampAttachment = sideTopClampAttachment;
            rodModel.BeamType = beamType;
            // The centre rod of three shifts by the extra amount and leaves the trapeze width
            // alone.
            if (isCenterRod)
            {
                rodModel.Shift += additionalStrut;
            }
            else
            {
                rodModel.Strut += additionalStrut;
                // The right rod moves by the net strut change against oldStrut. For example strut
                // 0.5 with extra 0.1 becomes 0.6, and the right rod shifts by 0.1.
                Hanger.Properties.RightRod.Shift += rodModel.Strut - oldStrut;
                RefreshTrapezeWidth();
            }
        }

        /// <summary>
        /// Tells whether the clamp point lies beyond attachPosition along the line from the
        /// opposite rod. attachPosition must coincide with one of the two rods, otherwise the
        /// result is false.
        /// </summary>
        private bool IsSameDirection(TrapezeRodModel rodModel, XYZ lastRod, XYZ firstRod, XYZ attachPosition, XYZ clampAttachPosition)
        {
            // Direction from the rod to the clamp point in XY.
            var offsetDirection = (clampAttachPosition - attachPosition).Normalize();
            var attachDirection = XYZ.Zero;
            // The reference direction runs from the opposite rod through the clamp point. For rods
            // at (0,0) and (1,0) with the rod at (1,0), a clamp at (1.2,0) gives true and one at
            // (0.8,0) gives false.
            if (firstRod.IsAlmostEqualTo(attachPosition))
            {
                attachDirection = (clampAttachPosition - lastRod).Normalize();
            }
            else if (lastRod.IsAlmostEqualTo(attachPosition))
            {
                attachDirection = (clampAttachPosition - firstRod).Normalize();
            }
            // Only a near-exact match, a dot product within 1e-6 of 1, counts as the same
            // direction.
            return Math.Abs(offsetDirection.DotProduct(attachDirection) - 1) < 0.000001;
        }

        /// <summary>
        /// Reads the other hanger's first trapeze and returns the attachment offsets and hardware
        /// for connecting onto it. Without trapeze settings the result is empty.
        /// </summary>
        private HangerToHangerCalculationResult GetHangerToHangerAttachment(DirectShape dh, TrapezeRodModel rodModel)
        {
            var hangerSettings = HangerParametersUtils.GetHangerProperties(dh) as TrapezeHangerSettings;
            if (hangerSettings is null)
            {
                return new HangerToHangerCalculationResult();
            }
            var trapeze = hangerSettings.Trapezes.FirstOrDefault();
            if (trapeze is null)
            {
                return new HangerToHangerCalculationResult();
            }

            // Strut nuts are used only on plain or double-strut tiers and when the rod (panel
            // mode) or the global hanger-to-hanger mode asks for them; otherwise a bolt is used.
            var showNuts = (trapeze.Type == TrapezeHangerTierTypes.None || trapeze.Type == TrapezeHangerTierTypes.DoubleStrut) &&
                (globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue ? rodModel.RodTopHardware == RodTopHardware.StrutNut : 
                globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut);
            var hangerTopBoltBuilderManager = TopBoltConnection.Management.HangerTopBoltBuilderManager.GetInstance();
            var topBoltBuilder = hangerTopBoltBuilderManager.GetHangerBoltGeometryByName("Bolt connection");
            var strutNutBuilder = Hardware.StrutNuts.Management.StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName("Strut Nut");
            // The offset height is the nut height with its offset for nuts, or the bolt length
            // shift for bolts.
            var zOffset = showNuts ? strutNutBuilder.GetHeightWithOffset() : topBoltBuilder.GetLenghtShift(rodModel.Diameter);
            var offsets = trapeze.GetStrutNutAttachmentPoint(zOffset, showNuts);
            return new HangerToHangerCalculationResult(offsets.Item1, offsets.Item2, showNuts ? RodTopHardware.StrutNut : RodTopHardware.Bolt);
        }

        /// <summary>
        /// True only when the other hanger has a rod at the same XY position, within 0.001, and the
        /// rod model chooses a coupler under the global settings.
        /// </summary>
        private bool GetRodToRodAttachment(DirectShape dh, XYZ attachPoint, TrapezeRodModel rodModel)
        {
            var hangerRods = HangerParametersUtils.GetRodsPointData(dh);
            if (hangerRods.IsNullOrEmpty())
            {
                return false;
            }
            // Both points are flattened to XY, so rods at different heights still match.
            if (hangerRods.Select(p => GeometryUtils.ProjectOntoXYPlane(p.Point.AsXYZ())).Where(p => p.IsAlmostEqualTo(GeometryUtils.ProjectOntoXYPlane(attachPoint), 0.001)).FirstOrDefault() is null)
            {
                return false;
            }
            return rodModel.UseCouplerForRodToRodConnection(globalHangerSettings);
        }

        /// <summary>
        /// A rod already set to a clamp always allows beam attachment. Otherwise the element must
        /// be a beam and one of the welded, automated or panel-weld options must be on.
        /// </summary>
        bool AllowBeamAttachment(Element attachElement, AutomatedBeamDetectionSettings beamSettings, TrapezeRodModel rodModel)
        {
            return BeamAttachmentUtils.IsClamp(rodModel) || (attachElement.IsBeamCategory() && (beamSettings.AlwaysWeldedBeamAttachment ||
                beamSettings.AutomatedDectection || beamSettings.ChangesByDockablePanelValue && rodModel.RodTopHardware == RodTopHardware.Weld));
        }

        bool AllowThroughBoltAttachment(Element attachElement, TrapezeRodModel rodModel)
        {
            return attachElement.IsBeamCategory() && rodModel.CenterBeamAttachment == RodTopHardware.Bolt;
        }

        /// <summary>
        /// Weld is chosen when the rod is already a centred weld, or when always-weld is on, the
        /// centre attachment is a weld and the hit point is more than one inch above the rod
        /// bottom.
        /// </summary>
        bool AllowWeldAttachment(TrapezeRodModel rodModel, AutomatedBeamDetectionSettings beamSettings, XYZ currentAttachPosition, XYZ bottomRodPoint)
        {
            var zAttachemntPointOffset = 1.0 / 12;
            // For example a hit at Z 10.5 over a rod bottom at 10.0 leaves about 0.42 of headroom,
            // so it passes.
            return rodModel.RodTopHardware == RodTopHardware.Weld && rodModel.CloseClampAttachment == SideTopClampAttachment.Center ||
                (beamSettings.AlwaysWeldedBeamAttachment && currentAttachPosition.Z - zAttachemntPointOffset - bottomRodPoint.Z > 0 && rodModel.CenterBeamAttachment == RodTopHardware.Weld);
        }

        /// <summary>
        /// Allows a clamp when the rod already uses one, when always-clamp or automated detection
        /// is on, or when a panel weld was moved off centre.
        /// </summary>
        bool AllowClampAttachment (AutomatedBeamDetectionSettings beamSettings, TrapezeRodModel rodModel)
        {
            return rodModel.RodTopHardware == RodTopHardware.Clamp || beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection ||
                beamSettings.ChangesByDockablePanelValue && rodModel.RodTopHardware == RodTopHardware.Weld && rodModel.CloseClampAttachment != SideTopClampAttachment.Center;
        }

        /// <summary>
        /// Only DirectShapes marked as hangers whose stored properties are trapeze settings can be
        /// attached to.
        /// </summary>
        bool AllowConnectionToHanger(Element attachElement)
        {
            return attachElement is DirectShape dh && dh.IsHanger() && HangerParametersUtils.GetHangerProperties(dh) is TrapezeHangerSettings;
        }

        /// <summary>
        /// Decides whether the tolerance-based beam search in GetUpperAttachmentBasOnTolerance may
        /// run at all.
        /// </summary>
        bool AllowBeamConnection(TrapezeRodModel rodModel, AutomatedBeamDetectionSettings beamSettings)
        {
            return (beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionToleranceSetting > 0) || 
                   (beamSettings.ChangesByDockablePanelValue && BeamAttachmentUtils.IsClamp(rodModel)) ||
                   beamSettings.ManualAttachFunctionality;
        }

        /// <summary>
        /// A clamp result is usable when valid, not at the origin, allowed under manual mode, and
        /// either below the current hit point or placed from the dockable panel.
        /// </summary>
        bool AllowClampConnection(ClampCalculationResult clampCalculationInfo, XYZ currentAttachPosition, AutomatedBeamDetectionSettings beamSettings, TrapezeRodModel rodModel)
        {
            return clampCalculationInfo.IsValid && !clampCalculationInfo.ClampAttachmentPoint.IsAlmostEqualTo(XYZ.Zero) &&
                        (!beamSettings.ManualAttachFunctionality || clampCalculationInfo.IsAlongMove || rodModel.RodTopHardware == RodTopHardware.Clamp) &&
                        (currentAttachPosition is null || clampCalculationInfo.ClampAttachmentPoint.Z < currentAttachPosition.Z || beamSettings.ChangesByDockablePanelValue);
        }

        /// <summary>
        /// Builds a new storing utility and calls GetSettings on every access; nothing is cached in
        /// this class.
        /// </summary>
        GlobalHangerSettings globalHangerSettings => new GlobalHangerSettingStoringUtils(false).GetSettings();
    }
}
