/*
 * Builds a mini drop-in anchor by revolving one closed profile a full turn about the anchor axis.
 * The profile has a flat top at the overall length and a flared lip at the base. A centerline of
 * the same length is added.
 */
using Autodesk.Revit.DB;
using DirectShapeModel.Clamps.Dimensions.PrimaryAnchors;
using DirectShapeModel.Enums;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.PrimaryAnchors.Builders
{
    [Export(typeof(BraterioBuilder))]
    internal class BraterioMiniDropinBuilder : BraterioBuilder<BraterioMiniDropinDimensions>
    {
        #region Properties

        public override RodTopHardware RodTopHardware => RodTopHardware.MiniDropin;

        private double Length => Dimension.LengthOverall.Value;

        private double Diameter => Dimension.LengthOverall.Value;

        private double OutsideEdgeWidth => Dimension.OutsideEdgeWidth.Value;

        private double OutsideEdgeHeight => Dimension.OutsideEdgeHeight.Value;

        private double FullHeight => Length;

        #endregion Properties

        #region Methods

        public override IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, Document doc = null)
        {
            // d1 is the base point on the axis, and p is the top point on the axis, Length above
            // it.
            var d1 = new XYZ(center.X, center.Y, center.Z);
            var p = new XYZ(d1.X, d1.Y, d1.Z + Length);

            // The top outer corner, half a Diameter out from the axis.
            var centerPoint = new XYZ(p.X + (Diameter * 0.5), p.Y, p.Z);
           
            // Drops straight down from the top corner to OutsideEdgeHeight above the base; a
            // Length of 1 and an edge height of 0.1 give Z 0.1.
            var firstOutsideEdgePoint = new XYZ(centerPoint.X, centerPoint.Y, centerPoint.Z - Length + OutsideEdgeHeight);
            // Steps outward by OutsideEdgeWidth while falling to base level, which forms the lip;
            // with a half diameter of 0.4 and a width of 0.05 the point sits at x 0.45.
            var secondOutsideEdgePoint = new XYZ(firstOutsideEdgePoint.X + OutsideEdgeWidth, firstOutsideEdgePoint.Y, firstOutsideEdgePoint.Z - OutsideEdgeHeight);

            var curveLoop = new CurveLoop();

            curveLoop.Append(Line.CreateBound(d1, p));
            curveLoop.Append(Line.CreateBound(p, centerPoint));
            curveLoop.Append(Line.CreateBound(centerPoint, firstOutsideEdgePoint));
            curveLoop.Append(Line.CreateBound(firstOutsideEdgePoint, secondOutsideEdgePoint));
            // Closes the profile along the base back to the axis, which makes the revolved solid
            // filled.
            curveLoop.Append(Line.CreateBound(secondOutsideEdgePoint, d1));
            
            curveLoop.Transform(transform);

            // This frame carries the same transform as the profile, so the revolution axis stays
            // on the anchor centerline.
            var frame = new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ);
            frame.Transform(transform);

            return new List<GeometryObject>
            {
                GeometryCreationUtilities.CreateRevolvedGeometry(
                    frame, new List<CurveLoop> {curveLoop}, 0,  2 * System.Math.PI),
                Line.CreateBound(center, center + XYZ.BasisZ.Multiply(FullHeight)).CreateTransformed(transform),
            };
        }

        #endregion Methods
    }
}
