/*
 * Shared geometry for knocker anchors, used by subclasses that only choose the dimension type and
 * hardware kind. Two half-section profiles in the XZ plane are revolved a full turn about the
 * anchor axis. The outer body has a head plate on top of a steel body. The inner body is the
 * sleeve region and gets a material and graphic style looked up from the document by the
 * dimension's color code. A centerline of TotalHeight is added. Both profiles and the revolution
 * frame get the same transform, so the solids stay aligned.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Anchors.GraphicStyles;
using DirectShapeModel.PrimaryAnchors.Dimensions;
using System.Collections.Generic;
using Line = Autodesk.Revit.DB.Line;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    internal abstract class BraterioKnockerBuilder<T> : BraterioBuilder<T>
        where T : BraterioKnockerDimensions
    {
        #region Properties

        protected double HeadPlateDiameter => Dimension.HeadPlateDiameter.Value;

        protected double HeadPlateRadius => HeadPlateDiameter * 0.5;

        protected double SteelBodyOuterDiameter => Dimension.SteelBodyOuterDiameter.Value;

        protected double SteelBodyOuterRadius => SteelBodyOuterDiameter * 0.5;

        /// <summary>
        /// The head plate's overhang past the body; a plate diameter of 3 and a body diameter of 1
        /// give 1.5 - 0.5 = 1.
        /// </summary>
        protected double HeadPlateRadiusWithoutBody => HeadPlateRadius - SteelBodyOuterRadius;

        protected double HeadPlateThickness => Dimension.HeadPlateThickness.Value;

        protected double EffectiveDepth => Dimension.EffectiveDepth.Value;

        protected double TotalHeight => HeadPlateThickness + EffectiveDepth;

        protected double PlasticSleeveDiameter => Dimension.PlasticSleeveDiameter.Value;

        protected double PlasticSleeveRadius => PlasticSleeveDiameter * 0.5;

        private double FullHeight => TotalHeight;

        #endregion Properties

        #region Methods

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document document = null)
        {
            // The outer profile as (x, z) for TotalHeight 5, HeadPlateThickness 0.5, head radius
            // 1.5 and body radius 0.5 is (0,0), (0,5), (1.5,5), (1.5,4.5), (0.5,4.5), (0.5,0). It
            // touches the axis, so the revolved solid is filled.
            var firstPoint = center;
            var secondPoint = firstPoint + XYZ.BasisZ.Multiply(TotalHeight);
            var thirdPoint = secondPoint + XYZ.BasisX.Multiply(HeadPlateRadius);
            var fourthPoint = thirdPoint - XYZ.BasisZ.Multiply(HeadPlateThickness);
            var fifthPoint = fourthPoint - XYZ.BasisX.Multiply(HeadPlateRadiusWithoutBody);
            // The point takes its Z from the base, not from the fifth point, so the body's outer
            // edge drops straight to base level.
            var sixthPoint = new XYZ(fifthPoint.X, fifthPoint.Y, firstPoint.Z);

            var outerBodyCurveLoop = new CurveLoop();

            outerBodyCurveLoop.Append(Line.CreateBound(firstPoint, secondPoint));
            outerBodyCurveLoop.Append(Line.CreateBound(secondPoint, thirdPoint));
            outerBodyCurveLoop.Append(Line.CreateBound(thirdPoint, fourthPoint));
            outerBodyCurveLoop.Append(Line.CreateBound(fourthPoint, fifthPoint));
            outerBodyCurveLoop.Append(Line.CreateBound(fifthPoint, sixthPoint));
            outerBodyCurveLoop.Append(Line.CreateBound(sixthPoint, firstPoint));

            outerBodyCurveLoop.Transform(transform);

            // The inner profile starts at the body's outer radius on the base and rises
            // EffectiveDepth to the underside of the head plate.
            var firstPointInnerBody = center + XYZ.BasisX.Multiply(SteelBodyOuterRadius);
            var secondPointInnerBody = firstPointInnerBody + XYZ.BasisZ.Multiply(EffectiveDepth);
            // Example: head radius 1.5, body radius 0.5 and sleeve radius 1 give an X step of 1 +
            // (1 - 1.5) / 2 = 0.75, so the point sits at x 1.25.
            var thirdPointInnerBody = secondPointInnerBody + XYZ.BasisX.Multiply(HeadPlateRadiusWithoutBody + (PlasticSleeveRadius - HeadPlateRadius) / 2);
            // Built from the untransformed center, so this profile stays in the same local frame
            // as the others until the transform below.
            var fourthPointInnerBody = new XYZ(firstPoint.X + PlasticSleeveRadius, firstPoint.Y, firstPoint.Z);

            var innerBodyCurveLoop = new CurveLoop();

            innerBodyCurveLoop.Append(Line.CreateBound(firstPointInnerBody, secondPointInnerBody));
            innerBodyCurveLoop.Append(Line.CreateBound(secondPointInnerBody, thirdPointInnerBody));
            innerBodyCurveLoop.Append(Line.CreateBound(thirdPointInnerBody, fourthPointInnerBody));
            innerBodyCurveLoop.Append(Line.CreateBound(fourthPointInnerBody, firstPointInnerBody));

            innerBodyCurveLoop.Transform(transform);

            // A revolution turns about the frame's Z axis, so the frame is transformed like the
            // profiles to keep the axis on the anchor centerline.
            var frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);

            frame.Transform(transform);

            var material = GraphicStylesUtils.GetMaterialForAnchorByColorCode(document, Dimension.ColorCode);

            var outerBodyGraphicStyle = GraphicStylesUtils.GetGraphicStyleForAnchorByColorCode(document, Dimension.ColorCode);

            // Only the inner solid gets these options; the outer solid uses the default material
            // and style.
            var outerBodySolidOption = new SolidOptions(material, outerBodyGraphicStyle);

            return new List<GeometryObject>
            {
                GeometryCreationUtilities.CreateRevolvedGeometry(
                    frame, new List<CurveLoop> {outerBodyCurveLoop}, 0, 2 * System.Math.PI),
                GeometryCreationUtilities.CreateRevolvedGeometry(
                    frame, new List<CurveLoop> { innerBodyCurveLoop }, 0, 2 * System.Math.PI, outerBodySolidOption),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform)
            };
        }

        #endregion Methods
    }
}
