/*
 * Works out where and how each rod of a trapeze hanger attaches at its top, and writes the outcome
 * into that rod's model. GetUpperAttachmentInfo runs two passes. The first looks at the element
 * the rod meets above: a beam, reached by weld, through-bolt or clamp, or another trapeze hanger,
 * reached by coupling, bolt or strut nut. The second searches around the rod's bottom point for a
 * nearby beam within the clamp's tolerance and may replace the first result. Each accepted outcome
 * goes through SetUpperAttachmentInfo, which updates the rod's hardware, offsets and strut or
 * shift, moves the right rod and calls back to refresh the trapeze width. Global settings are
 * reloaded from storage on each read, and both passes mutate the same rod model and hanger
 * properties.
 */
using Autodesk.Revit.DB;

using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.Hangers.TrapezeHangers;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hardware.StrutNuts;
using DirectShapeControl.Geometry.Hardware.StrutNuts.Management;
using DirectShapeControl.Geometry.TopBoltConnection;
using DirectShapeControl.Geometry.TopBoltConnection.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Rods;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Utils;

using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.PrimaryAnchors;

using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;

using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Geometry.UpperAttachmentLogic
{
    /// <summary>
    /// Holds one hanger and a width-refresh callback; it can be asked about each rod in turn by
    /// index, and each call mutates that hanger's rod models in place.
    /// </summary>
    public class TrapezeHangerUpperAttachmentLogic
    {
        /// <summary>
        /// Vertical clearance of 1/12 in Revit's internal feet, i.e. one inch: used as the weld gap
        /// above the beam contact and as the room a weld needs between the attach point and the rod
        /// bottom.
        /// </summary>
        private const double ConnectionToBeamIncrementalOffset = 1.0 / 12.0;
        /// <summary>
        /// Radius of the vertical search cylinder around a rod when through-bolt candidates are
        /// looked up without a given beam.
        /// </summary>
        private const double BoltConnectionRadius = 0.09;
        /// <summary>
        /// Distance tolerance for XY coincidence of rod points and for deciding whether a clamp
        /// point lies on the line through the first and last rods.
        /// </summary>
        private const double PointTolerance = 0.001;
        /// <summary>
        /// Allowed deviation of a dot product from 1 when two unit vectors must point the same way.
        /// </summary>
        private const double DirectionTolerance = 1e-06;
        /// <summary>
        /// Lookup name of the bolt builder whose length shift is used for through bolts and for
        /// bolted hanger-to-hanger connections.
        /// </summary>
        private const string BoltConnectionName = "Bolt connection";
        /// <summary>
        /// Lookup name of the strut nut builder whose height is used for strut-nut hanger-to-hanger
        /// connections.
        /// </summary>
        private const string StrutNutName = "Strut Nut";

        /// <summary>
        /// Hanger being edited; its Properties.Rods supplies the rod model per index and its
        /// RightRod absorbs strut changes of the other rods.
        /// </summary>
        private readonly TrapezeHanger Hanger;
        /// <summary>
        /// Invoked after a non-center rod's strut changes; a null delegate would throw there,
        /// because SetUpperAttachmentInfo calls it for every non-center rod.
        /// </summary>
        private readonly Action RefreshTrapezeWidth;

        public TrapezeHangerUpperAttachmentLogic(TrapezeHanger hanger, Action refreshTrapezeWidth)
        {
            RefreshTrapezeWidth = refreshTrapezeWidth;
            Hanger = hanger;
        }

        /// <summary>
        /// Entry point for one rod. The return value carries the attach point, beam type and
        /// offsets, while the rod model is updated as a side effect of whichever attachment is
        /// chosen.
        /// </summary>
        public ClampCalculationResult GetUpperAttachmentInfo(Document doc,
                                                             XYZ currentAttachPosition,
                                                             List<XYZ> rods,
                                                             int index,
                                                             Element attachElement,
                                                             Transform transform)
        {
            // Rod model and bottom point share the index, so Hanger.Properties.Rods and rods must
            // be aligned; both lookups run before the try block, so an out-of-range index throws
            // to the caller instead of being logged.
            TrapezeRodModel rodModel = Hanger.Properties.Rods[index];
            XYZ bottomRod = rods[index];

            Element pipe = null;

            // Only the first MEP id is used; with none, pipe stays null and both passes return the
            // default result without touching the rod model.
            string pipeElementId = Hanger.Properties.MepIds.FirstOrDefault();

            if (!string.IsNullOrEmpty(pipeElementId))
            {
                // The id is resolved as a unique id string through Revit's GetElement(string); an
                // unknown id yields null and leads to the same default path.
                pipe = doc.GetElement(pipeElementId);
            }

            RodAttachmentSettings rodSettings = Hanger.Properties.RodAttachmentSettings;

            RodAttachment attachmentType = rodSettings.Type;

            try
            {
                // First pass decides from the element the rod currently meets above.
                ClampCalculationResult clampAttachInfo = GetUpperAttachmentBaseOnTopIntersection(doc, currentAttachPosition, rodModel, rods, index, bottomRod, pipe, transform, attachElement, attachmentType);

                // Second pass receives the first result and returns it unchanged unless a through
                // bolt or a nearby beam within clamp tolerance is accepted.
                clampAttachInfo = GetUpperAttachmentBasOnTolerance(doc, currentAttachPosition, rodModel, rods, index, bottomRod, pipe, transform, clampAttachInfo, rodSettings);

                return clampAttachInfo;
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; the rod model may already be partly updated,
                // and the caller only gets the original position, or the origin when that was
                // null.
                Log.Instance.Error(ex);
                return new ClampCalculationResult()
                {
                    ClampAttachmentPoint = currentAttachPosition ?? XYZ.Zero
                };
            }
        }

        /// <summary>
        /// Picks an attachment from the element hit above the rod, in this priority: weld, through
        /// bolt or clamp for beams, then coupling or hanger-to-hanger for another trapeze hanger.
        /// When nothing applies, including a beam whose clamp calculation is invalid, the rod falls
        /// back to its anchor's hardware with zero clamp offset.
        /// </summary>
        private ClampCalculationResult GetUpperAttachmentBaseOnTopIntersection(Document doc,
                                                                               XYZ currentAttachPosition,
                                                                               TrapezeRodModel rodModel,
                                                                               List<XYZ> rods,
                                                                               int index,
                                                                               XYZ bottomRodPoint,
                                                                               Element pipe,
                                                                               Transform transform,
                                                                               Element attachElement,
                                                                               RodAttachment rodAttachmentType)
        {
            // Default result sits at the current attach position, or at the origin when that is
            // null.
            ClampCalculationResult clampAttachInfo = new ClampCalculationResult()
            {
                ClampAttachmentPoint = currentAttachPosition ?? XYZ.Zero
            };

            // Without a pipe, an attach element or a position there is nothing to evaluate, and
            // the rod model keeps its previous values.
            if (pipe == null || attachElement == null || currentAttachPosition == null)
            {
                return clampAttachInfo;
            }

            // Settings are read once here, so every check in this method sees the same snapshot.
            AutomatedBeamDetectionSettings beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;

            // The beam branch needs a beam-category element and either always-weld or automated
            // detection switched on.
            if (AllowBeamAttachment(attachElement, beamSettings))
            {
                // A weld wins when it is forced, the rod asks for a weld and there is more than
                // 1/12 of clearance; e.g. attach Z 10.5 and rod bottom Z 10.0 leave 10.5 - 0.0833
                // - 10.0 = 0.4167 > 0.
                if (AllowWeldAttachment(rodModel, beamSettings, currentAttachPosition, bottomRodPoint))
                {
                    return GetWeldConnectionInfo(clampAttachInfo,
                                                 currentAttachPosition,
                                                 rodModel,
                                                 rods,
                                                 index,
                                                 attachElement,
                                                 pipe,
                                                 doc);
                }
                else if (AllowThroughBoltAttachment(attachElement, rodModel))
                {
                    // The hit beam is passed in, so no cylinder search runs; if no centered
                    // candidate is found the default result comes back unchanged and, unlike the
                    // fall-through below, the anchor hardware is not restored.
                    return GetThroughBoltInfo(doc,
                                       clampAttachInfo,
                                       rodModel,
                                       rods,
                                       index,
                                       pipe,
                                       bottomRodPoint,
                                       transform,
                                       attachElement);
                }
                else if (AllowClampAttachment(beamSettings))//if automatic attachment was selected
                {
                    // Clamp geometry is computed at the current attach position against the hit
                    // beam, with the global top-of-beam choice and the pipe's line; an invalid
                    // result drops to the anchor fallback at the end.
                    ClampCalculationResult clampCalculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                                          currentAttachPosition,
                                                                                                                          attachElement,
                                                                                                                          beamSettings.TopOfBeam,
                                                                                                                          transform,
                                                                                                                          false,
                                                                                                                          ElementLocation.GetLocationCurveLine(pipe),
                                                                                                                          null,
                                                                                                                          false,
                                                                                                                          SideTopClampAttachment.None);

                    if (clampCalculationInfo.IsValid)
                    {
                        return GetClampConnectionInfo(clampCalculationInfo,
                                               currentAttachPosition,
                                               rodModel,
                                               rods,
                                               index,
                                               attachElement,
                                               pipe,
                                               transform,
                                               bottomRodPoint,
                                               doc);
                    }
                }
            }
            else if (AllowConnectionToHanger(attachElement))
            {
                // AllowConnectionToHanger has already verified a DirectShape, so the cast here
                // cannot yield null.
                return GetHangerAttachmentInfo(clampAttachInfo,
                                               currentAttachPosition,
                                               rodModel,
                                               rods,
                                               index,
                                               attachElement as DirectShape);
            }

            // Fallback: hardware comes from the rod's anchor and any earlier clamp offset is
            // cleared, so no beam offset from a previous run remains.
            rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);

            rodModel.ClampZOffset = 0;

            return clampAttachInfo;
        }

        /// <summary>
        /// Second pass: looks for a beam near the rod's bottom point rather than above it. A stored
        /// bolt preference is tried first; otherwise a side clamp is sized from the clamp builder's
        /// tolerances and accepted when it sits centered over the beam, when it can be reached
        /// within tolerance off the strut line, or when the strut can be changed along that line.
        /// </summary>
        private ClampCalculationResult GetUpperAttachmentBasOnTolerance(Document doc,
                                                                        XYZ currentAttachPosition,
                                                                        TrapezeRodModel rodModel,
                                                                        List<XYZ> rods,
                                                                        int index,
                                                                        XYZ bottomRodPoint,
                                                                        Element pipe,
                                                                        Transform transform,
                                                                        ClampCalculationResult clampAttachInfo,
                                                                        RodAttachmentSettings rodSettings)
        {
            // Reference-plane and level-above attachments keep the first-pass result.
            if (pipe == null || rodSettings.Type == RodAttachment.REFERENCE_PLANE || rodSettings.Type == RodAttachment.LEVEL_ABOVE)
            {
                return clampAttachInfo;
            }

            AutomatedBeamDetectionSettings beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;

            if (rodModel.CenterBeamAttachment == RodTopHardware.Bolt)
            {
                // No beam is passed, so candidates come from a cylinder search around the bottom
                // point; a valid result ends the pass. The same object is returned, and on failure
                // it is unchanged, so the code below continues with the first-pass result.
                var resultInfo = GetThroughBoltInfo(doc, clampAttachInfo, rodModel, rods, index, pipe, bottomRodPoint, transform);

                if (resultInfo.IsValid)
                {
                    return resultInfo;
                }
            }

            // Runs only when some beam-connection mode is on and the rod's side clamp name
            // resolves to a clamp builder.
            if (AllowBeamConnection(rodModel, beamSettings) && BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) is IHangerClampBuilder geometry)
            {
                // Both tolerances depend on rod diameter and bound the horizontal distance the
                // side clamp can span.
                double minTolerance = geometry.GetMinTolerance(rodModel.Diameter);
                double maxTolerance = geometry.GetMaxTolerance(rodModel.Diameter);
                // Manual or panel-driven edits search as far as the clamp allows; automatic mode
                // uses the configured tolerance as the search radius.
                double sideAttachTolerance = beamSettings.ChangesByDockablePanelValue || beamSettings.ManualAttachFunctionality ? maxTolerance : beamSettings.AutomaticBeamConnectionToleranceSetting;

                // Closest family instance met by a cylinder around the bottom point, with
                // unbounded height; for linked models the search also receives the attached
                // element's unique id.
                Element beamElement = DirectShapeControl.Geometry.Utils.GeometryUtils.GetСlosestIntersectedFamilyInstanceByCylinder(doc, bottomRodPoint, sideAttachTolerance, float.MaxValue, rodSettings.Type == RodAttachment.LINKED_MODEL, rodSettings.AttachedToUniqueId);

                if (beamElement != null)
                {
                    // The clamp is evaluated from the bottom point; top-of-beam comes from the rod
                    // when panel values drive it, else from the settings, and the rod's own
                    // close-clamp choice is passed through.
                    var clampCalculationInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc,
                                                                                                       bottomRodPoint,
                                                                                                       beamElement,
                                                                                                       beamSettings.ChangesByDockablePanelValue ? rodModel.ClampTopOfBeam.GetValueOrDefault() : beamSettings.TopOfBeam,
                                                                                                       transform,
                                                                                                       false,
                                                                                                       ElementLocation.GetLocationCurveLine(pipe),
                                                                                                       null,
                                                                                                       beamSettings.ChangesByDockablePanelValue,
                                                                                                       rodModel.CloseClampAttachment);

                    // Horizontal gap between clamp and rod, used only in the off-center branch
                    // below.
                    double distanceBetweenBeamAndRod = clampCalculationInfo.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(bottomRodPoint.ProjectOntoXYPlane());
                    // Accepts only a valid, non-origin clamp below the current attach point,
                    // unless there is no attach point or panel values override.
                    if (AllowClampConnection(clampCalculationInfo, currentAttachPosition, beamSettings))
                    {
                        // Kept so SetUpperAttachmentInfo can shift the right rod by the net strut
                        // change.
                        double oldStrut = rodModel.Strut;

                        XYZ firstRod = rods.First().ProjectOntoXYPlane();
                        XYZ lastRod = rods.Last().ProjectOntoXYPlane();
                        XYZ rodXYZ = bottomRodPoint.ProjectOntoXYPlane();
                        XYZ clampPosition = clampCalculationInfo.ClampAttachmentPoint.ProjectOntoXYPlane();
                        // The center rod of a three-rod trapeze is measured against the first rod;
                        // end rods are measured against the opposite end.
                        bool isSameDirection = rods.Count == 3 && index == 1 ? IsSameDirection(rodModel, firstRod, rods[1].ProjectOntoXYPlane(), rodXYZ, clampPosition) :
                                                                                                  IsSameDirection(rodModel, lastRod, firstRod, rodXYZ, clampPosition);

                        // Centered over the beam: treated as a weld, with the 1/12 gap added to
                        // the adjusted distance, zero clamp angle and no top-of-beam flag.
                        if (clampCalculationInfo.CloseClampAttachment == SideTopClampAttachment.Center)
                        {
                            clampAttachInfo = clampCalculationInfo;

                            // The direction flag is handed to the result so its extra strut length
                            // reflects which side of the rod the clamp lies on.
                            clampAttachInfo.UpdateAdditionalStrutBaseOnDirectionFlag(isSameDirection);

                            clampAttachInfo.AdjustedDistance += ConnectionToBeamIncrementalOffset;

                            rodModel.RodTopHardware = RodTopHardware.Weld;

                            SetUpperAttachmentInfo(rodModel,
                                                   clampAttachInfo.AdditionalStrut,
                                                   oldStrut,
                                                   ConnectionToBeamIncrementalOffset,
                                                   0,
                                                   false,
                                                   clampAttachInfo.CloseClampAttachment,
                                                   RodTopHardware.Weld,
                                                   rods.Count == 3 && index == 1,
                                                   clampAttachInfo.BeamType);
                        }
                        else
                        {
                            // Off-center clamp: the extra strut is recomputed from panel mode,
                            // direction, bottom point and both tolerances before the checks below.
                            clampCalculationInfo.UpdateAdditionalStrutBaseOnInputParameters(beamSettings.ChangesByDockablePanelValue, isSameDirection, bottomRodPoint, maxTolerance, minTolerance);

                            // On the line through the first and last rods, the clamp can be
                            // reached by changing the strut length instead of a side offset.
                            bool isPointOnLine = GeometryUtils.IsPointOnLine(firstRod, lastRod, clampPosition, PointTolerance);

                            // Off the line, the XY gap must lie in [minTolerance, maxTolerance] or
                            // be within 0.01 of the minimum; e.g. min 0.1 and max 0.5 accept gaps
                            // from about 0.09 up to 0.5.
                            bool isAttachmentPossible = !isPointOnLine && (distanceBetweenBeamAndRod <= maxTolerance && distanceBetweenBeamAndRod >= minTolerance || ScalarMath.IsAlmostEqualTo(distanceBetweenBeamAndRod, minTolerance, 0.01));

                            // E.g. strut 1.0 with extra -0.2 gives 0.8 > 0, so an on-line clamp
                            // may shorten the strut.
                            bool canAddStrut = rodModel.Strut + clampCalculationInfo.AdditionalStrut > 0 & isPointOnLine; //if rod is on a line and the calculated strut is more than 0

                            if (canAddStrut || isAttachmentPossible)
                            {
                                clampAttachInfo = clampCalculationInfo;

                                // The two cases exclude each other, since one needs the point on
                                // the line and the other off it; a side-offset attachment passes
                                // zero extra strut, and only the on-line case applies the computed
                                // length.
                                SetUpperAttachmentInfo(rodModel,
                                                       !canAddStrut && isAttachmentPossible ? 0 : clampAttachInfo.AdditionalStrut,
                                                       oldStrut,
                                                       clampAttachInfo.AdjustedDistance,
                                                       clampAttachInfo.ClampAngle,
                                                       clampAttachInfo.TopOfBeam,
                                                       clampAttachInfo.CloseClampAttachment,
                                                       RodTopHardware.Clamp,
                                                       rods.Count == 3 && index == 1,
                                                       clampAttachInfo.BeamType);
                            }
                        }
                    }
                }
            }

            return clampAttachInfo;
        }

        /// <summary>
        /// Applies a weld at the attach position by mutating and returning the same result object.
        /// </summary>
        private ClampCalculationResult GetWeldConnectionInfo(ClampCalculationResult clampAttachInfo,
                                                                     XYZ attachInfoPosition,
                                                                     TrapezeRodModel rodModel,
                                                                     List<XYZ> rods,
                                                                     int index,
                                                                     Element attachElement,
                                                                     Element pipe,
                                                                     Document doc)
        {
            SetWeldInfo(clampAttachInfo,
                        attachInfoPosition,
                        rodModel,
                        rods,
                        index,
                        attachElement,
                        pipe,
                        doc);

            return clampAttachInfo;
        }

        /// <summary>
        /// Turns a valid first-pass clamp calculation into either a clamp or a weld. The strut
        /// change is the clamp's minimum tolerance plus its extra strut, signed by direction; e.g.
        /// 0.05 + 0.2 = 0.25, or -0.25 when not in the same direction, which with a 0.2 strut would
        /// go negative and force the weld path.
        /// </summary>
        private ClampCalculationResult GetClampConnectionInfo(ClampCalculationResult clampAttachInfo,
                                                                       XYZ attachInfoPosition,
                                                                       TrapezeRodModel rodModel,
                                                                       List<XYZ> rods,
                                                                       int index,
                                                                       Element attachElement,
                                                                       Element pipe,
                                                                       Transform transform,
                                                                       XYZ bottomRodPoint,
                                                                       Document doc)
        {
            AutomatedBeamDetectionSettings beamSettings = globalHangerSettings.AutomatedBeamDetectionSettings;

            double oldStrut = rodModel.Strut;

            // Without a clamp builder for the rod's side clamp name, no tolerance is added.
            double adjustmentOffset = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(rodModel.SideHangerClamp) is IHangerClampBuilder geometry ?
                                      geometry.GetMinTolerance(rodModel.Diameter) : 0;
            double additionalDistance = adjustmentOffset + clampAttachInfo.AdditionalStrut;

            XYZ lastRod = rods.Last().ProjectOntoXYPlane();
            XYZ firstRod = rods.First().ProjectOntoXYPlane();
            // Direction is judged from the attach position's XY, which IsSameDirection compares
            // with the end rods; if it matches neither, the sign turns negative.
            XYZ rodXYZ = attachInfoPosition.ProjectOntoXYPlane();
            XYZ clampPosition = clampAttachInfo.ClampAttachmentPoint.ProjectOntoXYPlane();

            additionalDistance = (rods.Count == 3 && index == 1 ? IsSameDirection(rodModel, firstRod, rods[1].ProjectOntoXYPlane(), rodXYZ, clampPosition) :
                                                                 IsSameDirection(rodModel, lastRod, firstRod, rodXYZ, clampPosition)) ? additionalDistance : -additionalDistance;

            // The clamp is rejected when automated detection finds it at or beyond the detection
            // tolerance, when the strut would become negative, or when the clamp point is off the
            // strut line; && binds before ||, so the tolerance test applies only with detection
            // on.
            if (beamSettings.AutomatedDectection && beamSettings.AutomatedDetectionToleranceSetting <= clampPosition.DistanceTo(rodXYZ) ||
                rodModel.Strut + additionalDistance < 0 ||
                !GeometryUtils.IsPointOnLine(firstRod,
                                             lastRod,
                                             clampAttachInfo.ClampAttachmentPoint.ProjectOntoXYPlane(),
                                             PointTolerance))
            {
                // No weld either when the clamp point is less than 1/12 above the rod bottom, or
                // when panel values ask for a non-centered clamp; the clamp result is then
                // returned with zero offset and the rod's hardware left as it was.
                if (clampAttachInfo.ClampAttachmentPoint.Z - ConnectionToBeamIncrementalOffset - bottomRodPoint.Z < 0 ||
                    beamSettings.ChangesByDockablePanelValue && rodModel.CloseClampAttachment != SideTopClampAttachment.Center)
                {
                    rodModel.ClampZOffset = 0;

                    return clampAttachInfo;
                }

                SetWeldInfo(clampAttachInfo,
                            attachInfoPosition,
                            rodModel,
                            rods,
                            index,
                            attachElement,
                            pipe,
                            doc);
            }
            else
            {
                // Clamp accepted: the signed distance becomes the strut change, and top-of-beam
                // follows the rod in panel mode, else the settings.
                SetUpperAttachmentInfo(rodModel,
                                       additionalDistance,
                                       oldStrut,
                                       clampAttachInfo.AdjustedDistance,
                                       clampAttachInfo.ClampAngle,
                                       beamSettings.ChangesByDockablePanelValue ? rodModel.ClampTopOfBeam.GetValueOrDefault() : beamSettings.TopOfBeam,
                                       clampAttachInfo.CloseClampAttachment,
                                       RodTopHardware.Clamp,
                                       rods.Count == 3 && index == 1,
                                       clampAttachInfo.BeamType);
            }

            return clampAttachInfo;
        }

        /// <summary>
        /// Rewrites the result as a centered weld at the attach position with the 1/12 gap and no
        /// extra strut, with the beam type taken from the attach element relative to the pipe line.
        /// Passing the current strut as the old strut keeps the right rod where it is.
        /// </summary>
        private void SetWeldInfo(ClampCalculationResult clampAttachInfo,
                                         XYZ attachInfoPosition,
                                         TrapezeRodModel rodModel,
                                         List<XYZ> rods,
                                         int index,
                                         Element attachElement,
                                         Element pipe,
                                         Document doc)
        {
            clampAttachInfo.AdjustedDistance = ConnectionToBeamIncrementalOffset;

            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition ?? XYZ.Zero;

            clampAttachInfo.AdditionalStrut = 0;

            clampAttachInfo.BeamType = BeamsLogicManager.GetInstance().GetBeamType(doc, attachElement, ElementLocation.GetLocationCurveLine(pipe));

            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.Center;

            SetUpperAttachmentInfo(rodModel,
                                   clampAttachInfo.AdditionalStrut,
                                   rodModel.Strut,
                                   clampAttachInfo.AdjustedDistance,
                                   0,
                                   false,
                                   clampAttachInfo.CloseClampAttachment,
                                   RodTopHardware.Weld,
                                   rods.Count == 3 && index == 1,
                                   clampAttachInfo.BeamType);
        }

        /// <summary>
        /// Tries a rod-to-rod coupling first; only if the rod does not end up with coupling
        /// hardware is a hanger-to-hanger connection computed on the same result object.
        /// </summary>
        private ClampCalculationResult GetHangerAttachmentInfo(ClampCalculationResult clampAttachInfo,
                                                                        XYZ attachInfoPosition,
                                                                        TrapezeRodModel rodModel,
                                                                        List<XYZ> rods,
                                                                        int index,
                                                                        DirectShape directShapeHanger)
        {
            ClampCalculationResult rodToRodInfo = GetRodToRodInfo(clampAttachInfo,
                                                                  attachInfoPosition,
                                                                  rodModel,
                                                                  rods,
                                                                  index,
                                                                  directShapeHanger);

            if (rodModel.RodTopHardware == RodTopHardware.Coupling)
            {
                return rodToRodInfo;
            }

            return GetHangerToHangerInfo(clampAttachInfo,
                                         attachInfoPosition,
                                         rodModel,
                                         rods,
                                         index,
                                         directShapeHanger);
        }

        /// <summary>
        /// Succeeds when the target hanger has a rod at the attach point's XY and the rod model
        /// opts for a coupler; the result then sits exactly at the attach position with no offset,
        /// beam type or strut change.
        /// </summary>
        private ClampCalculationResult GetRodToRodInfo(ClampCalculationResult clampAttachInfo,
                                                                XYZ attachInfoPosition,
                                                                TrapezeRodModel rodModel,
                                                                List<XYZ> rods,
                                                                int index,
                                                                DirectShape directShapeHanger)
        {
            // On failure only a Coupling value left from a previous run is cleared, so that it
            // cannot short-circuit the caller. Any other RodTopHardware value is kept.
            if (!GetRodToRodAttachment(directShapeHanger, attachInfoPosition, rodModel))
            {
                if (rodModel.RodTopHardware == RodTopHardware.Coupling)
                {
                    rodModel.RodTopHardware = PrimaryAnchorManager.GetHardwareType(rodModel.Anchor);
                }

                return clampAttachInfo;
            }

            clampAttachInfo.AdjustedDistance = 0;

            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition;

            clampAttachInfo.AdditionalStrut = 0;

            clampAttachInfo.BeamType = BeamTypes.None;

            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.None;

            SetUpperAttachmentInfo(rodModel,
                                   clampAttachInfo.AdditionalStrut,
                                   rodModel.Strut,
                                   clampAttachInfo.AdjustedDistance,
                                   0,
                                   false,
                                   clampAttachInfo.CloseClampAttachment,
                                   RodTopHardware.Coupling,
                                   rods.Count == 3 && index == 1,
                                   clampAttachInfo.BeamType);

            return clampAttachInfo;
        }

        /// <summary>
        /// Looks for a beam the rod can bolt through at its center: either the given beam or every
        /// element a 0.09-radius cylinder around the rod meets. Each candidate gets a clamp
        /// calculation, and the closest valid, typed, centered one wins. Success also needs the rod
        /// model to accept bolt as center hardware; otherwise attachInfo comes back unchanged.
        /// </summary>
        private ClampCalculationResult GetThroughBoltInfo(Document doc,
                                                                   ClampCalculationResult attachInfo,
                                                                   TrapezeRodModel rodModel,
                                                                   List<XYZ> rods,
                                                                   int index,
                                                                   Element pipe,
                                                                   XYZ rod,
                                                                   Transform transform,
                                                                   Element beamElement = null)
        {
            Line pipeLine = ElementLocation.GetLocationCurveLine(pipe);

            List<Element> allIntersectedElements = beamElement is not null ? new List<Element> { beamElement } : GeometryUtils.GetIntersectedElementsByCylinder(doc, rod, BoltConnectionRadius, float.MaxValue, true);

            bool dockablePanelFlag = globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue;

            // Panel mode forwards the rod's own clamp placement; otherwise no placement is
            // imposed.
            var sideTopClampAttachment = dockablePanelFlag ? rodModel.CloseClampAttachment : SideTopClampAttachment.None;

            if (allIntersectedElements.Any())
            {
                // ToList makes every candidate be calculated before filtering; with no survivors
                // FirstOrDefault yields null and nothing is changed.
                ClampCalculationResult throughBoltClampInfo = allIntersectedElements.Select(e =>
                                                                                   BeamsLogicManager.GetInstance().
                                                                                   GetClampCalculationInfo(doc,
                                                                                                           rod,
                                                                                                           e,
                                                                                                           false,
                                                                                                           transform,
                                                                                                           false,
                                                                                                           pipeLine,
                                                                                                           null,
                                                                                                           dockablePanelFlag,
                                                                                                           sideTopClampAttachment)).
                                                                                    ToList().
                                                                                    Where(i => i.IsValid && i.BeamType != BeamTypes.None && i.CloseClampAttachment == SideTopClampAttachment.Center).
                                                                                    OrderBy(i => i.ClampAttachmentPoint.DistanceTo(rod)).
                                                                                    FirstOrDefault();

                if (throughBoltClampInfo != null && rodModel.TrySetCenterHardware(RodTopHardware.Bolt))
                {
                    attachInfo.BeamType = throughBoltClampInfo.BeamType;

                    attachInfo.CloseClampAttachment = SideTopClampAttachment.Center;

                    attachInfo.TopOfBeam = false;

                    attachInfo.AdjustedDistance = 0;

                    attachInfo.IsValid = true;

                    // The bolt length shift for this diameter raises the attach point and adds to
                    // the Z offset; e.g. adjusted distance 0.2 and shift 0.05 give a Z offset of
                    // 0.25.
                    double offset = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName(BoltConnectionName).GetLenghtShift(rodModel.Diameter);

                    bool isCenterRod = rods.Count == 3 && index == 1;

                    double attachInfoDistance = throughBoltClampInfo.AdjustedDistance + offset;

                    attachInfo.ClampAttachmentPoint = throughBoltClampInfo.ClampAttachmentPoint + new XYZ(0, 0, offset);

                    // Only panel-driven edits carry the calculated extra strut, signed by
                    // direction; automatic mode leaves the strut length as it is.
                    if (dockablePanelFlag)
                    {
                        XYZ firstRod = rods.First().ProjectOntoXYPlane();
                        XYZ lastRod = rods.Last().ProjectOntoXYPlane();
                        XYZ rodXYZ = rod.ProjectOntoXYPlane();
                        XYZ clampPosition = attachInfo.ClampAttachmentPoint.ProjectOntoXYPlane();

                        attachInfo.AdditionalStrut = throughBoltClampInfo.AdditionalStrut;

                        bool isSameDirection = isCenterRod ? IsSameDirection(rodModel, firstRod, rods[1].ProjectOntoXYPlane(), rodXYZ, clampPosition) : IsSameDirection(rodModel, lastRod, firstRod, rodXYZ, clampPosition);

                        attachInfo.UpdateAdditionalStrutBaseOnDirectionFlag(isSameDirection);

                        SetUpperAttachmentInfo(rodModel,
                                               attachInfo.AdditionalStrut,
                                               rodModel.Strut,
                                               attachInfoDistance,
                                               0,
                                               attachInfo.TopOfBeam,
                                               attachInfo.CloseClampAttachment,
                                               RodTopHardware.Bolt,
                                               isCenterRod,
                                               attachInfo.BeamType);
                    }
                    else
                    {
                        SetUpperAttachmentInfo(rodModel,
                                               0,
                                               rodModel.Strut,
                                               attachInfoDistance,
                                               0,
                                               attachInfo.TopOfBeam,
                                               attachInfo.CloseClampAttachment,
                                               RodTopHardware.Bolt,
                                               isCenterRod,
                                               attachInfo.BeamType);
                    }
                }
            }

            return attachInfo;
        }

        /// <summary>
        /// Connects to a trapeze tier of another hanger; a zero attachment-point offset means no
        /// connection and leaves everything unchanged. The adjusted distance is the negated
        /// attachment-point offset, while the rod's Z offset and hardware come from the
        /// calculation.
        /// </summary>
        private ClampCalculationResult GetHangerToHangerInfo(ClampCalculationResult clampAttachInfo,
                                                                      XYZ attachInfoPosition,
                                                                      TrapezeRodModel rodModel,
                                                                      List<XYZ> rods,
                                                                      int index,
                                                                      DirectShape directShapeHanger)
        {
            HangerToHangerCalculationResult hangerToHangerCalculationResult = GetHangerToHangerAttachment(directShapeHanger, rodModel);
            // Exact comparison: only a true zero counts as no connection.
            if (hangerToHangerCalculationResult.ZAttachemntPointOffset == 0)
            {
                return clampAttachInfo;
            }

            clampAttachInfo.AdjustedDistance = -hangerToHangerCalculationResult.ZAttachemntPointOffset;

            clampAttachInfo.ClampAttachmentPoint = attachInfoPosition;

            clampAttachInfo.AdditionalStrut = 0;

            clampAttachInfo.BeamType = BeamTypes.None;

            clampAttachInfo.CloseClampAttachment = SideTopClampAttachment.None;

            SetUpperAttachmentInfo(rodModel,
                                   clampAttachInfo.AdditionalStrut,
                                   rodModel.Strut,
                                   hangerToHangerCalculationResult.ZOffset,
                                   0,
                                   false,
                                   clampAttachInfo.CloseClampAttachment,
                                   hangerToHangerCalculationResult.RodTopHardware,
                                   rods.Count == 3 && index == 1,
                                   clampAttachInfo.BeamType);

            return clampAttachInfo;
        }

        /// <summary>
        /// Writes all of a rod's upper-attachment fields. For the center rod of a three-rod trapeze
        /// the extra length moves its shift; for other rods it lengthens the strut, and the right
        /// rod's shift follows the net change against oldStrut, e.g. old 1.0, current 1.0, extra
        /// 0.25 give strut 1.25 and right shift +0.25.
        /// </summary>
        private void SetUpperAttachmentInfo(TrapezeRodModel rodModel,
                                                    double additionalStrut,
                                                    double oldStrut,
                                                    double clampZOffset,
                                                    double clampAngle,
                                                    bool topOfBeam,
                                                    SideTopClampAttachment sideTopClampAttachment,
                                                    RodTopHardware rodTopHardware,
                                                    bool isCenterRod,
                                                    BeamTypes beamType)

        {
            rodModel.RodTopHardware = rodTopHardware;
            rodModel.ClampZOffset = clampZOffset;
            rodModel.ClampAngle = clampAngle;
            rodModel.ClampTopOfBeam = topOfBeam;
            rodModel.CloseClampAttachment = sideTopClampAttachment;
            rodModel.BeamType = beamType;

            if (isCenterRod)
            {
                rodModel.Shift += additionalStrut;
            }
            else
            {
                rodModel.Strut += additionalStrut;

                // The right rod follows the difference between the new strut and oldStrut, and
                // RefreshTrapezeWidth runs even when that difference is zero.
                Hanger.Properties.RightRod.Shift += rodModel.Strut - oldStrut;

                RefreshTrapezeWidth();
            }
        }

        /// <summary>
        /// True when the rod-to-clamp direction points the same way as the direction from the
        /// reference rod to the clamp, i.e. the clamp lies outward beyond this rod. E.g. ends (0,0)
        /// and (10,0), rod at (10,0): clamp (11,0) gives dot 1, true; clamp (9,0) gives dot -1,
        /// false.
        /// </summary>
        private bool IsSameDirection(TrapezeRodModel rodModel, XYZ lastRod, XYZ firstRod, XYZ attachPosition, XYZ clampAttachPosition)
        {
            XYZ cpDirectionVector = (clampAttachPosition - attachPosition).Normalize();

            XYZ sideStrutDirection = XYZ.Zero;

            // For the center rod, callers pass the first rod as lastRod and the center rod itself
            // as firstRod, so this branch matches and the first rod becomes the reference.
            if (firstRod.IsAlmostEqualTo(attachPosition))
            {
                sideStrutDirection = (clampAttachPosition - lastRod).Normalize();
            }
            else if (lastRod.IsAlmostEqualTo(attachPosition))
            {
                sideStrutDirection = (clampAttachPosition - firstRod).Normalize();
            }

            // If the attach position matches neither point, the side direction stays zero, the dot
            // product is 0 and the result is false.
            return Math.Abs(cpDirectionVector.DotProduct(sideStrutDirection) - 1) < DirectionTolerance;
        }

        /// <summary>
        /// Reads the target hanger's first trapeze tier. Strut-nut mode applies only to strut or
        /// double-strut tiers and follows the rod's own hardware when panel values drive it, else
        /// the global hanger-to-hanger mode. The offset given to the tier is the strut nut height
        /// or the bolt length shift for this rod diameter.
        /// </summary>
        private HangerToHangerCalculationResult GetHangerToHangerAttachment(DirectShape dh, TrapezeRodModel rodModel)
        {
            var hangerToHangerCalculationResult = new HangerToHangerCalculationResult();

            if (HangerParametersUtils.GetHangerProperties(dh) is not TrapezeHangerSettings trapezeHangerSettings)
            {
                // Non-trapeze targets and hangers without tiers return the default result, which
                // the caller checks by its attachment-point offset.
                return hangerToHangerCalculationResult;
            }

            TrapezeModel trapezeModel = trapezeHangerSettings.Trapezes.FirstOrDefault();

            if (trapezeModel is null)
            {
                return hangerToHangerCalculationResult;
            }

            bool useDoubleStrut = (trapezeModel.Type is TrapezeHangerTierTypes.Strut || trapezeModel.Type is TrapezeHangerTierTypes.DoubleStrut) &&
                                  (globalHangerSettings.AutomatedBeamDetectionSettings.ChangesByDockablePanelValue ? rodModel.RodTopHardware == RodTopHardware.StrutNut :
                                                                                                                     globalHangerSettings.AttachmentSettings.HangerToHangerMode == RodTopHardware.StrutNut);

            IHangerTopBoltBuilder topBoltBuilder = HangerTopBoltBuilderManager.GetInstance().GetHangerBoltGeometryByName(BoltConnectionName);

            IStrutNutBuilder strutNutBuilder = StrutNutBuilderManager.GetInstance().GetStrutNutGeometryByName(StrutNutName);

            // The bolt path uses the same diameter-based length shift as a through bolt.
            double adjustmentOffset = useDoubleStrut ? strutNutBuilder.GetHeightWithOffset() : topBoltBuilder.GetLenghtShift(rodModel.Diameter);

            var (offset, attachmentPointOffset) = trapezeModel.GetStrutNutAttachmentPoint(adjustmentOffset, useDoubleStrut);

            return new HangerToHangerCalculationResult(offset,
                                                       attachmentPointOffset,
                                                       useDoubleStrut ? RodTopHardware.StrutNut : RodTopHardware.Bolt);
        }

        /// <summary>
        /// True only when the target hanger has rods, one of them matches the attach point within
        /// 0.001 in XY, and the rod model, given global settings, decides to use a coupler.
        /// </summary>
        private bool GetRodToRodAttachment(DirectShape dh, XYZ attachPoint, TrapezeRodModel rodModel)
        {
            List<PointData> hangerRods = HangerParametersUtils.GetRodsPointData(dh);

            if (hangerRods.IsNullOrEmpty())
            {
                return false;
            }

            if (hangerRods.Select(p => p.Point.AsXYZ().ProjectOntoXYPlane()).Where(p => p.IsAlmostEqualTo(attachPoint.ProjectOntoXYPlane(), PointTolerance)).FirstOrDefault() is null)
            {
                return false;
            }

            // The coupler decision is delegated to the rod model with freshly loaded global
            // settings.
            return rodModel.UseCouplerForRodToRodConnection(globalHangerSettings);
        }

        /// <summary>
        /// Gate for the whole beam branch; the weld, bolt and clamp checks inside it add their own
        /// conditions.
        /// </summary>
        private bool AllowBeamAttachment(Element attachElement, AutomatedBeamDetectionSettings beamSettings)
        {
            return attachElement.IsBeamCategory() && (beamSettings.AlwaysWeldedBeamAttachment || beamSettings.AutomatedDectection);
        }

        private bool AllowThroughBoltAttachment(Element attachElement, TrapezeRodModel rodModel)
        {
            return attachElement.IsBeamCategory() && rodModel.CenterBeamAttachment == RodTopHardware.Bolt;
        }

        /// <summary>
        /// The rod bottom must sit more than 1/12 below the attach point, leaving room for the weld
        /// gap.
        /// </summary>
        private bool AllowWeldAttachment(TrapezeRodModel rodModel, AutomatedBeamDetectionSettings beamSettings, XYZ currentAttachPosition, XYZ bottomRodPoint)
        {
            return beamSettings.AlwaysWeldedBeamAttachment && currentAttachPosition.Z - ConnectionToBeamIncrementalOffset - bottomRodPoint.Z > 0 && rodModel.CenterBeamAttachment == RodTopHardware.Weld;
        }

        private bool AllowClampAttachment(AutomatedBeamDetectionSettings beamSettings)
        {
            return beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection;
        }

        /// <summary>
        /// Only DirectShapes marked as hangers whose stored properties are trapeze settings
        /// qualify.
        /// </summary>
        private bool AllowConnectionToHanger(Element attachElement)
        {
            return attachElement is DirectShape dShape && dShape.IsHanger() && HangerParametersUtils.GetHangerProperties(dShape) is TrapezeHangerSettings;
        }

        /// <summary>
        /// Automatic connection with a positive tolerance, panel-driven values or manual attach
        /// each turn on the nearby-beam search.
        /// </summary>
        private bool AllowBeamConnection(TrapezeRodModel rodModel, AutomatedBeamDetectionSettings beamSettings)
        {
            return (beamSettings.AutomaticBeamConnectionSettings && beamSettings.AutomaticBeamConnectionToleranceSetting > 0) ||
                    beamSettings.ChangesByDockablePanelValue ||
                    beamSettings.ManualAttachFunctionality;
        }

        /// <summary>
        /// A clamp point at the origin is rejected like an invalid result; otherwise the clamp must
        /// lie below the current attach point unless that point is null or panel values override.
        /// </summary>
        private bool AllowClampConnection(ClampCalculationResult clampCalculationInfo, XYZ currentAttachPosition, AutomatedBeamDetectionSettings beamSettings)
        {
            return clampCalculationInfo.IsValid &&
                  !clampCalculationInfo.ClampAttachmentPoint.IsAlmostEqualTo(XYZ.Zero) &&
                   (currentAttachPosition is null || clampCalculationInfo.ClampAttachmentPoint.Z < currentAttachPosition.Z || beamSettings.ChangesByDockablePanelValue);
        }

        /// <summary>
        /// Each read builds a new reader and loads the settings again, so methods that read it once
        /// into a local see one snapshot, while separate reads each reload.
        /// </summary>
        private GlobalHangerSettings globalHangerSettings
        {
            get
            {
                return new GlobalHangerSettingStoringUtils(false).GetSettings();
            }
        }
    }
}
