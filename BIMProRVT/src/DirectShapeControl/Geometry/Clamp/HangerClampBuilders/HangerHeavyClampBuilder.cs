/*
 * Builds a heavy beam clamp with its chain, base and hex nut as Revit solids, and gives the rod
 * offset that goes with it. GetGeometry draws one jaw outline from arcs and lines in the XZ plane,
 * mirrors it about the vertical axis through the clamp center, and extrudes both jaws.
 * GetChainPart sweeps a circular section along a U-shaped path between the jaws, GesBasePart
 * revolves a tapered base under the chain, and a hex nut is placed under the base. All points are
 * computed in local coordinates, and the rotated transform is applied to each loop or solid
 * afterwards. GetPerpendicularPoint supplies the middle points that set each arc's bulge.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Hardware.HangerNuts;
using HangerNutManagement = DirectShapeControl.Geometry.Hardware.HangerNuts.HangerNutManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Clamp.HangerClampDimensions;
using DirectShapeControl.Model.HangerClamps;
using BradeLia.Maths.Units;
using XYZ = Autodesk.Revit.DB.XYZ;

namespace DirectShapeControl.Geometry.Clamp.HangerClampBuilders
{
    /// <summary>
    /// Export lets MEF discover this builder as an IClampBuilder.
    /// </summary>
    [Export(typeof(IClampBuilder))]
    internal class HangerHeavyClampBuilder : HeavyBeamClamp, IHangerHeavyClampBuilder, IClampBuilder
    {
        /// <summary>
        /// BeamProfileLength sets the jaw spread and UpperAttachmentWidth sets the jaw height. The
        /// other overload falls back to 1 and 0.04 feet.
        /// </summary>
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, RodModel rodModel, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodModel.Diameter, rodModel.ClampAngle, rodModel.BeamProfileLength, rodModel.UpperAttachmentWidth);
        }

        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodDiameter, clampAngle);
        }

        /// <summary>
        /// Sums the 11/16-inch clamp thickness and the 213/256-inch chain ring height, both
        /// converted to feet, with the chain base value 0.2063, which is added as is.
        /// </summary>
        public double GetRodOffset()
        {
            var clampThicknessD = new Length("0' 0 11/16\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];
            var chainRingH = new Length("0' 0 213/256\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];
            var chainBaseD = 0.2063;
            return chainRingH + chainBaseD + clampThicknessD;
        }

        private IEnumerable<GeometryObject> GetGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, double lenght = 1, double width = 0.04)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            // Multiply applies the rotation first, so the clamp turns about the vertical axis
            // through center before the caller's transform places it.
            transform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisZ, clampAngle, center));

            // 3/32 is added directly to foot coordinates. It sets how far the jaw lip lies in from
            // the jaw end and how far the chain corner p6 lies from center.
            var distanceFromRod = 3 / 32D;
            var topPartLength = new Length("0' 1 11/16\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];

            var dimension = HangerHeavyClampProfileDimensions.GetDimensionsBySize(rodDiameter);
            var chainRingH = new Length("0' 0 213/256\"", LengthUnits.FractionalFootInches)[LengthUnits.DecimalFeet];
            var slotWidth = dimension.B[LengthUnits.DecimalFeet];
            // Shifting center back by half of topPartLength makes the jaws, which are extruded
            // topPartLength along Y, centered on the original center.
            center += new XYZ(0, -topPartLength / 2, 0);

            // p2 sits half the length out at center height, p1 sits 3/32 inward and width higher,
            // and p3 and p6 sit near the rod, a chain ring height or more lower. The loop runs p2,
            // p1, p4, p5, p6, p3 and back to p2.
            var p1 = new XYZ(center.X + lenght / 2 - distanceFromRod, center.Y, center.Z + width);
            var p2 = new XYZ(p1.X + distanceFromRod, center.Y, center.Z);
            var p3 = new XYZ(center.X + 0.03, center.Y, center.Z - chainRingH);
            var p4 = p1 + new XYZ(-0.021875, 0, 0.15);
            var p5 = new XYZ(p2.X + 0.1, center.Y, p2.Z-0.08);
            var p6 = new XYZ(center.X + distanceFromRod, center.Y, p3.Z - 3/32D);
            var curveLoop = CurveLoop.Create(new List<Curve>
            {
                Arc.Create(p2, p1, GetPerpendicularPoint(p1, p2, p2.DistanceTo(p1))),
                Arc.Create(p1, p4, p1 + new XYZ(-0.042188, 0, 0.0125)),
                Arc.Create(p4, p5,GetPerpendicularPoint(p4, p5, p4.DistanceTo(p5)*0.375)),
                Line.CreateBound(p5,p6),
                Arc.Create(p6,p3,GetPerpendicularPoint(p6,p3,p6.DistanceTo(p3)*1.5)),
                Line.CreateBound(p3,p2)
            });

            // Rotating by pi about the vertical axis through center sends a point (x, z) to
            // (2·center.X − x, z) in the same plane, which gives the opposite jaw. The mirror is
            // taken before either loop is transformed, so both loops share local coordinates.
            var secondCurveLoop = InvertCurveLoop(curveLoop, center);

            curveLoop.Transform(transform);
            secondCurveLoop.Transform(transform);
            // Curve index 3 is the p5–p6 line, so its end point is p6 on each jaw. In the local
            // profile the two are 2 × 3/32 = 0.1875 apart, and that gap becomes d. p6 and p3 are
            // passed untransformed, and the chain solid is transformed below.
            var chainPart = GetChainPart(p6, p3, curveLoop.ToList()[3].GetEndPoint(1).DistanceTo(secondCurveLoop.ToList()[3].GetEndPoint(1)), topPartLength);
            var basePart = GesBasePart(chainPart.Item2, chainPart.Item3, slotWidth); //Sweep base part builder
            var nutHex = HangerNutManagement.HangerNutBuilderManager.GetInstance()
                .GetHangerNutGeometryByName("Hex Nut");
            // The nut goes slotWidth plus one nut height below the chain's bottom midpoint,
            // beneath the revolved base, which is slotWidth tall.
            var nutHexPoint = chainPart.Item2 + new XYZ(0,0,-slotWidth -nutHex.GetHeight(rodDiameter));
            var geometryList = new List<GeometryObject>
            {
                GeometryCreationUtilities.CreateExtrusionGeometry(new[] {curveLoop},
                    transform.OfVector(XYZ.BasisY), topPartLength),
                GeometryCreationUtilities.CreateExtrusionGeometry(new[] {secondCurveLoop},
                    transform.OfVector(XYZ.BasisY), topPartLength),
                SolidUtils.CreateTransformed(chainPart.Item1, transform),
                SolidUtils.CreateTransformed(basePart, transform),
                nutHex.CreateGeometry(transform, nutHexPoint, rodDiameter)
            };
            return geometryList;
        }

        private (Solid, XYZ, double) GetChainPart(XYZ firstCornerPoint, XYZ secondCornerProint, double d, double clampThickness)
        {
            // Offsetting by half the clamp thickness in Y moves the path to the mid-plane of the
            // extruded jaws.
            var firstCornerPointOffset = firstCornerPoint + new XYZ(0, clampThickness / 2, 0);
            var secondCornerPointOffset = secondCornerProint + new XYZ(0, clampThickness / 2, 0);

            var rodOffset = 0.21875D / 32D;
            var distance = 1.28125D / 32D;
            var circleHeight = 0.11263020833333333;
            var radius = distance / 2;
            // depthOfMaterial = 0.0068359375 + 0.02001953125 ≈ 0.02686, which is the rod offset
            // plus one chain radius.
            var depthOfMaterial = rodOffset + distance / 2;

            var pointR1 = firstCornerPointOffset + new XYZ(depthOfMaterial, 0, 0);
            var pointR2 = pointR1 + new XYZ(0, 0, -circleHeight);
            // pointL1 lies d + 2·depthOfMaterial left of pointR1. With d = 0.1875 this mirrors
            // pointR1 about center.X, so the U-shaped path is symmetric.
            var pointL1 = pointR1 - new XYZ(2 * depthOfMaterial + d, 0, 0);
            var pointL2 = pointL1 + new XYZ(0, 0, -circleHeight);

            var curveLoop = new List<Curve>
            {
                Line.CreateBound(pointL2,pointL1),
                Arc.Create(pointL1,pointR1,secondCornerPointOffset),
                Line.CreateBound(pointR1,pointR2),
            };

            // Two half arcs around pointL2 in the horizontal XY plane form the circular section.
            // The section sits at the start of the first path curve, which is vertical, matching
            // sweep index 0 and parameter 0.
            var centerPointR = Arc.Create(pointL2, radius, 0, Math.PI, XYZ.BasisX.Normalize(),
                XYZ.BasisY.Normalize());
            var centerPointL = Arc.Create(pointL2, radius, Math.PI, 2 * Math.PI, XYZ.BasisX.Normalize(),
                XYZ.BasisY.Normalize());
            var minRadiusCurveLoop = new CurveLoop();
            minRadiusCurveLoop.Append(centerPointR);
            minRadiusCurveLoop.Append(centerPointL);

            // Returns the swept solid, the midpoint of the two lower ends, and the outer width
            // across them, which is their distance plus one chain diameter.
            return (GeometryCreationUtilities.CreateSweptGeometry(CurveLoop.Create(curveLoop), 0, 0,
                new List<CurveLoop> { minRadiusCurveLoop }), (pointL2 + pointR2) / 2, pointL2.DistanceTo(pointR2) + 2 * radius);
        }

        /// <summary>
        /// Returns a new loop built from transformed copies of each curve and leaves the input loop
        /// as it was.
        /// </summary>
        private CurveLoop InvertCurveLoop(CurveLoop curveLoop, XYZ center)
        {
            var transform =
                Transform.CreateRotationAtPoint(
                    Line.CreateUnbound(center, XYZ.BasisZ).Direction, Math.PI, center);
            var loop = new CurveLoop();
            foreach (var curve in curveLoop)
            {
                var transformCurve = curve.CreateTransformed(transform);
                loop.Append(transformCurve);
            }

            return loop;
        }
        
        /// <summary>
        /// Revolves a four-sided profile a full turn about the vertical axis through center, giving
        /// a tapered solid of height b. Its top radius is half the passed width and its bottom
        /// radius is half of 11.25/256, about 0.022.
        /// </summary>
        private Solid GesBasePart(XYZ center, double radius, double b)
        {
            var halfClampHeight = 11.25 / 256;
            var pointR1 = center + new XYZ(radius / 2, 0, 0);
            var pointR2 = center + new XYZ(halfClampHeight / 2, 0, -b);
            var pointL1 = center + new XYZ(0, 0, -b);
            var geometryModels = new List<CurveLoop>
            {
                CurveLoop.Create(new List<Curve>
                {
                    Line.CreateBound(center, pointR1),
                    Line.CreateBound(pointR1,pointR2),
                    Line.CreateBound(pointR2,pointL1),
                    Line.CreateBound(pointL1,center)
                })
            };

            return GeometryCreationUtilities.CreateRevolvedGeometry(
                new Frame(center, XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ), geometryModels, 0, 2 * Math.PI);
        }
        
        /// <summary>
        /// Moves off the chord midpoint along the chord direction turned 90 degrees within the XZ
        /// plane. A distance of 0 means a quarter of the chord. For example, (0,0,0) to (1,0,0)
        /// gives (0.5,0,0.25). Used as an arc's middle point, it sets which side the arc bulges
        /// toward and how deep.
        /// </summary>
        private XYZ GetPerpendicularPoint(XYZ point1, XYZ point2, double distance = 0)
        {
            var diff = point2 - point1; //получаем вектор от первой точки ко второй
            var center = (point1 + point2) / 2; // средняя точка между r1 и r2
            distance = distance == 0 ? point1.DistanceTo(point2) / 4 : distance; // если не указано, выбираем расстояния точек/4
            var norm = new XYZ(-diff.Z, 0, diff.X).Normalize(); // получаем вектор перпендикуляра при помощи перестановки координат
            return center + norm * distance;
        }

    }
}
