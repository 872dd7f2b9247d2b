/*
 * Default clevis hanger. Dimensions come from the clevis catalog by MEP size. The footer is a
 * U-shaped strap, BottomMaterialThickness thick, made of two legs joined by half circles and
 * extruded BottomMaterialWidth along the transformed Y axis. Its height comes from the E, D,
 * CrossBolt and Overlap offsets, the MEP clearance, a slope correction dZ and
 * getAdditionalMaterialShift.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using BradeLia.Maths.Units;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.ClevisHangers {

    [Export(typeof(ClevisHanger))]
    public class DefaultClevisHanger : ClevisHanger
    {
        public override ClevisHangerTypes Type => ClevisHangerTypes.DEFAULT;

        public override void UpdateDimensions()
        {
            HangerDimensions = ClevisHangerDimensions.GetDimensionsBySize(_properties.MepSize);
        }

        protected override GeometryObject createClevisFooter(Transform transform, XYZ center)
        {
            ClevisHangerDimensions sizes = HangerDimensions as ClevisHangerDimensions;
            // width is the inner diameter of the U and contentWidth the outer diameter. For
            // example, C − B = 1 and a thickness of 0.1 give arc radii of 1 and 1.1.
            double width = (sizes.C - sizes.B).Value*2;
            double contentWidth = width + sizes.BottomMaterialThickness.Value * 2;
            double crossBoldHalf = sizes.CrossBolt.Value/2;
            Length connectOffset = sizes.E - sizes.D;
            double additionalMaterialShift = getAdditionalMaterialShift();
            double shift = connectOffset.Value - crossBoldHalf + sizes.Overlap.Value /2;
            // verticalShift is the clearance between the U's inner diameter and the MEP; half of
            // it lifts the profile.
            double verticalShift = width - _properties.MepSize;
            
            // Moving back half the strap width centers the Y extrusion, and the Z term lifts the
            // top of the profile.
            center -= XYZ.BasisY.Multiply(sizes.BottomMaterialWidth.Value / 2) - XYZ.BasisZ.Multiply(shift + verticalShift / 2);
            double shiftZN = -(sizes.Overlap.Value / 2) + crossBoldHalf + sizes.D.Value + sizes.B.Value - sizes.E.Value;
            double shiftXN = (contentWidth - sizes.TopExtension.Value) / 2;
            XYZ p0 = center;

            // norm is the unit vector (shiftXN, 0, shiftZN), so its X component equals the cosine
            // of its angle to X. That makes variableDistance and scale the same value, and the
            // scaled norm has X equal to MaterialThickness.
            XYZ norm = (p0 + XYZ.BasisX.Multiply(shiftXN) + XYZ.BasisZ.Multiply(shiftZN) - p0).Normalize();
            double newAng = XYZ.BasisX.AngleTo(norm);
            double variableDistance = sizes.MaterialThickness.Value / System.Math.Cos(newAng);
            double scale = sizes.MaterialThickness.Value / norm.X;
            norm = norm.Multiply(scale);
            XYZ p01 = p0 - XYZ.BasisZ.Multiply(variableDistance) + norm;
            // dZ lowers the top edge p1–p10, while the leg bottoms stay at shift plus the
            // additional shift below the moved center.
            double dZ = center.Z - p01.Z;

            // The outline goes down the left outer face, around the outer arc, up the right side,
            // across the right leg's top and down its inner face, then around the inner arc and
            // up. p9 lands BottomMaterialThickness right of p1.
            XYZ p1 = center - XYZ.BasisX.Multiply(contentWidth / 2) - XYZ.BasisZ.Multiply(dZ);
            XYZ p2 = p1 - XYZ.BasisZ.Multiply(shift - dZ + additionalMaterialShift);
            XYZ p3 = p2 + XYZ.BasisX.Multiply(contentWidth / 2) - XYZ.BasisZ.Multiply(contentWidth / 2);
            XYZ p4 = p3 + XYZ.BasisX.Multiply(contentWidth / 2) + XYZ.BasisZ.Multiply(contentWidth / 2);
            XYZ p5 = p4 + XYZ.BasisZ.Multiply(shift - dZ + additionalMaterialShift);
            XYZ p6 = p5 - XYZ.BasisX.Multiply(sizes.BottomMaterialThickness.Value);
            XYZ p7 = p6 - XYZ.BasisZ.Multiply(shift - dZ + additionalMaterialShift);
            XYZ p8 = p7 - XYZ.BasisX.Multiply(width / 2) - XYZ.BasisZ.Multiply(width / 2);
            XYZ p9 = p8 - XYZ.BasisX.Multiply(width / 2) + XYZ.BasisZ.Multiply(width / 2);
            XYZ p10 = p9 + XYZ.BasisZ.Multiply(shift - dZ + additionalMaterialShift);
            CurveLoop profile = CurveLoop.Create(
                new List<Curve>
                {
                    Line.CreateBound(p1, p2),
                    Arc.Create(p2, p4, p3),
                    Line.CreateBound(p4, p5),
                    Line.CreateBound(p5, p6),
                    Line.CreateBound(p6, p7),
                    Arc.Create(p7, p9, p8),
                    Line.CreateBound(p9, p10),
                    Line.CreateBound(p10, p1),
                });
            profile.Transform(transform);
            XYZ direction = transform.OfVector(XYZ.BasisY);
            return GeometryCreationUtilities.CreateExtrusionGeometry(new[] {profile}, direction, sizes.BottomMaterialWidth.Value);
        }

        /// <summary>
        /// Adds the same extra length to both legs. It is zero here, and an override can return a
        /// positive value.
        /// </summary>
        protected virtual double getAdditionalMaterialShift()
        {
            return 0;
        }
    }
}
