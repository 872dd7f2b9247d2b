/*
 * Sizes and places a two-sided duct strap hanger and builds its attachment geometry.
 * RefreshSnappingProperties snaps to the nearest MEP element and writes Width and MepHeight into
 * the strap settings. RefreshAttachmentProperties reads those values to find a left and a right
 * strap point. For each side it resolves a depth, either to a beam clamp or to the attach point,
 * and stores it with the clamp parameters and top extension. Field points are then updated from
 * the new depths. The protected geometry helpers read all of these settings, so they depend on
 * both refresh methods having run first.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DirectShapeControl.Geometry.Hangers.DuctStrapHangers.Builder
{
    public abstract class DuctStrapHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// After the base refresh, this snaps to the nearest candidate element and copies its outer
        /// size into the settings. Width and MepHeight keep their previous values when nothing
        /// snaps.
        /// </summary>
        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
            var settings = Settings as DuctStrapHangerSettings;
            var revitLinkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, Document);
            // Passes !IsDistributed through to the nearest-curve lookup. An empty candidate set
            // leaves snappedMep null without searching.
            snappedMep = galrinix.Any() ? HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, revitLinkTransform, !Settings.IsDistributed) : null;
            if (snappedMep != null)
            {
                // Insulation counts toward the outer size only when IncludeInsulation is true;
                // null is treated as false.
                var singleMepSize = MepUtils.GetOuterMepSize(snappedMep, settings.IncludeInsulation ?? false, true);
                settings.Width = GetMepWidth(origin, revitLinkTransform, snappedMep, singleMepSize);
                settings.MepHeight = singleMepSize.Height;
            }
        }
        /// <summary>
        /// Resolves the depth of each strap side and records whether a side had to fall back to its
        /// reset state. It logs one event if either side did, then recomputes the field points.
        /// </summary>
        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            var settings = Settings as DuctStrapHangerSettings;
            var globalHangerSettingStoringUtils = new GlobalHangerSettingStoringUtils(withUpdate: false);
            var anchorDeckOffsetSettings = globalHangerSettingStoringUtils.GetSettings().AnchorDeckOffsetSettings;
            var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
            // The geometry center override returns its input, so this point sits half the MEP
            // height below the origin, at the bottom of the MEP.
            var center = geometryCenter - XYZ.BasisZ.Multiply(settings.MepHeight * 0.5);
            transform.OfPoint(center);

            // The strap sides lie half the Width to the left and right of that bottom point. They
            // are taken into world space before the attach search.
            var leftPoint = transform.OfPoint(center - XYZ.BasisX.Multiply(settings.Width / 2));
            var rightPoint = transform.OfPoint(center + XYZ.BasisX.Multiply(settings.Width / 2));
            bool wasLeftHangerPartReset = false;
            bool wasRightHangerPartReset = false;

            // A null result means the depth is overridden for that side. The ?? operator then
            // keeps the stored Depth or RightDepth.
            settings.Depth = RefreshHalfAttachment(doc, settings, leftPoint, anchorDeckOffsetSettings, settings.LeftUpperAttachmentSettings, transform, true, out wasLeftHangerPartReset) ?? settings.Depth;
            settings.RightDepth = RefreshHalfAttachment(doc, settings, rightPoint, anchorDeckOffsetSettings, settings.RightUpperAttachmentSettings, transform, false, out wasRightHangerPartReset) ?? settings.RightDepth;
            // The using block exists only to open an analytics tracking scope around the log call.
            if(wasLeftHangerPartReset || wasRightHangerPartReset)
            {
              var logMessage = $"Reset Half Attachment for Hanger {directShapeHanger.Id.GetValue_Integer()}";
              using (new ResultTracker(new LogEventHandler(logMessage, Document.Title, Document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, "DirectShape Hangers")))
              {
                // Do nothing--just log event handler for instrumentation
                BradeLia.Logging.Log.Instance.Info(logMessage);
              }
            }
            // This runs last because the field points read the Depth, RightDepth and top extension
            // values written just above.
            RefreshFieldPoints(settings, transform);
        }

        /// <summary>
        /// Returns a clamp height only when a saved MEP with a line location exists and the attach
        /// element qualifies for clamping. In every other case it returns null.
        /// </summary>
        private double? GetUpperAttachmentInfo(Document doc, Element attachElement, DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, XYZ topMepPoint, XYZ attachPoint, Transform transform)
        {
            var globalHangerSettingStoringUtils = new GlobalHangerSettingStoringUtils(withUpdate: false);
            var beamSettings = globalHangerSettingStoringUtils.GetSettings().AutomatedBeamDetectionSettings;

            Element mep = null;
            // Only the first saved MEP id is considered. An empty or missing id yields null
            // without a lookup.
            string savedMepId = settings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(savedMepId))
            {
                mep = doc.GetElement(savedMepId);
            }

            if (mep == null)
            {
                return null;
            }

            Line pipeLine = ElementLocation.GetLocationCurveLine(mep);
            if (pipeLine == null)
            {
                return null;
            }

            if (IsClampAttachmentAvailable(beamSettings, attachElement))
            {
                var clampConnectionAttachmentHeight = GetClampConnection(settings, upperAttachmentSettings, doc, topMepPoint, attachElement, transform, pipeLine);
                if (clampConnectionAttachmentHeight.HasValue)
                {
                    return clampConnectionAttachmentHeight;
                }
            }

            return null;
        }

        /// <summary>
        /// Tests whether the clamp point computed for the given attach element lines up
        /// horizontally with the hanger point. If it does, the clamp parameters are stored and the
        /// clamp height is returned. If not, the side is marked as having no top hardware.
        /// </summary>
        private double? GetClampConnection(DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, Document doc, XYZ topMepPoint, Element attachElement, Transform transform, Line pipeLine)
        {
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, topMepPoint, attachElement, false, transform, true, pipeLine);
            double distanceXY = result.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(topMepPoint.ProjectOntoXYPlane());
            var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            var clampThickness = clampBuilder?.GetWidthShift() ?? 0;
            // The clamp is accepted within the clamp width shift, or when the gap exceeds the
            // shift by the gauge thickness to within 1e-06. For example, with a shift of 0.1 and a
            // gauge of 0.01, gaps of 0.05 and 0.11 pass and 0.2 fails.
            if (distanceXY <= clampThickness || (distanceXY - clampThickness).IsAlmostEqualTo(settings.MetalGaugeThickness, 1e-06))
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                upperAttachmentSettings.ClampZOffset = result.AdjustedDistance;
                upperAttachmentSettings.UpperAttachmentWidth = result.AdjustedDistance;
                upperAttachmentSettings.BeamProfileLength = result.BeamProfileLength;
                upperAttachmentSettings.ClampAngle = result.ClampAngle;
                upperAttachmentSettings.CloseClampAttachment = result.CloseClampAttachment;
                upperAttachmentSettings.BeamType = result.BeamType;
                upperAttachmentSettings.IsAlong = result.IsAlongMove;
                // ClampZOffset is subtracted here. GetClampGeometry adds it back as a Z
                // translation when it places the clamp.
                return result.ClampAttachmentPoint.Z - upperAttachmentSettings.ClampZOffset;
            }
            else
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                return null;
            }
        }

        /// <summary>
        /// This variant searches for beams itself instead of taking one attach element. It
        /// evaluates every beam that intersects a vertical cylinder at the hanger point and keeps
        /// the passing clamp result nearest in 3D.
        /// </summary>
        private double? GetClampConnection(DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, AutomatedBeamDetectionSettings beamSettings, Document doc, XYZ topMepPoint, Transform transform, Line pipeLine)
        {
            var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            var clampThickness = clampBuilder?.GetWidthShift() ?? 0;
            // With manual attach, the search radius is just the clamp width shift. Otherwise the
            // larger of the shift and the single-rod tolerance is used: a shift of 0.1 and a
            // tolerance of 0.5 give 0.5.
            var tolerance = beamSettings.ManualAttachFunctionality ? clampThickness : Math.Max(clampThickness, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
            var intersectedBeams = GeometryUtils.GetIntersectedElementsByCylinder(doc, topMepPoint, tolerance, float.MaxValue, considerUnderside: true);
            if (intersectedBeams.Any())
            {
                var clampCalculationResultList = intersectedBeams.Select(element =>
                {
                    return BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, topMepPoint, element, false, transform, true, pipeLine);
                }).ToList();

                ClampCalculationResult clampResult = null;
                double shortestDistance = double.MaxValue;
                // shortestDistance starts at double.MaxValue, so the first passing result is
                // always taken. Each later one must be strictly closer to replace it.
                foreach (var result in clampCalculationResultList)
                {
                    double distanceXY = result.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(topMepPoint.ProjectOntoXYPlane());
                    double distanceXYZ = result.ClampAttachmentPoint.DistanceTo(topMepPoint);
                    if (IsClampAttachmentAvailable(settings, distanceXY, tolerance, distanceXYZ, shortestDistance))
                    {
                        clampResult = result;
                        shortestDistance = distanceXYZ;
                    }
                }

                if (clampResult != null)
                {
                    upperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                    upperAttachmentSettings.ClampZOffset = clampResult.AdjustedDistance;
                    upperAttachmentSettings.UpperAttachmentWidth = clampResult.AdjustedDistance;
                    upperAttachmentSettings.BeamProfileLength = clampResult.BeamProfileLength;
                    upperAttachmentSettings.ClampAngle = clampResult.ClampAngle;
                    upperAttachmentSettings.CloseClampAttachment = clampResult.CloseClampAttachment;
                    upperAttachmentSettings.BeamType = clampResult.BeamType;
                    return clampResult.ClampAttachmentPoint.Z - upperAttachmentSettings.ClampZOffset;
                }
            }

            upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            return null;
        }

        /// <summary>
        /// Clamping is allowed only for beam-category elements, and only while at least one of the
        /// always-clamp, automated-detection or manual-attach options is on.
        /// </summary>
        private bool IsClampAttachmentAvailable(AutomatedBeamDetectionSettings beamSettings, Element attachElement)
        {
            return TopClampUtils.IsBeamCategory(attachElement) && (beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection || beamSettings.ManualAttachFunctionality);
        }

        private bool IsClampAttachmentAvailable(DuctStrapHangerSettings settings, double distanceXY, double maxTolreance, double distanceXYZ, double shortestDistance)
        {
            var gauge = settings.MetalGaugeThickness;
            // The && inside the parentheses binds first, so a result passes if its horizontal gap
            // is between the gauge and the tolerance, or within 0.01 of the gauge. It must also be
            // closer than the best distance so far.
            return (distanceXY <= maxTolreance && distanceXY >= gauge || distanceXY.IsAlmostEqualTo(gauge, 0.01)) && distanceXYZ < shortestDistance;
        }

        /// <summary>
        /// Returns the vertical distance from the strap point up to its attachment for one side.
        /// The result is null when that side's depth is overridden. isUpperAttachmentReset reports
        /// whether the side fell back to no hardware with a reset top extension.
        /// </summary>
        private double? RefreshHalfAttachment(Document doc, DuctStrapHangerSettings settings, XYZ hangerPoint, AnchorDeckOffsetSettings anchorDeckOffsetSettings,
            StrapUpperAttachmentSettings upperAttachmentSettings, Transform transform, bool isFirstPart, out bool isUpperAttachmentReset)
        {
            isUpperAttachmentReset = false;
            var (attachPoint, attachElement) = Attachable.GetAttach(settings.RodAttachmentSettings.Type,
                settings.RodAttachmentSettings.AttachedToUniqueId)
                .GetAttachPosition(hangerPoint, doc);

            // A floor attachment adds the configured deck offset to the depth; any other element
            // adds nothing.
            double floorOffset = isFloor(attachElement) ? anchorDeckOffsetSettings.DeckOffset : 0;

            // This runs before the override check, so its clamp fields may be written even for an
            // overridden side. The else branch below then sets RodTopHardware back to None.
            var upperAttachmentHeight = GetUpperAttachmentInfo(doc, attachElement, settings, upperAttachmentSettings, hangerPoint, attachPoint, transform);
            if (isFirstPart ? settings.IsDepthOverridden == false : settings.IsDepthOverriddenRight == false)
            {
                if (upperAttachmentHeight != null && upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
                {
                    var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
                    if (isFirstPart) { settings.TopExtension = clampBuilder?.GetWidthShift() ?? 0; }
                    else { settings.RightTopExtension = clampBuilder?.GetWidthShift() ?? 0; }
                    // The clamp's width shift becomes this side's top extension. For example, a
                    // clamp height of 10, a floor offset of 0 and a hanger Z of 7 give a depth of
                    // 3.
                    return (double)upperAttachmentHeight + floorOffset - hangerPoint.Z;
                }
                else if (attachPoint != null)
                {
                    upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                    // Without a clamp, the depth reaches the attach point itself, plus any floor
                    // offset.
                    return attachPoint.Z + floorOffset - hangerPoint.Z;
                }
                else 
                {
                    upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                    ResetTopExtension(settings, isFirstPart);
                    isUpperAttachmentReset = true;
                    // With neither a clamp nor an attach point, the depth is set to 1 and the side
                    // is flagged as reset.
                    return 1;
                }
            }
            else
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                ResetTopExtension(settings, isFirstPart);
                isUpperAttachmentReset = true;
                return null;
            }
        }

        /// <summary>
        /// Nothing is done when FieldPoints is null. Otherwise the left point is written as id 0
        /// and the right point as id 1.
        /// </summary>
        private void RefreshFieldPoints(DuctStrapHangerSettings settings, Transform transform)
        {
            if (settings.FieldPoints != null)
            {
                var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
                var fPointLeft = GetFieldPointCoordinate(transform, settings, true, geometryCenter, settings.TopExtension, settings.Depth);
                var fPointRight = GetFieldPointCoordinate(transform, settings, false, geometryCenter, settings.RightTopExtension, settings.RightDepth);
                SetFieldPoint(settings, 0, fPointLeft);
                SetFieldPoint(settings, 1, fPointRight);
            }
        }

        private Vector3 GetFieldPointCoordinate(Transform transform, DuctStrapHangerSettings settings, bool isLeftPart, XYZ geometryCenter, double topExtension, double depth)
        {
            // Each field point sits outward by half of the width plus the top extension, and up by
            // the depth less half the MEP height and the gauge. With Width 2, extension 0.25,
            // depth 3, MepHeight 1 and gauge 0.01, the left point is at X −1.125, Z 2.49 before
            // transforming.
            var XLocation = XYZ.BasisX * (0.5 * (topExtension + settings.Width));
            var YLocation = XYZ.BasisZ * (depth - 0.5 * settings.MepHeight - settings.MetalGaugeThickness);
            var point = geometryCenter + (isLeftPart ? -XLocation : XLocation) + YLocation;
            return transform.OfPoint(point).AsVector3();
        }

        /// <summary>
        /// Updates the field point with a matching Id in place, or adds a new one when none
        /// matches.
        /// </summary>
        private void SetFieldPoint(DuctStrapHangerSettings settings, int index, Vector3 point)
        {
            var actualPoint = settings.FieldPoints.FirstOrDefault(f => f.Id == index);
            if (actualPoint == null)
            {
                settings.FieldPoints.Add(new FieldPointModel(index, point));
            }
            else
            {
                actualPoint.Point = point;
            }
        }

        /// <summary>
        /// Left geometry comes before right. A side contributes nothing unless its hardware is
        /// Clamp.
        /// </summary>
        protected IEnumerable<GeometryObject> GetUpperAttachmentGeometry(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings)
        {
            var result = new List<GeometryObject>();
            result.AddRange(GetUpperAttachment(transform, geometryCenter, settings, settings.LeftUpperAttachmentSettings, true));
            result.AddRange(GetUpperAttachment(transform, geometryCenter, settings, settings.RightUpperAttachmentSettings, false));
            return result;
        }

        protected IEnumerable<GeometryObject> GetLinesGeometry(Transform transform, XYZ point, DuctStrapHangerSettings settings)
        {
            // Both markers are made just longer than the application's short curve tolerance so
            // that Line.CreateBound accepts them.
            var minLineLength = this.Document.Application.ShortCurveTolerance * 1.01; // * 1.01: for tolerance
            GeometryObject Create(XYZ p)
            {
                return Line.CreateBound(p, p + XYZ.BasisZ * minLineLength).CreateTransformed(transform);
            }
            var halfWidth = settings.Width / 2;
            var halfHeight = settings.MepHeight / 2;
            // The markers sit at the middle of each strap's metal thickness. Each one ends at its
            // side's depth less half the MEP height, so the two can differ in height.
            var gaugeHalfWidth = halfWidth + settings.MetalGaugeThickness / 2;
            return new[]
            {
                    Create(point + new XYZ(-gaugeHalfWidth, 0, settings.Depth - halfHeight - minLineLength)),
                    Create(point + new XYZ(gaugeHalfWidth, 0, settings.RightDepth - halfHeight - minLineLength))
            };
        }

        private IEnumerable<GeometryObject> GetUpperAttachment(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, bool isLeftPart)
        {
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                return GetClampGeometry(transform, geometryCenter, settings, upperAttachmentSettings, isLeftPart);
            }
            else
            {
                return new List<GeometryObject>();
            }
        }

        /// <summary>
        /// Places the clamp geometry for one side at its depth, pushed sideways by the half width
        /// and the clamp thickness. Along-beam clamps are also nudged along Y by 1/16 toward the
        /// sign of the clamp angle.
        /// </summary>
        private IEnumerable<GeometryObject> GetClampGeometry(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, bool isLeftPart)
        {
            var center = geometryCenter - XYZ.BasisZ.Multiply(settings.MepHeight * 0.5);
            var upperAttachmentPointZ = isLeftPart ? settings.Depth : settings.RightDepth;
            var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            var clampThickness = clampBuilder.GetWidthShift();
            // An angle of at least π in magnitude changes the rules below. It adds the gauge to
            // the half-width shift on both sides, and it leaves the clamp thickness unnegated and
            // without the gauge.
            var isClampAngleLarge = Math.Abs(upperAttachmentSettings.ClampAngle) >= Math.PI;
            var clampTranslateXbyWidth = 0.5 * settings.Width + ((isLeftPart || isClampAngleLarge) ? settings.MetalGaugeThickness : 0);
            clampThickness += isClampAngleLarge ? 0 : settings.MetalGaugeThickness;
            var clampBeamWidth = clampBuilder.GetBeamWidth();
            var translateY = upperAttachmentSettings.IsAlong == true ? (upperAttachmentSettings.ClampAngle > 0 ? 1.0 / 16 : -1.0 / 16) : 0;

            if(upperAttachmentSettings.IsAlong == true)
            {
                clampThickness = (clampBeamWidth / 2) + settings.MetalGaugeThickness;
            }
            if (!isClampAngleLarge)
            {
                clampThickness = -clampThickness;
            }
            // Worked example with a small angle, not along, Width 2, gauge 0.01 and width shift
            // 0.1. The thickness becomes −0.11, so the right side lands at X 0.11 + 1 = 1.11 and
            // the left at X 0.11 − 1.01 = −0.9.
            var upperAttachmentPoint = center + XYZ.BasisZ.Multiply(upperAttachmentPointZ) - XYZ.BasisX.Multiply(clampThickness)
                + XYZ.BasisY.Multiply(translateY) + XYZ.BasisX.Multiply(isLeftPart ? -clampTranslateXbyWidth : clampTranslateXbyWidth);
            // The translation by ClampZOffset is applied after the hanger transform. The rod size
            // passed in is 3/8 inch, converted from a fractional foot-inch string.
            return BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp)
                .CreateGeometry(Transform.CreateTranslation(XYZ.BasisZ.Multiply(upperAttachmentSettings.ClampZOffset)).Multiply(transform),
                  upperAttachmentPoint, new Length("3/8\"", LengthUnits.FractionalFootInches).Value, upperAttachmentSettings.ClampAngle);
        }

        /// <summary>
        /// Sets the chosen side's top extension to 0.25.
        /// </summary>
        private void ResetTopExtension(DuctStrapHangerSettings settings, bool isLeftPart)
        {
            var topExtension = 0.25;
            if (isLeftPart)
            {
                settings.TopExtension = topExtension;
            }
            else
            {
                settings.RightTopExtension = topExtension;
            }
        }

        /// <summary>
        /// Only a single rectangular elbow in non-distributed mode is measured along its square
        /// centerline. Everything else uses the outer MEP width.
        /// </summary>
        private double GetMepWidth(XYZ origin, Transform revitLinkTransform, Element singleMep, MepSize outerMepSize)
        {
            if (!this.Settings.IsDistributed && singleMep.IsElbow() && MepFilter.IsRectMepSystem(singleMep, true))
            {
                var squareElbowCenterLine = HangerAlignUtils.GetSquareDuctElbowCenterLine(singleMep, Settings.Rotation, Settings.IncludeInsulation ?? false, revitLinkTransform, out var midPoint);
                var realLength = squareElbowCenterLine.Length;
                if (Settings.Rotation == HangerFittingRotation.DEFAULT)
                {
                    var projection = squareElbowCenterLine.Project(origin)?.XYZPoint;
                    // With the DEFAULT rotation, the centerline length left past the origin's
                    // projection is doubled. For example, a length of 4 with the projection 1 from
                    // the start gives 6.
                    realLength = (realLength - squareElbowCenterLine.GetEndPoint(0).DistanceTo(projection)) * 2;
                }
                // A constant 0.166 is added to the elbow length, so the example above becomes
                // 6.166.
                return realLength + 0.166;
            }
            else
            {
                return outerMepSize.Width;
            }
        }

        /// <summary>
        /// Returns the center unchanged, so the geometry center used in this class is the point
        /// passed in.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            return center;
        }
    }
}
