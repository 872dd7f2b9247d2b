/*
 * Builds the solids of a pipe roller hanger: a strap profile extruded to MaterialWidth, the base
 * rod geometry, a roller made of five coaxial pieces along X, and a bolt at each side. Heights and
 * widths come from the E, B and F values of HangerDimensions cast to PipeRollerHangerDimensions.
 * All parts are built in local coordinates around center and then placed with the given transform.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using System.ComponentModel.Composition;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Geometry.Utils;
using GeometryUtils = DirectShapeControl.Geometry.Utils.GeometryUtils;
using DirectShapeControl.Model.Enums;



namespace DirectShapeControl.Geometry.Hangers.PipeRollerHangers.Hangers {

    [Export(typeof(PipeRollerHanger))]
    public class DefaultPipeRollerHanger : PipeRollerHanger {
        public override PipeRollerHangerTypes PipeRollerHangerType => PipeRollerHangerTypes.DEFAULT;

        /// <summary>
        /// Null when HangerDimensions holds another type. Every method below dereferences it.
        /// </summary>
        PipeRollerHangerDimensions PipeRollerHangerDimensions
            => HangerDimensions as PipeRollerHangerDimensions;

        /// <summary>
        /// The parts are computed before the base call, but the list order is strap solid, base rod
        /// geometry, roller pieces, then cross bolts.
        /// </summary>
        public override IList<GeometryObject> CreateHangerGeometry(
            XYZ center,
            Transform transform
            ) { 
            var hanger      = CreateHangerSolid(center, transform);
            var roller      = CreateRollerGeometry(center, transform);
            var crossBolt   = CreateCrossBoltGeometry(center, transform);
            var result = new List<GeometryObject> { hanger };
            result.AddRange(base.CreateHangerGeometry(center, transform));
            result.AddRange(roller);
            result.AddRange(crossBolt);
            return result;
        }


        Solid CreateHangerSolid(
            XYZ center,
            Transform transform) {
            var pipeRollerDimensions    = PipeRollerHangerDimensions;
            var materialWidth           = pipeRollerDimensions.MaterialWidth.Value;
            var materialThickness       = pipeRollerDimensions.MaterialThickness.Value;
            var pipeDiameter            = pipeRollerDimensions.MepSize.Value;
            var pipeRadius              = 0.5 * pipeDiameter;
            var centerToRollerDistance  = pipeRollerDimensions.E.Value;
            var rollerCenterDistance    = pipeRollerDimensions.B.Value;
            // For example, E = 3 and B = 1 give 2. The strap's crossing band then lies between Z =
            // 2 − thickness and Z = 2 above profileCenter.
            var rollerCenterZ           = centerToRollerDistance - rollerCenterDistance;
            var rollerStepOutDistance   = 0.5 * pipeRollerDimensions.F.Value;
            var rodTakeOut              = pipeRollerDimensions.RodTakeOut.Value;
            var topExtension            = pipeRollerDimensions.TopExtension.Value;

            var profileCenter           = center - XYZ.BasisY * (0.5 * materialWidth);
            var rollerCenter            = profileCenter + XYZ.BasisZ   * rollerCenterZ;
            var prevRollerCenter        = profileCenter + XYZ.BasisZ   * (rollerCenterZ - materialThickness);
            var pipeMidPoint            = profileCenter + XYZ.BasisZ   * (0.5 * (pipeRadius + rodTakeOut));
            // Both legs end at this Z, which is −(2B − 0.70710678118·r) relative to profileCenter.
            // With B = 1 and r = 2 that is about −0.59.
            var topProtrusionEnd        = profileCenter - XYZ.BasisZ   * (2 * rollerCenterDistance - pipeRadius * 0.70710678118);
            var horizontalHalfExtension = XYZ.BasisX    * (0.5 * topExtension);
            var stepOutOffset           = XYZ.BasisX    * rollerStepOutDistance;
            var stepOutThicknessOffset  = XYZ.BasisX    * (rollerStepOutDistance + materialThickness);

            var contourPoint1           = topProtrusionEnd  - stepOutOffset;
            var contourPoint2           = pipeMidPoint      - stepOutOffset;
            var contourPoint3           = prevRollerCenter  - horizontalHalfExtension;
            var contourPoint4           = prevRollerCenter  + horizontalHalfExtension;
            var contourPoint5           = pipeMidPoint      + stepOutOffset;
            // contourPoint6 and contourPoint7 are direction vectors, not points: 5→4 and 2→3.
            var contourPoint6           = contourPoint4     - contourPoint5;
            var contourPoint7           = contourPoint3     - contourPoint2;
            var innerContourPoint1      = topProtrusionEnd  + stepOutOffset;
            var innerContourPoint2      = topProtrusionEnd  + stepOutThicknessOffset;
            var innerContourPoint3      = pipeMidPoint      + stepOutThicknessOffset;
            // Shifting contourPoint5 by one thickness along a normal to contourPoint6 in the XZ
            // plane, then adding contourPoint6, gives a parallel copy of the right slanted edge.
            // innerContourPoint8 and innerContourPoint9 do the same on the left.
            var innerContourPoint4      = contourPoint5     + XYZ.BasisY.CrossProduct(contourPoint6) 
                                            .Normalize() * materialThickness;
            var innerContourPoint5      = innerContourPoint4 + contourPoint6;
            var innerContourPoint6      = rollerCenter      + horizontalHalfExtension;
            var innerContourPoint7      = rollerCenter      - horizontalHalfExtension;
            var innerContourPoint8      = contourPoint2     + contourPoint7.CrossProduct(XYZ.BasisY) 
                                            .Normalize() * materialThickness;
            var innerContourPoint9      = innerContourPoint8 +  contourPoint7;
            var innerContourPoint10     = pipeMidPoint      -  stepOutThicknessOffset;
            var innerContourPoint11     = topProtrusionEnd  -  stepOutThicknessOffset;

            // The loop climbs the left leg at x = −F/2, slants to the band, crosses, and descends
            // at +F/2. It then steps out to F/2 + thickness, climbs, runs back across the top and
            // down the left side at −(F/2 + thickness), and closes at contourPoint1. The curves
            // must stay in this order for CurveLoop.Create.
            var curves  = new List<Curve> {
                Line.CreateBound(contourPoint1,     contourPoint2),
                Line.CreateBound(contourPoint2,     contourPoint3),
                Line.CreateBound(contourPoint3,     contourPoint4),
                Line.CreateBound(contourPoint4,     contourPoint5),
                Line.CreateBound(contourPoint5,     innerContourPoint1),
                Line.CreateBound(innerContourPoint1,innerContourPoint2),
                Line.CreateBound(innerContourPoint2,innerContourPoint3),
                Line.CreateBound(innerContourPoint3,innerContourPoint4),
                Line.CreateBound(innerContourPoint4,innerContourPoint5),
                Line.CreateBound(innerContourPoint5,innerContourPoint6),
                Line.CreateBound(innerContourPoint6,innerContourPoint7),
                Line.CreateBound(innerContourPoint7,innerContourPoint9),
                Line.CreateBound(innerContourPoint9,innerContourPoint8),
                Line.CreateBound(innerContourPoint8,innerContourPoint10),
                Line.CreateBound(innerContourPoint10,innerContourPoint11),
                Line.CreateBound(innerContourPoint11,contourPoint1)
            };
            
            var loop  = CurveLoop.Create(curves);
            loop.Transform(transform);
            // As in the clamp, the profile plane is offset by −MaterialWidth/2 in Y, so the
            // extrusion is centered on center.
            var extrusionDirection = transform.OfVector(XYZ.BasisY);

            return GeometryCreationUtilities
                .CreateExtrusionGeometry(new[] { loop }, extrusionDirection, materialWidth);
        }

        /// <summary>
        /// The roller axis is B below center. Reading the third argument as the extent along +X,
        /// the pieces abut from −F/2 to +F/2 and the radius peaks at ±rollerRadius. For example, r
        /// = 2 and F = 4 give rollerRadius ≈ 1.414 and segments [−2, −1.414], [−1.414, −0.707],
        /// [−0.707, 0.707], [0.707, 1.414] and [1.414, 2].
        /// </summary>
        protected override IList<GeometryObject> CreateRollerGeometry(XYZ center, Transform transform) {
            var dimensions              = PipeRollerHangerDimensions;
            var pipeDimeter             = dimensions.MepSize.Value;
            var pipeRadius              = 0.5 * pipeDimeter;
            var roller_center_diff      = dimensions.B.Value;
            var stepOut                 = dimensions.F.Value;
            var stepOutRadius           = 0.5 * stepOut;
            var rollerRadius            = pipeRadius * 0.70710678118;
            var smallRollerRadius       = 0.5 * rollerRadius;
            var innerRollerRadius       = dimensions.InnerRollerRadius;
            var outerRollerRadius       = dimensions.OuterRollerRadius;
            var oneQaterRoolerOffset    = rollerRadius - smallRollerRadius;
            // This length is non-negative only when F/2 ≥ rollerRadius.
            var diffRollerOffset        = stepOutRadius - rollerRadius;

            var innerRollerCenter       = center    - XYZ.BasisZ    * roller_center_diff;
            var offsetVector            = XYZ.BasisX * rollerRadius;
            var smallOffsetVector       = XYZ.BasisX * smallRollerRadius;
            var stepOutInnerPointLeft   = innerRollerCenter - XYZ.BasisX * stepOutRadius;
            var stepOutInnerPointRight  = innerRollerCenter + offsetVector;
            var rollerInnerPointLeft    = innerRollerCenter - offsetVector;
            var smallRollerPointLeft    = innerRollerCenter - smallOffsetVector;
            var rollerInnerPointRight   = innerRollerCenter + smallOffsetVector;

            var type1 = GeometryUtils.CreateCircleLoft(stepOutInnerPointLeft, XYZ.BasisX, diffRollerOffset, innerRollerRadius, outerRollerRadius, transform);
            var type2 = GeometryUtils.CreateCircleLoft(rollerInnerPointLeft, XYZ.BasisX, oneQaterRoolerOffset, outerRollerRadius, innerRollerRadius, transform);
            var type3 = GeometryUtils.CreateCylinder(smallRollerPointLeft, XYZ.BasisX, rollerRadius, innerRollerRadius, transform);
            var type4 = GeometryUtils.CreateCircleLoft(rollerInnerPointRight, XYZ.BasisX, oneQaterRoolerOffset, innerRollerRadius, outerRollerRadius, transform);
            var type5 = GeometryUtils.CreateCircleLoft(stepOutInnerPointRight, XYZ.BasisX, diffRollerOffset, outerRollerRadius, innerRollerRadius, transform);
            return new List<GeometryObject>{
                type1, type2, type3, type4, type5
            };
        }

        protected List<GeometryObject> CreateCrossBoltGeometry(
            XYZ center,
            Transform transform) {
            var dimensions          = PipeRollerHangerDimensions;
            var baseCenter          = center - XYZ.BasisZ * dimensions.B.Value;
            // The bolts sit at ±(F/2 + thickness), the outer faces of the strap legs, on the
            // roller axis B below center.
            var offset              = XYZ.BasisX * (0.5 * dimensions.F.Value + dimensions.MaterialThickness.Value);
            var leftBasePoint       = baseCenter - offset;
            var rightBasePoint      = baseCenter + offset;
            // The two rotations turn +Z toward −X on the left and +X on the right. Each is
            // composed inside transform, so the two CreateBolt results point outward on opposite
            // sides.
            var leftTransform       = GeometryUtils.GetRotationTransformByTwoVectorsAtPoint(XYZ.BasisZ, -XYZ.BasisX, leftBasePoint);
            var rightTransform      = GeometryUtils.GetRotationTransformByTwoVectorsAtPoint(XYZ.BasisZ,  XYZ.BasisX, rightBasePoint);
            var boltTransform       = transform * rightTransform;
            var nutTransform        = transform * leftTransform;
            var boltScaleZ          = dimensions.CrossBolt.Value / Static.Constants.Geometry.Clevis.BOLT_SCALE;
            return new List<GeometryObject> {
                GeometryUtils.CreateBolt(nutTransform, leftBasePoint, boltScaleZ),
                GeometryUtils.CreateBolt(boltTransform, rightBasePoint, boltScaleZ)
            };
        } 
    }
}
