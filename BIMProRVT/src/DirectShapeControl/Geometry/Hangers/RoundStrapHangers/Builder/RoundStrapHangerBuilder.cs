/*
 * Builds round strap hanger geometry and keeps its settings in step with the model. Assigning
 * Settings wraps them in a new DefaultRoundStrapHanger and clears any snapped MEP. BuildGeometry
 * returns the strap, then beam clamp geometry when the rod top hardware is Clamp, then a short
 * marker line. RefreshSnappingProperties finds the nearest MEP and copies its outer width into
 * MepSize. RefreshAttachmentProperties then resolves the rod attachment, looks for a beam clamp,
 * recomputes Depth unless it is overridden, and places the first field point at the strap top.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Attachment;
using DirectShapeControl.Geometry.BackgroundShapeGrid;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Hangers.RoundStrapHangers.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.BackgroundShapeGrid;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using Galrinix;
using Galrinix.Revit;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Revit;
using BradeLia.Revit.StructureElements.Metals;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Numerics;
using static DirectShapeModel.Hangers.Settings.RoundStrapHangerSettings;

namespace DirectShapeControl.Geometry.Hangers.RoundStrapHangers.Builder
{
    [Export(typeof(HangerBuilder))]
    public class RoundStrapHangerBuilder : MonoHangerBuilder
    {
        /// <summary>
        /// Holds the settings through Properties; the Settings getter reads through it, so it needs
        /// the setter to have run first.
        /// </summary>
        private RoundStrapHanger _hanger;

        public override HangerTypes HangerShape => HangerTypes.ROUND_STRAP;

        public override HangerSettings Settings
        {
            get => _hanger.Properties;
            set
            {
                var props = value as RoundStrapHangerSettings;
                // A new hanger per assignment, so unlike the shared pipe roller variants no other
                // builder sees these settings.
                _hanger = new DefaultRoundStrapHanger
                {
                    Properties = props
                };
                snappedMep = null;
            }
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform)
        {
            // Builds at the local origin; the transform alone places the result in the model.
            return BuildGeometry(transform, XYZ.Zero);
        }

        public override IList<GeometryObject> BuildGeometry(Transform transform, XYZ center)
        {
            // GetGeometryCenterByCenter returns its input unchanged here, so geometryCenter equals
            // center.
            XYZ geometryCenter = GetGeometryCenterByCenter(center);

            List<GeometryObject> res = new List<GeometryObject>();

            res.AddRange(_hanger.CreateGeometry(transform, geometryCenter));

            // Empty unless RodTopHardware is Clamp, which RefreshAttachmentProperties sets when a
            // clamp connection is accepted.
            res.AddRange(GetUpperAttachment(transform, geometryCenter));

            res.Add(GetLineGeometry(transform, geometryCenter));
            return res;
        }

        public override void RefreshSnappingProperties(XYZ origin, IEnumerable<Element> galrinix, bool clearOutOfScope)
        {
            base.RefreshSnappingProperties(origin, galrinix, clearOutOfScope);
            var roundStrapSettings = Settings as RoundStrapHangerSettings;
            // With no candidate elements, snappedMep becomes null and MepSize keeps its previous
            // value. Otherwise the nearest element by location curve is chosen, using the link
            // transform taken from the settings.
            snappedMep = galrinix.Any()
                ? HangerAlignUtils.GetNearestByLocationCurve(galrinix, origin, HangerAlignUtils.GetRevitLinkTransform(Settings, Document), !Settings.IsDistributed)
                : null;
            if (snappedMep != null)
            {
                // A null IncludeInsulation counts as false; only the outer width is stored as
                // MepSize.
                MepSize mepSize = MepUtils.GetOuterMepSize(snappedMep, roundStrapSettings.IncludeInsulation ?? false, true);
                roundStrapSettings.MepSize = mepSize.Width;
            }
        }
        public override void RefreshAttachmentProperties(Document doc, Transform transform, DirectShape directShapeHanger)
        {
            var strapSettings = Settings as RoundStrapHangerSettings;
            // Global settings are read again on every call, so changes to the deck offset apply on
            // the next refresh.
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var anchorDeckOffsetSettings = globalSettings.AnchorDeckOffsetSettings;
            XYZ geometryCenter = GetGeometryCenterByCenter(XYZ.Zero);
            // topMepPoint is half of MepSize below the center and bottomMepPoint half above it,
            // both mapped to model coordinates. For MepSize 0.5 at the origin they are local
            // (0,0,-0.25) and (0,0,0.25).
            XYZ topMepPoint = transform.OfPoint(geometryCenter - XYZ.BasisZ.Multiply(strapSettings.MepSize * 0.5));
            XYZ bottomMepPoint = transform.OfPoint(geometryCenter + XYZ.BasisZ.Multiply(strapSettings.MepSize * 0.5));
            var attachment = Attachment.Attachable.GetAttach(strapSettings.RodAttachmentSettings.Type, strapSettings.RodAttachmentSettings.AttachedToUniqueId);

            // The attach position is searched from topMepPoint; attachPoint may be null when
            // nothing is found.
            var (attachPoint, attachElement) = attachment.GetAttachPosition(topMepPoint, doc, null);
            // The deck offset is added to the rod height only when the attached element is a
            // floor.
            double floorOffset = isFloor(attachElement) ? anchorDeckOffsetSettings.DeckOffset : 0;
            // bottomMepPoint is passed as the MEP point used for the clamp search. The call first
            // resets RodTopHardware to None and sets Clamp again only when a clamp connection is
            // accepted.
            double? upperAttachmentHeight = GetUpperAttachmentInfo(doc, attachElement, strapSettings, bottomMepPoint, attachPoint, transform);
            if (strapSettings.IsDepthOverridden == false)
            {
                if (upperAttachmentHeight.HasValue && strapSettings.UpperAttachmentSettings.RodTopHardware is DirectShapeModel.Enums.RodTopHardware.Clamp)
                {
                    // Depth is the clamp height plus the floor offset, minus topMepPoint.Z,
                    // MepSize and gauge thickness. For example, a height of 10, offset 0, Z of 8,
                    // size 0.5 and thickness 0.01 give a Depth of 1.49.
                    strapSettings.Depth = upperAttachmentHeight.Value + floorOffset - (topMepPoint.Z + strapSettings.MepSize + strapSettings.MetalGaugeThickness);
                }
                else if (attachPoint is not null)
                {
                    // Without a clamp, Depth is measured to the attach point instead, and the
                    // hardware is forced back to None.
                    strapSettings.Depth = attachPoint.Z + floorOffset - (topMepPoint.Z + strapSettings.MepSize + strapSettings.MetalGaugeThickness);
                    strapSettings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                }
                else
                {
                    // With no clamp and no attach point, Depth falls back to 1 internal unit,
                    // which is feet in Revit.
                    strapSettings.Depth = 1;
                    strapSettings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                }
            }
            // Field points are only maintained when the list exists; only the first entry is
            // created or moved.
            if (_hanger.Properties.FieldPoints != null)
            {
                double mepSize = _hanger.Properties.MepSize;
                double topExtension = _hanger.Properties.TopExtension;
                double thickness = _hanger.Properties.MetalGaugeThickness;
                double depth = _hanger.Properties.Depth;
                // The field point sits at the strap top, half the size plus thickness plus depth
                // above the center, and half the top extension along X. For a size of 0.5,
                // thickness 0.01, depth 1.49 and extension 0.2, that is (0.1, 0, 1.75).
                double offset = 0.5 * mepSize + thickness;
                XYZ fieldPoint = geometryCenter
                                 + XYZ.BasisZ.Multiply(offset + depth)
                                 + (XYZ.BasisX * (0.5 * topExtension));
                Vector3 fieldPointVector = transform.OfPoint(fieldPoint).AsVector3(9);
                FieldPointModel fieldPointModel = _hanger.Properties.FieldPoints.FirstOrDefault();
                if (fieldPointModel == null)
                {
                    _hanger.Properties.FieldPoints.Add(new FieldPointModel(0, fieldPointVector));
                }
                else
                {
                    fieldPointModel.Point = fieldPointVector;
                }
            }

        }
        private IEnumerable<GeometryObject> GetUpperAttachment(Transform transform, XYZ geometryCenter)
        {
            // Clamp geometry depends on the values that RefreshAttachmentProperties stored, such
            // as ClampZOffset, ClampAngle and IsAlong.
            if (_hanger.Properties.UpperAttachmentSettings.RodTopHardware == RodTopHardware.Clamp) // beam clamps
            {
                return GetClampGeometry(transform, geometryCenter);
            }
            return new List<GeometryObject>();
        }



        /// <summary>
        /// Returns the clamp top height, or null. Getting a height requires the first MEP id to
        /// resolve to an element that has a line location curve, and requires attachElement to pass
        /// the clamp availability check. RodTopHardware is left None unless a clamp connection is
        /// accepted.
        /// </summary>
        private double? GetUpperAttachmentInfo(Document doc, Element attachElement, RoundStrapHangerSettings settings, XYZ topMepPoint, XYZ attachPoint, Transform transform)
        {
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var beamSettings = globalSettings.AutomatedBeamDetectionSettings;
            settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            Element mep = null;
            // Only the first MEP id is considered.
            string mepId = settings.MepIds.FirstOrDefault();
            if (!string.IsNullOrEmpty(mepId))
            {
                mep = doc.GetElement(mepId);
            }
            if (mep == null)
            {
                return null;
            }
            var mepLocationCurve = ElementLocation.GetLocationCurveLine(mep);
            if (mepLocationCurve == null)
            {
                return null;
            }
            if (IsClampAttachmentAvailable(beamSettings, attachElement))
            {
                var result = GetClampConnection(settings, doc, topMepPoint, attachElement, transform, mepLocationCurve);
                if (result is not null)
                {
                    return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Tests a clamp on the single attach element. It is accepted only when the horizontal
        /// distance from the clamp attachment point to the MEP point lies between the gauge
        /// thickness and the clamp builder's width shift. With no builder, the upper bound is 0.
        /// </summary>
        private double? GetClampConnection(RoundStrapHangerSettings settings, Document doc, XYZ topMepPoint, Element attachElement, Transform transform, Line pipeLine)
        {
            var clampResult = BeamsLogicManager.GetInstance().GetClampCalculationInfo(
                doc, topMepPoint, attachElement,
                false, transform, true, pipeLine
                );
            double distXY = clampResult.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(topMepPoint.ProjectOntoXYPlane());
            IHangerClampBuilder builder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            double widthShift = builder is not null ? builder.GetWidthShift() : 0;
            if (distXY <= widthShift && distXY >= settings.MetalGaugeThickness)
            {
                settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                // ClampZOffset and UpperAttachmentWidth both take AdjustedDistance.
                settings.UpperAttachmentSettings.ClampZOffset = clampResult.AdjustedDistance;

                settings.UpperAttachmentSettings.UpperAttachmentWidth = clampResult.AdjustedDistance;
                settings.UpperAttachmentSettings.BeamProfileLength = clampResult.BeamProfileLength;
                settings.UpperAttachmentSettings.ClampAngle = clampResult.ClampAngle;
                settings.UpperAttachmentSettings.CloseClampAttachment = clampResult.CloseClampAttachment;
                settings.UpperAttachmentSettings.BeamType = clampResult.BeamType;
                settings.UpperAttachmentSettings.IsAlong = clampResult.IsAlongMove;
                // Returns the attachment Z lowered by the offset; for example, a Z of 10 and an
                // adjusted distance of 0.3 give 9.7.
                return clampResult.ClampAttachmentPoint.Z - settings.UpperAttachmentSettings.ClampZOffset;
            }
            else
            {

                settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
                return null;
            }
        }
        /// <summary>
        /// Searches every element crossing a cylinder around the MEP point instead of a single
        /// attach element. With manual attach on, the radius is the builder's maximum tolerance for
        /// a 3/8" clamp offset; otherwise it is the larger of that and the automatic single-rod
        /// tolerance setting.
        /// </summary>
        private double? GetClampConnection(RoundStrapHangerSettings settings, AutomatedBeamDetectionSettings beamSettings, Document doc, XYZ topMepPoint, Transform transform, Line pipeLine)
        {
            double clampOffset = new Length("3/8\"", LengthUnits.FractionalFootInches).Value;
            IHangerClampBuilder builder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            double maxTolerance = builder is not null ? builder.GetMaxTolerance(clampOffset) : 0;
            double boundToleranceValue = beamSettings.ManualAttachFunctionality ? maxTolerance :
                Math.Max(maxTolerance, beamSettings.AutomaticBeamConnectionSingleRodToleranceSetting);
            List<Element> elements = DirectShapeControl.Geometry.Utils.GeometryUtils.GetIntersectedElementsByCylinder(doc, topMepPoint, boundToleranceValue);
            if (elements.Any())
            {
                List<ClampCalculationResult> clampResults = elements.Select(element => BeamsLogicManager.GetInstance().GetClampCalculationInfo(
                doc, topMepPoint, element,
                false, transform,true, pipeLine)).ToList();
                ClampCalculationResult clampResult = null;
                double minDistanceXYZ = double.MaxValue;
                // Keeps the accepted result with the smallest 3D distance; because the comparison
                // is strict, the first of two equal candidates wins.
                foreach (ClampCalculationResult result in clampResults)
                {
                    double distXY = result.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(topMepPoint.ProjectOntoXYPlane());
                    double distXYZ = result.ClampAttachmentPoint.DistanceTo(topMepPoint);
                    if (IsClampAttachmentAvailable(settings, distXY, boundToleranceValue, distXYZ, minDistanceXYZ))
                    {
                        clampResult = result;
                        minDistanceXYZ = distXYZ;
                    }
                }
                if (clampResult is not null)
                {
                    settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.Clamp;
                    settings.UpperAttachmentSettings.ClampZOffset = clampResult.AdjustedDistance;

                    settings.UpperAttachmentSettings.UpperAttachmentWidth = clampResult.AdjustedDistance;
                    settings.UpperAttachmentSettings.BeamProfileLength = clampResult.BeamProfileLength;
                    settings.UpperAttachmentSettings.ClampAngle = clampResult.ClampAngle;
                    settings.UpperAttachmentSettings.CloseClampAttachment = clampResult.CloseClampAttachment;
                    settings.UpperAttachmentSettings.BeamType = clampResult.BeamType;
                    return clampResult.ClampAttachmentPoint.Z - settings.UpperAttachmentSettings.ClampZOffset;
                }
            }
            // Reached when no elements are found or none passes the check, leaving the hardware at
            // None.
            settings.UpperAttachmentSettings.RodTopHardware = RodTopHardware.None;
            return null;
        }

        private bool IsClampAttachmentAvailable(DirectShapeControl.Model.AutomatedBeamDetectionSettings beamSettings, Element attachElement)
        {
            // Manual attach allows a clamp on any element. Otherwise the element must be in a beam
            // category, with AlwaysBeamClamp or AutomatedDectection turned on.
            return (TopClampUtils.IsBeamCategory(attachElement) && (beamSettings.AlwaysBeamClamp || beamSettings.AutomatedDectection))
                || beamSettings.ManualAttachFunctionality;
        }
        private bool IsClampAttachmentAvailable(RoundStrapHangerSettings settings, double distanceXY, double maxTolreance, double distanceXYZ, double shortestDistance)
        {
            double thickness = settings.MetalGaugeThickness;
            // The horizontal distance must lie between the thickness and the tolerance, or be
            // within 0.01 of the thickness. The result must also be strictly nearer than the best
            // one so far.
            return ((distanceXY <= maxTolreance && distanceXY >= thickness) || BradeLia.Maths.ScalarMath.IsAlmostEqualTo(distanceXY, thickness, 0.01))
                && distanceXYZ < shortestDistance;
        }
        private IEnumerable<GeometryObject> GetClampGeometry(Transform transform, XYZ geometryCenter)
        {
            RoundStrapHangerSettings settings = _hanger.Properties;
            double thickness = settings.MetalGaugeThickness;
            // The clamp base starts at the strap top, the same height used for the field point.
            double offset = 0.5 * settings.MepSize + thickness;
            XYZ center = geometryCenter
                         + XYZ.BasisZ.Multiply(offset + settings.Depth);
            IHangerClampBuilder builder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideHangerClamp) as IHangerClampBuilder;
            // Across the beam, the center moves by the builder's width shift along X. When
            // ClampAngle is 0, the thickness is added and the sign flips. For example, a shift of
            // 0.1 and thickness 0.01 move the center +0.11 in X at angle 0, and -0.1 at any other
            // angle.
            if (!settings.UpperAttachmentSettings.IsAlong)
            {
                double widthShift = builder.GetWidthShift();
                widthShift += settings.UpperAttachmentSettings.ClampAngle != 0 ? 0 : thickness;
                if (settings.UpperAttachmentSettings.ClampAngle == 0)
                    widthShift = -widthShift;
                center -= XYZ.BasisX.Multiply(widthShift);
            }
            else
            {
                double beamWidth = builder.GetBeamWidth();
                double delta = 0.0625;
                // Along the beam, the center moves by delta toward the sign of ClampAngle, with 0
                // counting as negative, and back by half the beam width in X.
                center += XYZ.BasisY.Multiply(settings.UpperAttachmentSettings.ClampAngle > 0 ? delta : -delta);
                center -= XYZ.BasisX.Multiply(beamWidth / 2);
            }


            // The translation is composed on the left, so ClampZOffset is applied along model Z
            // after the hanger transform.
            Transform offsetTransform = Transform.CreateTranslation(XYZ.BasisZ.Multiply(settings.UpperAttachmentSettings.ClampZOffset)).Multiply(transform);
            return builder.CreateGeometry(offsetTransform, center, new Length("3/8\"", LengthUnits.FractionalFootInches).Value, settings.UpperAttachmentSettings.ClampAngle, true);
        }
        protected GeometryObject GetLineGeometry(Transform transform, XYZ point)
        {
            // Line.CreateBound rejects lines shorter than the application's short curve tolerance,
            // so the 1.01 factor keeps this marker just above that limit.
            double shortTolerance = Document.Application.ShortCurveTolerance * 1.01;
            double thickness = _hanger.Properties.MetalGaugeThickness / 2d;
            // The line ends half the size plus Depth above the point, without the thickness used
            // for the strap top, and sits half the gauge thickness along X.
            double offset = _hanger.Properties.MepSize * 0.5 + _hanger.Properties.Depth - shortTolerance;
            XYZ center = point
                         + XYZ.BasisZ * offset
                         + XYZ.BasisX * thickness;
            return Line.CreateBound(center, center + XYZ.BasisZ * shortTolerance).CreateTransformed(transform);
        }

        /// <summary>
        /// The geometry center is the given center unchanged; callers still route through here so
        /// that subclasses can shift it.
        /// </summary>
        protected override XYZ GetGeometryCenterByCenter(XYZ center)
        {
            return center;
        }
    }
}
