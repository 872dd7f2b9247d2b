/*
 * Builds the default tear drop hanger as two hex nuts on the rod plus two extruded plates. One
 * plate is a curved band under the pipe; the other joins the band's ends up to a flat top at the
 * rod takeout height. Curves are laid out in the local XZ plane around center and transformed
 * afterwards. Both plates extrude +Y by the material width from Y = -width/2, so they share a
 * centred band and meet along their common end lines.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.TearDropHangers.Hangers
{
    [Export(typeof(TearDropHanger))]
    public class DefaultTearDropHanger : TearDropHanger
    {
        public override TearDropHangerTypes TearDropHangerType => TearDropHangerTypes.DEFAULT;

        /// <summary>
        /// HangerDimensions must hold TearDropHangerDimensions before this runs.
        /// </summary>
        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var dimensions = HangerDimensions as TearDropHangerDimensions;

            double matWidth = dimensions.MaterialWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double matThickness = dimensions.MaterialThickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double rodTakeOut = dimensions.RodTakeOut[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double rodDiameter = Properties.Rod.Diameter;

            XYZ topNutPoint = center + new XYZ(0, 0, rodTakeOut + matThickness);
            // Both nuts are half a rod diameter tall. The top one sits above the flat top (takeout
            // + thickness), and the bottom one sits half a diameter below the takeout height.
            XYZ bottomNutPoint = center + new XYZ(0, 0, rodTakeOut - rodDiameter / 2d);

            // The first list returned, received as topCurves, is the loop reaching up to the rod
            // connection. The second, bottomCurves, is the arc band under the pipe.
            var (topCurves, bottomCurves) = GetTopAndBottomCurves(dimensions, center);

            var topCurveLoop = CurveLoop.Create(topCurves);
            topCurveLoop.Transform(transform);

            var bottomCurveLoop = CurveLoop.Create(bottomCurves);
            bottomCurveLoop.Transform(transform);

            XYZ extrusionDir = transform.OfVector(XYZ.BasisY);

            var list = new List<GeometryObject>();
            list.Add(Geometry.Utils.GeometryUtils.CreateHexNut(transform, topNutPoint, rodDiameter, (rodDiameter / 2d)));
            list.Add(Geometry.Utils.GeometryUtils.CreateHexNut(transform, bottomNutPoint, rodDiameter, (rodDiameter / 2d)));
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { topCurveLoop }, extrusionDir, matWidth));
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { bottomCurveLoop }, extrusionDir, matWidth));

            return list;
        }

        private (List<Curve> topCurves, List<Curve> bottomCurves) GetTopAndBottomCurves(TearDropHangerDimensions dimensions, XYZ center)
        {
            double matWidth = dimensions.MaterialWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double mepSize = dimensions.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2;
            double fullSize = dimensions.FullSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double sidePartSize = dimensions.SidePart[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double matThickness = dimensions.MaterialThickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double rodTakeOut = dimensions.RodTakeOut[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double topSize = dimensions.TopPartSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            // The arc length along the inner radius is the full size minus both side parts.
            double arcFullSize = fullSize - 2 * sidePartSize;

            XYZ arcCenter = center + new XYZ(0, -matWidth / 2d, 0);

            double matMep = mepSize + matThickness;
            XYZ originP0 = arcCenter + new XYZ(0, 0, -mepSize);
            // The half-angle in radians is (arcFullSize/2)/r. With r = 0.5 and arcFullSize = 0.5
            // it is 0.5 rad.
            double xInner = arcFullSize / mepSize * 0.5;
            XYZ directionToP0 = (originP0 - arcCenter).Normalize();
            // originP0 lies straight below the arc center, so this angle is always −π/2. The inner
            // arc spans −π/2 ± xInner, i.e. about −2.07 to −1.07 rad in the example.
            double angle = Math.Atan2(directionToP0.Z, directionToP0.X);
            double arcInnerStart = angle - xInner;
            double arcInnerEnd = angle + xInner;
            var topArcInner = CreateArc(arcCenter, mepSize, arcInnerStart, arcInnerEnd);
            // The outer arc, at radius + thickness, runs from the end angle back to the start.
            // This lets inner arc, line1, outer arc and line0 form one closed loop.
            var topArcOuter = CreateArc(arcCenter, matMep, arcInnerEnd, arcInnerStart);

            // line0 and line1 are the radial ends of the band and are reused in the connector
            // loop, so both plates share these edges.
            var line0 = Line.CreateBound(topArcOuter.GetEndPoint(1), topArcInner.GetEndPoint(0));
            var line1 = Line.CreateBound(topArcInner.GetEndPoint(1), topArcOuter.GetEndPoint(0));

            // The flat top spans topSize centred over the pipe at height rodTakeOut, with a second
            // edge one thickness higher.
            XYZ connectP0 = arcCenter + new XYZ(-(topSize / 2d), 0, rodTakeOut);
            XYZ connectP1 = arcCenter + new XYZ(topSize / 2d, 0, rodTakeOut);
            XYZ connectP2 = connectP0 + new XYZ(0, 0, matThickness);
            XYZ connectP3 = connectP1 + new XYZ(0, 0, matThickness);

            var topCurves = new List<Curve>
            {
                topArcInner,
                line1,
                topArcOuter,
                line0,
            };

            // Connector loop: inner arc start to the left top corner, across, down to the inner
            // arc end, out along line1, up to the raised right corner, across, and back to the
            // outer arc end, closing with line0.
            return (new List<Curve>
            {
                Line.CreateBound(topArcInner.GetEndPoint(0), connectP0),
                Line.CreateBound(connectP0, connectP1),
                Line.CreateBound(connectP1, topArcInner.GetEndPoint(1)),
                line1,
                Line.CreateBound(topArcOuter.GetEndPoint(0), connectP3),
                Line.CreateBound(connectP3, connectP2),
                Line.CreateBound(connectP2, topArcOuter.GetEndPoint(1)),
                line0,
            }, topCurves);
        }

        /// <summary>
        /// Builds an arc in the XZ plane from two angles. Passing the point at the mean angle to
        /// Arc.Create fixes which way round the circle the arc goes, even when startAngle is
        /// greater than endAngle.
        /// </summary>
        private static Arc CreateArc(XYZ center, double radius, double startAngle, double endAngle)
        {
            XYZ startPoint = PointOnCircle(center, radius, startAngle);
            XYZ endPoint = PointOnCircle(center, radius, endAngle);

            double middleAngle = (startAngle + endAngle) * 0.5;
            XYZ middlePoint = PointOnCircle(center, radius, middleAngle);

            return Arc.Create(startPoint, endPoint, middlePoint);
        }

        /// <summary>
        /// Angle 0 points along +X and π/2 along +Z; Y is kept from center.
        /// </summary>
        private static XYZ PointOnCircle(XYZ center, double radius, double angle)
        {
            return new XYZ(
                center.X + radius * Math.Cos(angle),
                center.Y,
                center.Z + radius * Math.Sin(angle));
        }
    }
}
