/*
 * Builds duct strap hangers that hang from two sides. Snapping picks the nearest MEP element and
 * stores its width and height in the shared DuctStrapHangerSettings. The attachment refresh then
 * uses those values to place the left and right top points and to find what lies above each one,
 * preferring a beam clamp when its horizontal offset fits. It writes each side's depth, top
 * extension and clamp data back into the settings and updates two field points. The geometry
 * helpers later read that clamp data to emit clamp solids, so snapping must run before the
 * attachment refresh, and the attachment refresh before geometry.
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
using Galrinix.Revit.Filters;
using BradeLia.Maths.Units;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;
using ScalarMath = BradeLia.Maths.ScalarMath;

namespace DirectShapeControl.Geometry.Hangers.DuctStrapHangers.Builder
{
    public abstract class DuctStrapHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// Settings must be a DuctStrapHangerSettings, because the cast result is dereferenced
        /// without a check once an element is snapped.
        /// </summary>
        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
            var settings = Settings as DuctStrapHangerSettings;
            Transform revitLinkTransform = HangerAlignUtils.GetRevitLinkTransform(Settings, this.Document);
            // With no GalriNix the snapped element is cleared, so Width and MepHeight keep their
            // previous values.
            snappedMep = galrinix.Any()
                ? galrinix.GetNearestByLocationCurve(origin, revitLinkTransform, !Settings.IsDistributed)
                : null;

            if (snappedMep != null)
            {
                // A null IncludeInsulation counts as false, so the outer size then excludes
                // insulation.
                var sizeData = Galrinix.Revit.MepUtils.GetOuterMepSize(snappedMep, settings.IncludeInsulation ?? false, true);
                settings.Width = GetMepWidth(origin, revitLinkTransform, snappedMep, sizeData);
                settings.MepHeight = sizeData.Height;
            }
        }

        /// <summary>
        /// Works in local coordinates: the center is XYZ.Zero, lowered by half the MEP height, and
        /// each side point sits Width/2 away along X. For example, Width 2 and MepHeight 1 give
        /// local points (-1,0,-0.5) and (1,0,-0.5) before the transform is applied.
        /// </summary>
        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            var settings = Settings as DuctStrapHangerSettings;
            // The deck offset is read fresh from the stored global settings on each refresh.
            var anchorDeckOffsetSettings = new GlobalHangerSettingStoringUtils(false).GetSettings().AnchorDeckOffsetSettings;
            var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero) - XYZ.BasisZ.Multiply(settings.MepHeight * 0.5);
            transform.OfPoint(geometryCenter);
            var topLeftPoint = transform.OfPoint(geometryCenter - XYZ.BasisX.Multiply(settings.Width / 2));
            var topRightPoint = transform.OfPoint(geometryCenter + XYZ.BasisX.Multiply(settings.Width / 2));
            // A null result means that side's depth is overridden, so the previous Depth or
            // RightDepth is kept.
            settings.Depth = RefreshHalfAttachment(doc, settings, topLeftPoint, anchorDeckOffsetSettings, settings.LeftUpperAttachmentSettings, transform, true) ?? settings.Depth;
            settings.RightDepth = RefreshHalfAttachment(doc, settings, topRightPoint, anchorDeckOffsetSettings, settings.RightUpperAttachmentSettings, transform, false) ?? settings.RightDepth;

            // Must run after both depths and top extensions are set, because the field points are
            // derived from them.
            RefreshFieldPoints(settings, transform);
        }

        /// <summary>
        /// Returns the clamp-based absolute Z for one side, or null. It gives null when the first
        /// MepIds entry is missing or empty, when that element cannot be found or has no location
        /// line, or when the attach element does not qualify for a clamp. Only the first MEP id is
        /// considered.
        /// </summary>
        private double? GetUpperAttachmentInfo(
            Document doc,
            Element attachElement,
            DuctStrapHangerSettings settings,
            StrapUpperAttachmentSettings upperAttachmentSettings,
            XYZ topMepPoint,
            XYZ attachPoint,
            Transform transform)
        {
            var attachSettings = new GlobalHangerSettingStoringUtils(false).GetSettings().AutomatedBeamDetectionSettings;
            Element mepElement = null;
            var mep = settings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(mep))
            {
                mepElement = doc.GetElement(mep);
            }

            if (mepElement == null)
            {
                return null;
            }

            Line centerLine = ElementLocation.GetLocationCurveLine(mepElement);
            if (centerLine == null)
            {
                return null;
            }

            // Uses the single-element overload, so only the element found above this side point is
            // tested as a clamp target.
            if (IsClampAttachmentAvailable(attachSettings, attachElement))
            {
                var clampConnection = GetClampConnection(settings, upperAttachmentSettings, doc, topMepPoint, attachElement, transform, centerLine);
                if (clampConnection != null)
                {
                    return clampConnection;
                }
            }
            return null;
        }

        /// <summary>
        /// Computes clamp data for one given element and accepts it only when the clamp point's
        /// horizontal distance from the MEP point is within the clamp width shift, or exceeds it by
        /// the metal gauge thickness. On success it copies the clamp data into the side's settings
        /// and returns the clamp Z lowered by AdjustedDistance. On rejection it sets the hardware
        /// to None.
        /// </summary>
        private double? GetClampConnection(
            DuctStrapHangerSettings settings,
            StrapUpperAttachmentSettings upperAttachmentSettings,
            Document doc,
            XYZ topMepPoint,
            Element attachElement,
            Transform transform,
            Line pipeLine)
        {
            var clampInfo = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, topMepPoint, attachElement, false, transform, true, pipeLine, null, false, SideTopClampAttachment.None);
            var distanceBetweenMepBottomPointAndClampCenterPointXY = GeometryUtils.ProjectOntoXYPlane(clampInfo.ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(topMepPoint));
            var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            double clampWidthShift = clampBuilder != null ? clampBuilder.GetWidthShift() : 0;
            // Example: with a width shift of 0.1 and a gauge of 0.01, a distance of 0.05 passes,
            // 0.11 passes through the 1e-6 equality test, and 0.2 fails.
            if (distanceBetweenMepBottomPointAndClampCenterPointXY <= clampWidthShift || ScalarMath.IsAlmostEqualTo(distanceBetweenMepBottomPointAndClampCenterPointXY - clampWidthShift, settings.MetalGaugeThickness, 1e-06))
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                upperAttachmentSettings.ClampZOffset = clampInfo.AdjustedDistance;
                upperAttachmentSettings.UpperAttachmentWidth = clampInfo.AdjustedDistance;
                upperAttachmentSettings.BeamProfileLength = clampInfo.BeamProfileLength;
                upperAttachmentSettings.ClampAngle = clampInfo.ClampAngle;
                upperAttachmentSettings.CloseClampAttachment = clampInfo.CloseClampAttachment;
                upperAttachmentSettings.BeamType = clampInfo.BeamType;
                upperAttachmentSettings.IsAlong = clampInfo.IsAlongMove;
                // The caller subtracts the hanger point's Z from this value to get the depth, so
                // this is an absolute elevation, not an offset.
                return clampInfo.ClampAttachmentPoint.Z - upperAttachmentSettings.ClampZOffset;
            }
            else
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            }

            return null;
        }

        /// <summary>
        /// Scans a vertical cylinder around the MEP point for beams, computes clamp data for each
        /// one, and keeps the nearest candidate in 3D whose horizontal offset passes the band test.
        /// The scan radius is the clamp width shift in manual mode; otherwise it is the larger of
        /// that shift and the automatic single-rod tolerance.
        /// </summary>
        private double? GetClampConnection(
            DuctStrapHangerSettings settings,
            StrapUpperAttachmentSettings upperAttachmentSettings,
            AutomatedBeamDetectionSettings beamSettings,
            Document doc,
            XYZ topMepPoint,
            Transform transform,
            Line pipeLine)
        {
            var clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            double clampWidthShift = clampBuilder != null ? clampBuilder.GetWidthShift() : 0;
            double scanlinePointTolerance = beamSettings.ManualAttachFunctionality ? clampWidthShift : Math.Max(clampWidthShift, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
            var scanlineBeams = GeometryUtils.GetIntersectedElementsByCylinder(doc, topMepPoint, scanlinePointTolerance, float.MaxValue, true);
            if (scanlineBeams.Any())
            {
                var availableClampAttachments = scanlineBeams
                    .Select(element => BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, topMepPoint, element, false, transform, true, pipeLine, null, false, SideTopClampAttachment.None))
                    .ToList();

                ClampCalculationResult bestCalculationResult = null;
                // Starting at MaxValue lets the first passing candidate win; a later candidate
                // must be strictly closer to replace it, so on a tie the earlier beam is kept.
                double shortestClampDistanceXYZ = double.MaxValue;
                foreach (var calculationResult in availableClampAttachments)
                {
                    var distanceBetweenMepBottomPointAndClampCenterPointXY = GeometryUtils.ProjectOntoXYPlane(calculationResult.ClampAttachmentPoint).DistanceTo(GeometryUtils.ProjectOntoXYPlane(topMepPoint));
                    var distanceBetweenMepBottomPointAndClampPointXYZ = calculationResult.ClampAttachmentPoint.DistanceTo(topMepPoint);
                    if (IsClampAttachmentAvailable(settings, distanceBetweenMepBottomPointAndClampCenterPointXY, scanlinePointTolerance, distanceBetweenMepBottomPointAndClampPointXYZ, shortestClampDistanceXYZ))
                    {
                        bestCalculationResult = calculationResult;
                        shortestClampDistanceXYZ = distanceBetweenMepBottomPointAndClampPointXYZ;
                    }
                }

                if (bestCalculationResult != null)
                {
                    upperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                    upperAttachmentSettings.ClampZOffset = bestCalculationResult.AdjustedDistance;
                    upperAttachmentSettings.UpperAttachmentWidth = bestCalculationResult.AdjustedDistance;
                    upperAttachmentSettings.BeamProfileLength = bestCalculationResult.BeamProfileLength;
                    upperAttachmentSettings.ClampAngle = bestCalculationResult.ClampAngle;
                    upperAttachmentSettings.CloseClampAttachment = bestCalculationResult.CloseClampAttachment;
                    upperAttachmentSettings.BeamType = bestCalculationResult.BeamType;
                    return bestCalculationResult.ClampAttachmentPoint.Z - upperAttachmentSettings.ClampZOffset;
                }
            }

            // Reached when the scan finds no beams or no candidate passes, which leaves the side
            // without clamp hardware.
            upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            return null;
        }

        /// <summary>
        /// Requires a beam-category element and at least one of the always-clamp,
        /// automated-detection or manual-attach flags.
        /// </summary>
        private bool IsClampAttachmentAvailable(AutomatedBeamDetectionSettings beamSettings, Element attachElement)
        {
            return TopClampUtils.IsBeamCategory(attachElement) &&
                   (beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection || beamSettings.ManualAttachFunctionality);
        }

        /// <summary>
        /// Passes when the horizontal distance lies between the gauge thickness and the tolerance,
        /// or within 0.01 of the gauge thickness, and the 3D distance beats the current best.
        /// Example: with a gauge of 0.005 and a tolerance of 0.3, an offset of 0.2 passes the band,
        /// and 0.001 passes only through the 0.01 closeness test.
        /// </summary>
        private bool IsClampAttachmentAvailable(
            DuctStrapHangerSettings settings,
            double distanceXY,
            double maxTolreance,
            double distanceXYZ,
            double shortestDistance)
        {
            var sizeInFt = settings.MetalGaugeThickness;
            return ((distanceXY <= maxTolreance && distanceXY >= sizeInFt) || ScalarMath.IsAlmostEqualTo(distanceXY, sizeInFt, 0.01)) &&
                   distanceXYZ < shortestDistance;
        }

        /// <summary>
        /// Returns the strap depth for one side as the vertical difference from the side point to
        /// its connection. There are four cases. An overridden depth returns null and resets the
        /// extension. A clamp uses the clamp Z and sets the extension to the clamp width shift. A
        /// plain attach point uses its Z with an extension of 0.25. With neither, the depth
        /// defaults to 1.0. Example: an attach point at Z 12, a side point at Z 9 and a floor deck
        /// offset of 0.1 give a depth of 3.1.
        /// </summary>
        private double? RefreshHalfAttachment(
            Document doc,
            DuctStrapHangerSettings settings,
            XYZ hangerPoint,
            AnchorDeckOffsetSettings anchorDeckOffsetSettings,
            StrapUpperAttachmentSettings upperAttachmentSettings,
            Transform transform,
            bool isFirstPart)
        {
            var (attachPoint, attachElement) = Attachable.GetAttach(settings.RodAttachmentSettings.Type, settings.RodAttachmentSettings.AttachedToUniqueId).GetAttachPosition(hangerPoint, doc, null);
            // The deck offset applies only when the attached element is a floor; otherwise the
            // connection is taken at the attach point itself.
            var floorOffsetFromTopToTopNut = this.isFloor(attachElement) ? anchorDeckOffsetSettings.DeckOffset : 0.0;
            var upperAttachmentInfo = GetUpperAttachmentInfo(doc, attachElement, settings, upperAttachmentSettings, hangerPoint, attachPoint, transform);

            if ((isFirstPart ? settings.IsDepthOverridden : settings.IsDepthOverriddenRight) == false)
            {
                // Both conditions are checked because the side's hardware may still be Clamp from
                // an earlier refresh even when no clamp was found this time.
                if (upperAttachmentInfo != null && upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
                {
                    var hangerClampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
                    if (isFirstPart)
                        settings.TopExtension = hangerClampBuilder != null ? hangerClampBuilder.GetWidthShift() : 0;
                    else
                        settings.RightTopExtension = hangerClampBuilder != null ? hangerClampBuilder.GetWidthShift() : 0;

                    var connectionPointVector = upperAttachmentInfo.Value + floorOffsetFromTopToTopNut;
                    var mepOriginVector = hangerPoint.Z;
                    return connectionPointVector - mepOriginVector;
                }
                else if (attachPoint != null)
                {
                    if (isFirstPart)
                        settings.TopExtension = 0.25;
                    else
                        settings.RightTopExtension = 0.25;

                    upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                    var connectionPointVector = attachPoint.Z + floorOffsetFromTopToTopNut;
                    var mepOriginVector = hangerPoint.Z;
                    return connectionPointVector - mepOriginVector;
                }
                else
                {
                    upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                    ResetTopExtension(settings, isFirstPart);
                    // With no clamp and no attach point, the depth falls back to a fixed 1.0.
                    return 1.0;
                }
            }
            else
            {
                upperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                ResetTopExtension(settings, isFirstPart);
                return null;
            }
        }

        /// <summary>
        /// Does nothing when FieldPoints is null; otherwise it writes the left point as id 0 and
        /// the right point as id 1.
        /// </summary>
        private void RefreshFieldPoints(DuctStrapHangerSettings settings, Transform transform)
        {
            if (settings.FieldPoints != null)
            {
                var geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
                var leftFieldPoint = GetFieldPointCoordinate(transform, settings, true, geometryCenter, settings.TopExtension, settings.Depth);
                var rightFieldPoint = GetFieldPointCoordinate(transform, settings, false, geometryCenter, settings.RightTopExtension, settings.RightDepth);

                SetFieldPoint(settings, 0, leftFieldPoint);
                SetFieldPoint(settings, 1, rightFieldPoint);
            }
        }

        /// <summary>
        /// Offsets X by half of (topExtension + Width) to the chosen side and sets Z to depth minus
        /// half the MEP height minus the gauge thickness. Example: Width 2, extension 0.25, depth
        /// 3, MepHeight 1 and gauge 0.01 give a local point of (±1.125, 0, 2.49) before the
        /// transform.
        /// </summary>
        private System.Numerics.Vector3 GetFieldPointCoordinate(Transform transform, DuctStrapHangerSettings settings, bool isLeftPart, XYZ geometryCenter, double topExtension, double depth)
        {
            var mepWallDistance = XYZ.BasisX * (0.5 * (topExtension + settings.Width));
            var mepZVector = XYZ.BasisZ * (depth - 0.5 * settings.MepHeight - settings.MetalGaugeThickness);
            var hangerPoint = geometryCenter + (isLeftPart ? -mepWallDistance : mepWallDistance) + mepZVector;

            return transform.OfPoint(hangerPoint).AsVector3(9);
        }

        /// <summary>
        /// Updates the entry that has the same Id, or appends one, so repeated refreshes never add
        /// duplicate points.
        /// </summary>
        private void SetFieldPoint(DuctStrapHangerSettings settings, int index, System.Numerics.Vector3 point)
        {
            var field = settings.FieldPoints.FirstOrDefault(f => f.Id == index);
            if (field == null)
                settings.FieldPoints.Add(new FieldPointModel(index, point));
            else
                field.Point = point;
        }

        /// <summary>
        /// Concatenates the left side's clamp geometry and then the right side's; a side without
        /// clamp hardware adds nothing.
        /// </summary>
        protected IEnumerable<GeometryObject> GetUpperAttachment(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings)
        {
            var upperAttachments = new List<GeometryObject>();

            upperAttachments.AddRange(GetUpperAttachment(transform, geometryCenter, settings, settings.LeftUpperAttachmentSettings, true));
            upperAttachments.AddRange(GetUpperAttachment(transform, geometryCenter, settings, settings.RightUpperAttachmentSettings, false));

            return upperAttachments;
        }

        private IEnumerable<GeometryObject> GetUpperAttachment(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, bool isLeftPart)
        {
            if (upperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp)
            {
                return GetClampGeometry(transform, geometryCenter, settings, upperAttachmentSettings, isLeftPart);
            }

            return new List<GeometryObject>();
        }

        /// <summary>
        /// The clamp lands on the strap's outer side. A clamp angle of π or more in magnitude
        /// counts as reverted and drops the gauge term from the shift. Along-beam clamps use half
        /// the beam width plus the gauge, with a ±0.0625 Y bias signed by the angle.
        /// SideHangerClamp must resolve to an IHangerClampBuilder, because the builder is used
        /// without a null check.
        /// </summary>
        private IEnumerable<GeometryObject> GetClampGeometry(Transform transform, XYZ geometryCenter, DuctStrapHangerSettings settings, StrapUpperAttachmentSettings upperAttachmentSettings, bool isLeftPart)
        {
            var mepStart = geometryCenter - XYZ.BasisZ.Multiply(settings.MepHeight * 0.5);
            var depth = isLeftPart ? settings.Depth : settings.RightDepth;
            IHangerClampBuilder clampBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            var clampWidthShift = clampBuilder.GetWidthShift();
            var revert = Math.Abs(upperAttachmentSettings.ClampAngle) >= Math.PI;
            var mepGoCenter = 0.5 * settings.Width + ((isLeftPart || revert) ? settings.MetalGaugeThickness : 0);
            clampWidthShift += revert ? 0 : settings.MetalGaugeThickness;
            var beamWidth = clampBuilder.GetBeamWidth();
            var bias = upperAttachmentSettings.IsAlong ? upperAttachmentSettings.ClampAngle > 0 ? 0.0625 : -0.0625 : 0;
            if (upperAttachmentSettings.IsAlong)
            {
                clampWidthShift = beamWidth / 2 + settings.MetalGaugeThickness;
            }
            // Example: Width 2, gauge 0.01, shift 0.1, not reverted and not along. The shift
            // becomes -0.11, so the right base X is 0.11 + 1.0 = 1.11 and the left base X is 0.11
            // - 1.01 = -0.9.
            if (!revert)
                clampWidthShift = -clampWidthShift;
            var clampBasePoint = mepStart + XYZ.BasisZ.Multiply(depth) - XYZ.BasisX.Multiply(clampWidthShift) + XYZ.BasisY.Multiply(bias) + XYZ.BasisX.Multiply(isLeftPart ? -mepGoCenter : mepGoCenter);
            // The clamp is lifted by ClampZOffset, applied before the hanger transform, with a
            // fixed 3/8 inch length.
            return BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(upperAttachmentSettings.SideHangerClamp).CreateGeometry(
                Transform.CreateTranslation(XYZ.BasisZ.Multiply(upperAttachmentSettings.ClampZOffset)).Multiply(transform),
                clampBasePoint,
                new Length("3/8\"", LengthUnits.FractionalFootInches).Value,
                upperAttachmentSettings.ClampAngle,
                true);
        }

        /// <summary>
        /// Restores the 0.25 default extension on only the chosen side.
        /// </summary>
        private void ResetTopExtension(DuctStrapHangerSettings settings, bool isLeftPart)
        {
            double topExtension = 0.25;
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
        /// For a single rectangular elbow, the width comes from the elbow's center line plus 0.166.
        /// Under DEFAULT rotation it is twice the line length left after the origin's projection.
        /// Example: a line of length 3 projected 1 from its start gives (3-1)*2 + 0.166 = 4.166. In
        /// all other cases the outer MEP width is used.
        /// </summary>
        private double GetMepWidth(XYZ origin, Transform revitLinkTransform, Element singleMep, Galrinix.MepSize outerMepSize)
        {
            if (this.Settings.IsDistributed ==false && singleMep.IsElbow() && MepFilter.IsRectMepSystem(singleMep, true))
            {
                var line = HangerAlignUtils.GetSquareDuctElbowCenterLine(singleMep, Settings.Rotation, Settings.IncludeInsulation.GetValueOrDefault(), revitLinkTransform, out _);
                double width = line.Length;
                if (Settings.Rotation == HangerFittingRotation.DEFAULT)
                {
                    var projectPoint = line.Project(origin)?.XYZPoint;
                    width = (width - line.GetEndPoint(0).DistanceTo(projectPoint)) * 2;
                }
                return width + 0.166;
            }
            return outerMepSize.Width;
        }

        /// <summary>
        /// Identity, so callers that pass XYZ.Zero work in the hanger's local frame with its center
        /// at the origin.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            return center;
        }
    }
}
