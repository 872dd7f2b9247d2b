/*
 * Builds round strap hanger geometry and keeps its settings in step with the model around it.
 * Setting Settings wraps them in a new DefaultRoundStrapHanger. RefreshSnappingProperties snaps to
 * the nearest candidate MEP element and copies its outer width into MepSize.
 * RefreshAttachmentProperties then finds where the rod attaches, tries to fit a beam clamp,
 * derives Depth unless it is overridden and places the first field point. BuildGeometry draws the
 * strap, plus a clamp only when the attachment step set RodTopHardware to Clamp, so the geometry
 * reflects the last refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.Hangers.RoundStrapHangers.Hangers;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using Galrinix.Revit;

namespace DirectShapeControl.Geometry.Hangers.RoundStrapHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class RoundStrapHangerBuilder : MonoHangerBuilder
    {
        private RoundStrapHanger _hanger;

        public override HangerTypes HangerShape { get { return HangerTypes.ROUND_STRAP; } }

        public override HangerSettings Settings
        {
            get
            {
                return _hanger.Properties;
            }
            set
            {
                var properties = value as RoundStrapHangerSettings;

                // Each assignment builds a fresh hanger around the given settings, so nothing from
                // the previous hanger carries over except what the settings object itself holds.
                _hanger = new DefaultRoundStrapHanger
                {
                    Properties = properties
                };

                snappedMep = null;
            }
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            return BuildGeometry(transform, XYZ.Zero);
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            // GetGeometryCenterByCenter returns its input unchanged here, so the strap and the
            // clamp are built around the passed center; the one-argument overload uses the origin.
            var geometryCenter = GetGeometryCenterByCenter(center);

            var result = new List<GeometryObject>();
            result.AddRange(_hanger.CreateGeometry(transform, geometryCenter));
            // The clamp part is empty unless RodTopHardware is Clamp, so the result is the strap
            // geometry alone in every other case.
            result.AddRange(GetUpperAttachment(transform, geometryCenter));

            return result;
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            // The base refresh runs before the nearest element is chosen, and the settings are
            // read back through the Settings getter.
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);

            var properties = Settings as RoundStrapHangerSettings;

            // With no candidate GalriNix the snapped element is cleared, so MepSize keeps its previous
            // value.
            snappedMep = galrinix.Any()
                ? HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, HangerAlignUtils.GetRevitLinkTransform(Settings, Document), !Settings.IsDistributed)
                : null;

            if (snappedMep != null)
            {
                // Insulation counts toward the outer size only when IncludeInsulation is true; a
                // null value is treated as false.
                var mepSize = MepUtils.GetOuterMepSize(snappedMep, properties.IncludeInsulation ?? false, true);
                properties.MepSize = mepSize.Width;
            }
        }

        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            var properties = Settings as RoundStrapHangerSettings;
            var topMepPoint = GetGeometryCenterByCenter(XYZ.Zero);
            // Two points half a MepSize below and above the local geometry center, mapped to model
            // coordinates; the lower one drives the attach search and Depth, and the upper one is
            // handed to the clamp search.
            var topMepPointPreTransform = transform.OfPoint(topMepPoint - XYZ.BasisZ.Multiply(properties.MepSize * 0.5));
            var topMepPointPreTransformIncludingInsulation = transform.OfPoint(topMepPoint + XYZ.BasisZ.Multiply(properties.MepSize *0.5));
            var attachment = Attachable.GetAttach(properties.RodAttachmentSettings.Type, properties.RodAttachmentSettings.AttachedToUniqueId);
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            AnchorDeckOffsetSettings settings = globalSettings.AnchorDeckOffsetSettings;

            var (targetPoint, attachElement) = attachment.GetAttachPosition(topMepPointPreTransform, doc, null);
            // The deck offset applies only when the attach element passes isFloor, otherwise 0 is
            // added.
            double deckOffset = isFloor(attachElement) ? settings.DeckOffset : 0;
            // Besides returning a clamp height, this call resets RodTopHardware and sets it to
            // Clamp only when a clamp fits, which the branches below rely on.
            var upperAttachmentInfo = GetUpperAttachmentInfo(doc, attachElement, properties, topMepPointPreTransformIncludingInsulation, targetPoint, transform);

            if (properties.IsDepthOverridden == false)
            {
                // Worked example: clamp height 10, deck offset 0.25, lower point Z 8, MepSize 0.5
                // and gauge 0.01 give Depth = 10.25 - 8.51 = 1.74. The next branch uses the attach
                // point's Z the same way.
                if (upperAttachmentInfo != null && properties.UpperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
                {
                    // if geom attachable, depth is based off geom attachable
                    properties.Depth = (double)upperAttachmentInfo + deckOffset 
                        - (topMepPointPreTransform.Z  + properties.MepSize + properties.MetalGaugeThickness);
                }
                else if (targetPoint != null)
                {
                    // there is no geom atttachable , so depth based off which ever element its attacing to
                    properties.Depth = targetPoint.Z + deckOffset 
                        - (topMepPointPreTransform.Z + properties.MepSize + properties.MetalGaugeThickness);
                    properties.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                }
                else
                {
                    // depth is 1 if nothing is picked yet
                    properties.Depth = 1;
                    properties.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                }
            }

            // Field points are updated only when the list exists; its first entry is treated as
            // the left point and is created with index 0 when the list is empty.
            if (_hanger.Properties.FieldPoints != null )
            {
                var mepSize = _hanger.Properties.MepSize;
                var topExtension = _hanger.Properties.TopExtension;
                var metalGauge = _hanger.Properties.MetalGaugeThickness;
                var depth = _hanger.Properties.Depth;

                // The point sits a half MepSize plus the metal gauge above the center, then Depth
                // higher still, and half the top extension along X. With MepSize 0.5, gauge 0.01,
                // Depth 1.74 and TopExtension 0.2 it lands at (0.1, 0, 2.0) before the transform.
                var fieldPointZOffset = 0.5 * mepSize + metalGauge;
                double horizontalOffset = topExtension;

                var hangerCenter = GetGeometryCenterByCenter(XYZ.Zero);
                var position = hangerCenter + XYZ.BasisZ.Multiply(fieldPointZOffset + depth)
                    + XYZ.BasisX * (0.5 * horizontalOffset);
                // The point is kept in model units, as the other hangers' field points are.
                var localPoint = transform.OfPoint(position).AsVector3(9);
                var existingLeftPoint = _hanger.Properties.FieldPoints.FirstOrDefault();
                
                if (existingLeftPoint == null)
                {
                    _hanger.Properties.FieldPoints.Add(new FieldPointModel(0, localPoint));
                }
                else
                {
                    existingLeftPoint.Point = localPoint;
                }
            }
        }
        private IEnumerable<GeometryObject> GetUpperAttachment(Transform transform, XYZ geometryCenter)
        {
            // Only a Clamp top hardware produces extra geometry; every other setting adds nothing.
            if(_hanger.Properties.UpperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                return GetClampGeometry(transform, geometryCenter);
            }
            else
            {
                return new List<GeometryObject>();
            }
        }

        private double? GetUpperAttachmentInfo(Document doc, Element attachElement, RoundStrapHangerSettings settings, 
            XYZ topMepPoint,XYZ attachPoint, Transform transform)
        {
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var beamSettings = globalSettings.AutomatedBeamDetectionSettings;
            // Resetting to None first means that every early return below leaves no clamp; only a
            // successful clamp fit sets Clamp again.
            settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            var MepId = settings.MepIds.FirstOrDefault();

            Element topElement = null;
            // Only the first MEP id is used; with no id, no element or no location line there is
            // nothing to clamp against and null is returned.
            if (!String.IsNullOrEmpty(MepId))
            {
                topElement = MepId == null ? null : doc.GetElement(MepId);
            }

            if (topElement == null)
            {
                return null;
            }

            var pipeLine = topElement.GetLocationCurveLine();

            if (pipeLine == null)
            {
                return null;
            }

            // The clamp fit is tried only when IsClampAttachmentAvailable accepts the beam
            // settings and the attach element.
            if (IsClampAttachmentAvailable(beamSettings, attachElement))
            {
                var clampCalculationInfo = GetClampConnection(settings, doc, topMepPoint, attachElement, transform, pipeLine);

                if (clampCalculationInfo != null)
                {
                    return clampCalculationInfo;
                }
            }
           
            // default result if it doesnt support a clamp , or if no clamp touches the beam
            return null;
        }

        private double? GetClampConnection(
            RoundStrapHangerSettings settings, 
            Document doc, XYZ topMepPoint,
            Element attachElement,
            Transform transform,
            Line pipeLine)
        {
            // One clamp calculation is made against the given attach element, using the pipe's
            // location line.
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(
                doc, topMepPoint, attachElement, false, transform, true, pipeLine);           
            
                // Only the horizontal offset counts, because both points are projected onto the XY
                // plane before measuring.
                var distanceXY = GeometryUtils.ProjectOntoXYPlane(result.ClampAttachmentPoint).DistanceTo(
                    GeometryUtils.ProjectOntoXYPlane(topMepPoint));

                var hangerClamp = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(
                    settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
                // With no clamp builder found the upper bound is 0, so no offset of at least a
                // positive gauge can pass.
                var defaultRodAttachWidth = hangerClamp != null ? hangerClamp.GetWidthShift() : 0;
                
                // The offset must lie between the metal gauge and the clamp width shift, e.g.
                // gauge 0.01 and width 0.1 accept 0.05 but reject 0.005 and 0.12.
                if (distanceXY <= defaultRodAttachWidth && distanceXY >= settings.MetalGaugeThickness)
                {
                    var upperSettings = settings.UpperAttachmentSettings;
                    upperSettings.RodTopHardware = RodTopHardware.Clamp;
                    upperSettings.ClampZOffset = result.AdjustedDistance;
                    upperSettings.UpperAttachmentWidth = result.AdjustedDistance;
                    upperSettings.BeamProfileLength = result.BeamProfileLength;
                    upperSettings.ClampAngle = result.ClampAngle;
                    upperSettings.CloseClampAttachment = result.CloseClampAttachment;
                    upperSettings.BeamType = result.BeamType;
                    upperSettings.IsAlong = result.IsAlongMove;

                    // result of z coordiante
                    return result.ClampAttachmentPoint.Z - upperSettings.ClampZOffset;
                }
            
            else
            {
                // A failed fit leaves the hardware at None, so BuildGeometry draws no clamp.
                settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            }

            // default result if it doesnt support a clamp, or if no clamp touches the beam
            return null;
        }

        private double? GetClampConnection(RoundStrapHangerSettings settings,
            AutomatedBeamDetectionSettings beamSettings,
            Document doc,
            XYZ topMepPoint,
            Transform transform,
            Line pipeLine
            )
        {
            // A fixed 3/8 inch length is parsed and passed to GetMaxTolerance to get the clamp's
            // search width.
            var oldStandard = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            var hangerClamp = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(
                    settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            var defaultRodAttachWidth = hangerClamp != null ? hangerClamp.GetMaxTolerance(oldStandard) : 0;

            // Manual attach uses the clamp tolerance alone; automatic detection widens it to the
            // single-rod setting when that is larger, e.g. 0.1 and 0.25 give 0.25.
            var distanceXY = beamSettings.ManualAttachFunctionality ? 
                    defaultRodAttachWidth : 
                    Math.Max(defaultRodAttachWidth, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);

            // The search is a vertical cylinder of that radius around the top point with
            // effectively unbounded height.
            var targettedAttachElement = GeometryUtils.GetIntersectedElementsByCylinder(doc, topMepPoint,
                distanceXY, float.MaxValue, true);

            if (targettedAttachElement.Any())
            {
                // One clamp calculation is made for each element found, and all of them are
                // compared below.
                var calculations = targettedAttachElement.Select(element =>
                            BeamsLogicManager.GetInstance().GetClampCalculationInfo(
                                doc, topMepPoint, element, false, transform, true, pipeLine)).ToList();

                ClampCalculationResult nearestCalculationResult = null;
                var shortestDistance = double.MaxValue;
                foreach (var calculationResult in calculations)
                {
                    var distanceXYcalc = GeometryUtils.ProjectOntoXYPlane(calculationResult.ClampAttachmentPoint)
                        .DistanceTo(GeometryUtils.ProjectOntoXYPlane(topMepPoint));

                    var distanceXYZ = calculationResult.ClampAttachmentPoint.DistanceTo(topMepPoint);
                    
                    // The strict less-than comparison inside the check keeps the earlier candidate
                    // when two are equally close in 3D.
                    if (IsClampAttachmentAvailable(settings, distanceXYcalc, distanceXY, distanceXYZ, shortestDistance))
                    {
                        nearestCalculationResult = calculationResult;
                        shortestDistance = distanceXYZ;
                    }
                }

                if (nearestCalculationResult != null)
                {
                    var upperSettings = settings.UpperAttachmentSettings;
                    upperSettings.RodTopHardware = RodTopHardware.Clamp;
                    upperSettings.ClampZOffset = nearestCalculationResult.AdjustedDistance;
                    upperSettings.UpperAttachmentWidth = nearestCalculationResult.AdjustedDistance;
                    upperSettings.BeamProfileLength = nearestCalculationResult.BeamProfileLength;
                    upperSettings.ClampAngle = nearestCalculationResult.ClampAngle;
                    upperSettings.CloseClampAttachment = nearestCalculationResult.CloseClampAttachment;
                    upperSettings.BeamType = nearestCalculationResult.BeamType;

                    // The returned height is the clamp point's Z lowered by ClampZOffset, e.g. Z
                    // 12 and offset 0.3 give 11.7.
                    return nearestCalculationResult.ClampAttachmentPoint.Z - upperSettings.ClampZOffset;
                }
            }
            
            settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            return null;
        }

        /// <summary>
        /// A beam-category element qualifies when either always-clamp or automated detection is on,
        /// and manual attach qualifies any element.
        /// </summary>
        private bool IsClampAttachmentAvailable(AutomatedBeamDetectionSettings beamSettings, Element attachElement)
        {
            return (TopClampUtils.IsBeamCategory(attachElement) && 
                    (beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection)) 
                    || beamSettings.ManualAttachFunctionality;
        }

        private bool IsClampAttachmentAvailable(RoundStrapHangerSettings settings, double distanceXY, 
            double maxTolreance, double distanceXYZ, double shortestDistance)
        {
            var metalGauge = settings.MetalGaugeThickness;
            // The horizontal offset must lie within the gauge-to-tolerance range, or be within
            // 0.01 of the gauge, and the 3D distance must beat the best so far.
            return ((distanceXY <= maxTolreance && distanceXY >= metalGauge) || 
                    distanceXY.IsAlmostEqualTo(metalGauge, 0.01) == true) &&
                    distanceXYZ < shortestDistance;
        }
        private IEnumerable<GeometryObject> GetClampGeometry(Transform transform, XYZ geometryCenter)
        {
            var properties = _hanger.Properties;
            var metalGauge = properties.MetalGaugeThickness;
            var mepSize = properties.MepSize;

            // The clamp starts from the same height as the field point: half MepSize plus gauge
            // plus Depth above the center.
            var fieldPointZOffset = 0.5 * mepSize + metalGauge;
            var center = geometryCenter + XYZ.BasisZ.Multiply(fieldPointZOffset + properties.Depth);

            var clamp = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(
                    properties.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;

            if (properties.UpperAttachmentSettings.IsAlong == false)
            {
                var widthShift = clamp.GetWidthShift();
                // Across the beam with ClampAngle 0, the shift becomes -(width + gauge), so the
                // center moves +X. With another angle it moves -X by the width alone, e.g. width
                // 0.1 and gauge 0.01 give +0.11 or -0.1.
                widthShift += properties.UpperAttachmentSettings.ClampAngle != 0
                     ? 0 : metalGauge;

                if (properties.UpperAttachmentSettings.ClampAngle == 0)
                {
                    widthShift = -widthShift;
                }

                center -= XYZ.BasisX.Multiply(widthShift);
            }
            else
            {
                var intersectingBeamWidth = clamp.GetBeamWidth();
                var BeamProfileLength = 0.0625;
                // Along the beam, the Y shift is a fixed 0.0625 whose sign follows ClampAngle: a
                // positive angle shifts +Y, zero or negative shifts -Y. X moves back by half the
                // beam width.
                center += XYZ.BasisY.Multiply(properties.UpperAttachmentSettings.ClampAngle > 0 ? BeamProfileLength : -BeamProfileLength);
                center -= XYZ.BasisX.Multiply(intersectingBeamWidth / 2);
            }
            
            // The combined transform applies the hanger transform first and then lifts the result
            // by ClampZOffset along model Z.
            return clamp.CreateGeometry(Transform.CreateTranslation(XYZ.BasisZ.Multiply(
                    properties.UpperAttachmentSettings.ClampZOffset)).Multiply(transform), 
                center, 
                new Length("3/8\"", LengthUnits.FractionalFootInches).Value, 
                properties.UpperAttachmentSettings.ClampAngle, true);
        }
        /// <summary>
        /// Geometry is centered on the given point with no offset for this hanger type.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            return center;
        }
    }
}
