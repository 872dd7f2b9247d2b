/*
 * Clevis variant that adds two insulation saddles, one on each side along Y. Saddles are added
 * only when insulation is included with a positive thickness and MepSize is no larger than the
 * table's MepSize for the chosen row. UpdateDimensions picks the SaddleClevisHangerDimensions row
 * for the current MepSize. createSaddle draws a profile with a curved bottom and a pointed top,
 * then extrudes it along its side's basis.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.Hangers.ClevisHangers
{
    /// <summary>
    /// Exported under the ClevisHanger contract so composition can supply it as one of the clevis
    /// types.
    /// </summary>
    [Export(typeof(ClevisHanger))]
    public class SaddleClevisHanger : DefaultClevisHanger
    {
        public override ClevisHangerTypes Type { get { return ClevisHangerTypes.SADDLE; } }

        private SaddleClevisHangerDimensions SaddleClevisHangerDimensions { get { return HangerDimensions as SaddleClevisHangerDimensions; ; } }

        /// <summary>
        /// IncludeInsulation is nullable, so only an explicit true counts. The thickness must
        /// exceed zero by more than 1e-6.
        /// </summary>
        private bool IsSaddleAvailable { get { return Properties.IncludeInsulation == true && Properties.InsulationSpecification != null && ScalarMath.IsGreaterThan(Properties.InsulationSpecification.Thickness, 0, 0.000001); } }

        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var geometries = base.CreateHangerGeometry(center, transform);

            // Sizes are compared in decimal feet with a 1e-6 tolerance, so a size equal to the
            // table value still gets saddles.
            if (IsSaddleAvailable && ScalarMath.IsLessThanEqualTo(Properties.MepSize, SaddleClevisHangerDimensions.MepSize[LengthUnits.DecimalFeet], 0.000001))
            {
                // The two saddles use opposite bases, so each is pushed outward and extruded away
                // from the clevis on its own side.
                geometries.Add(createSaddle(center, transform, XYZ.BasisY));
                geometries.Add(createSaddle(center, transform, -XYZ.BasisY));
            }

            return geometries;
        }

        public override void UpdateDimensions()
        {
            HangerDimensions = SaddleClevisHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }

        private GeometryObject createSaddle(XYZ center, Transform transform, XYZ basis)
        {
            var recommendedSaddleLength = (SaddleClevisHangerDimensions.C - SaddleClevisHangerDimensions.B).Value * 2;
            // The saddle fills the gap between the clevis opening (C−B)×2 and MepSize.
            var saddleLength = recommendedSaddleLength - Properties.MepSize;
            var saddleThikness = SaddleClevisHangerDimensions.SaddleThikness.Value;
            // The part above the planting depth; the bottom part is given the same height.
            var upperPartHeight = saddleThikness - SaddleClevisHangerDimensions.SaddlePlantingDepth.Value;
            var bottomPartHeight = upperPartHeight;
            var insulationThickness = Properties.InsulationSpecification.Thickness;
            var saddleWidth = recommendedSaddleLength;
            var deviation = getAdditionalMaterialShift();

            // The centre moves outward along −basis by half the bottom material width plus the
            // upper height. It also rises by half the saddle length minus the material shift.
            center -= basis.Multiply(SaddleClevisHangerDimensions.BottomMaterialWidth.Value / 2 + upperPartHeight) - XYZ.BasisZ.Multiply(saddleLength / 2 - deviation);
            var middlePoint = center - XYZ.BasisZ.Multiply(saddleWidth / 2 + bottomPartHeight + SaddleClevisHangerDimensions.BottomMaterialThickness.Value);
            // Rotating the bottom point ±30° about a pivot raised by the shift gives the ends of a
            // 60° bottom arc.
            var midLeftCurvePoint = Transform.CreateRotationAtPoint(basis, -30 * Math.PI / 180, center + XYZ.BasisZ.Multiply(deviation)).OfPoint(middlePoint);
            var midRightCurvePoint = Transform.CreateRotationAtPoint(basis, 30 * Math.PI / 180, center + XYZ.BasisZ.Multiply(deviation)).OfPoint(middlePoint);
            // The top point is raised from the bottom by the insulation thickness, the bottom
            // height and the bottom material thickness.
            var perpendicularFlockMiddlePoint = middlePoint + XYZ.BasisZ.Multiply(insulationThickness + bottomPartHeight + SaddleClevisHangerDimensions.BottomMaterialThickness.Value);

            // Rotating ±15° about a lower pivot gives the ends of a shallow top arc through that
            // point.
            var flockLeftCurvePoint = Transform.CreateRotationAtPoint(basis, 15 * Math.PI / 180, center + XYZ.BasisZ.Multiply(deviation - saddleLength / 2)).OfPoint(perpendicularFlockMiddlePoint);
            var flockRightcurvePoint = Transform.CreateRotationAtPoint(basis, -15 * Math.PI / 180, center + XYZ.BasisZ.Multiply(deviation - saddleLength / 2)).OfPoint(perpendicularFlockMiddlePoint);
            var midFlockCurve = Arc.Create(flockLeftCurvePoint, flockRightcurvePoint, perpendicularFlockMiddlePoint);

            // The unit tangents at both arc ends define two lines. Where they cross, the top point
            // is replaced, turning the top into a V along the arc's tangents.
            var flockLeftDerivative = (midFlockCurve as Curve).ComputeDerivatives(0, true);
            var flockLeftBasletVector = flockLeftDerivative.BasisX;
            var flockLeftVerticalLine = Line.CreateUnbound(flockLeftCurvePoint, flockLeftBasletVector);

            var flockRightDerivative = (midFlockCurve as Curve).ComputeDerivatives(1, true);
            var flockRightBasletVector = flockRightDerivative.BasisX;
            var flockRightVerticalLine = Line.CreateUnbound(flockRightcurvePoint, flockRightBasletVector);
            

            if ((flockLeftVerticalLine as Curve).Intersect(flockRightVerticalLine, out var intersection) == SetComparisonResult.Overlap)
            {
                perpendicularFlockMiddlePoint = intersection[0].XYZPoint;
            }

            // Each top corner is pushed out to twice its distance from the top point along the
            // same direction.
            var flockLeftExtremum = perpendicularFlockMiddlePoint + (flockLeftCurvePoint - perpendicularFlockMiddlePoint).Multiply(2);
            var flockRightExtremum = perpendicularFlockMiddlePoint + (flockRightcurvePoint - perpendicularFlockMiddlePoint).Multiply(2);

            // The profile is closed by the bottom arc and four straight lines through the top
            // corners and the top point.
            var loop = CurveLoop.Create(new List<Curve>
            {
                Arc.Create(midLeftCurvePoint, midRightCurvePoint, middlePoint),
                Line.CreateBound(midRightCurvePoint, flockLeftExtremum),
                Line.CreateBound(flockLeftExtremum, perpendicularFlockMiddlePoint),
                Line.CreateBound(perpendicularFlockMiddlePoint, flockRightExtremum),
                Line.CreateBound(flockRightExtremum, midLeftCurvePoint)
            });
            loop.Transform(transform);
            // Extruded by the full saddle thickness along the transformed basis.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { loop }, transform.OfVector(basis), saddleThikness);
        }
    }
}
