/*
 * Clevis variant that always adds a half-ring shield under the element. Its sizes come from
 * ShieldClevisHangerDimensions, chosen by MepSize in UpdateDimensions. It overrides
 * getAdditionalMaterialShift to return the shield gauge, so the shield and any inherited code
 * calling that method get the same shift.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.Hangers.ClevisHangers
{
    /// <summary>
    /// Exported under the ClevisHanger contract for discovery by composition.
    /// </summary>
    [Export(typeof(ClevisHanger))]
    public class ShieldClevisHanger : DefaultClevisHanger
    {
        public override ClevisHangerTypes Type { get { return ClevisHangerTypes.SHIELD; } }

        private ShieldClevisHangerDimensions shieldClevisHangerDimensions { get { return HangerDimensions as ShieldClevisHangerDimensions; ; } }
       
        public ShieldClevisHanger()
        {
        }

        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var geometries = base.CreateHangerGeometry(center, transform);

            geometries.Add(createShield(center, transform));

            return geometries;
        }

        public override void UpdateDimensions()
        {
            // The dimension row has to be refreshed whenever MepSize changes, since every shield
            // size is read from it.
            HangerDimensions = ShieldClevisHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }

        private GeometryObject createShield(XYZ center, Transform transform)
        {
            var shieldLength = shieldClevisHangerDimensions.ShieldLength.Value;
            var shieldGauge = shieldClevisHangerDimensions.ShieldGauge.Value;
            var shieldID = shieldClevisHangerDimensions.ShieldID.Value;
            var recommendedShieldWidth = (shieldClevisHangerDimensions.C - shieldClevisHangerDimensions.B).Value * 2;
            // The shield rises by half the gap between the clevis opening (C−B)×2 and MepSize.
            var shieldWidth = recommendedShieldWidth - _properties.MepSize;
            var deviation = getAdditionalMaterialShift();

            // The centre moves back half ShieldLength in Y so the +Y extrusion is centred, and
            // rises by half the gap minus the gauge.
            center -= XYZ.BasisY.Multiply(shieldLength / 2) - XYZ.BasisZ.Multiply(shieldWidth / 2 - deviation);
            // middlePoint is the lowest point of the outer arc, half the opening below the shifted
            // centre.
            var middlePoint = center - XYZ.BasisZ.Multiply(recommendedShieldWidth / 2);
            // The outer arc ends lie ID/2 plus gauge to each side and the same distance up, giving
            // a half circle. For example, ID 2 and gauge 0.1 put them 1.1 out and 1.1 up.
            var leftCurvePoint = middlePoint - XYZ.BasisX.Multiply(shieldID / 2 + shieldGauge) + XYZ.BasisZ.Multiply(shieldID / 2 + shieldGauge);
            var rightCurvePoint = middlePoint + XYZ.BasisX.Multiply(shieldID / 2 + shieldGauge) + XYZ.BasisZ.Multiply(shieldID / 2 + shieldGauge);
            // Moving each end and the bottom inward by the gauge gives a concentric inner half
            // circle of radius ID/2, so the ring is one gauge thick.
            var insideCurvePoint = rightCurvePoint - XYZ.BasisX.Multiply(shieldGauge);
            var insideMiddleCurvePoint = middlePoint + XYZ.BasisZ.Multiply(shieldGauge);
            var insideleftCurvePoint = leftCurvePoint + XYZ.BasisX.Multiply(shieldGauge);
            // The closed profile is the outer arc, a short edge at the right end, the inner arc
            // back, and a short edge at the left end.
            var loop = CurveLoop.Create(new List<Curve>
            {
                Arc.Create(leftCurvePoint, rightCurvePoint, middlePoint),
                Line.CreateBound(rightCurvePoint, insideCurvePoint),
                Arc.Create(insideCurvePoint, insideleftCurvePoint, insideMiddleCurvePoint),
                Line.CreateBound(insideleftCurvePoint, leftCurvePoint)
            });
            loop.Transform(transform);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { loop }, transform.OfVector(XYZ.BasisY), shieldLength);
        }

        protected override double getAdditionalMaterialShift()
        {
            // Replaces the inherited shift with the shield gauge, which lowers the shield centre
            // by that amount in createShield.
            return shieldClevisHangerDimensions.ShieldGauge.Value;
        }
    }
}
