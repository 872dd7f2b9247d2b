/*
 * Builds the solid geometry for one hanger clamp profile and reports tolerance values taken from
 * the same size table. The geometry is a bent clamp body extruded from an eight-point outline,
 * three hex nuts and a rod cylinder. Both CreateGeometry overloads lead into GetGeometry.
 * GetGeometry checks the diameter, folds the clamp angle into the transform, computes every point
 * in local coordinates, and passes the transform to the loop, the nut builder and the cylinder
 * helper. Every table and literal length is converted to decimal feet before use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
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
    internal class HangerClampProfile_1Builder : DefaultHangerClamp_1, IHangerClampBuilder, IClampBuilder
    {
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, RodModel rodModel, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodModel.Diameter, rodModel.ClampAngle);
        }
        
        public IEnumerable<GeometryObject> CreateGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle, bool isStrapHanger = false)
        {
            return GetGeometry(transform, center, rodDiameter, clampAngle);
        }

        /// <summary>
        /// The result is the fixed 1-inch grip width minus the table's E thickness, in decimal
        /// feet. It is positive only while E is under 1 inch.
        /// </summary>
        public double GetMinTolerance(double rodDiameter)
        {
            var dimension = HangerClampProfile_1Dimensions.GetDimensionsBySize(rodDiameter);
            var r1 = new Length("1\"", LengthUnits.FractionalFootInches); //Ширина захвата
            var a = dimension.E[LengthUnits.DecimalFeet]; //Толщина захвата по хомуту

            var diff = r1[LengthUnits.DecimalFeet] - a; //Толщина между величиной захвата и толщиной хомута

            return diff;
        }
        
        /// <summary>
        /// The result is the table's H width plus a fixed 1 inch, both in decimal feet.
        /// </summary>
        public double GetMaxTolerance(double rodDiameter)
        {
            var dimension = HangerClampProfile_1Dimensions.GetDimensionsBySize(rodDiameter);
            var a = dimension.H[LengthUnits.DecimalFeet]; //Ширина хомута
            var r1 = dimension.E[LengthUnits.DecimalFeet];
            var r2 = new Length("1\"", LengthUnits.FractionalFootInches);

            return a + r2[LengthUnits.DecimalFeet];
        }
        
        public double GetWidthShift()
        {
            return 0;
        }

        /// <summary>
        /// Reads F from the Profile_2 size table at the fixed 3/8-inch size, so the result does not
        /// depend on any rod diameter.
        /// </summary>
        public double GetBeamWidth()
        {
            return HangerClampProfile_2Dimensions
                .GetDimensionsBySize(new Length("3/8\"", LengthUnits.FractionalFootInches).Value).F[LengthUnits.DecimalFeet];
        }
        
        private IEnumerable<GeometryObject> GetGeometry(Transform transform, XYZ center, double rodDiameter, double clampAngle)
        {
            ThrowIfDiameterIsNotValid(rodDiameter);

            // Multiply applies the rotation first. The clamp therefore turns by clampAngle about
            // the vertical axis through center in local coordinates before the caller's transform
            // places it.
            transform = transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisZ, clampAngle, center));

            var dimension = HangerClampProfile_1Dimensions.GetDimensionsBySize(rodDiameter);
            var r2 = new Length("0 3/4\"", LengthUnits.FractionalFootInches);
            var rodSize = dimension.ScrewSize[LengthUnits.DecimalFeet];
            var a = dimension.C[LengthUnits.DecimalFeet];
            var b = dimension.D[LengthUnits.DecimalFeet];
            var c = dimension.E[LengthUnits.DecimalFeet];
            var d = dimension.F[LengthUnits.DecimalFeet];
            var e = dimension.G[LengthUnits.DecimalFeet];
            var f = dimension.H[LengthUnits.DecimalFeet];
            var r1 = new Length("1\"", LengthUnits.FractionalFootInches);

            // The outline lies in the XZ plane at Y = center.Y - d/2, and extruding by d along the
            // transformed Y axis centers the body width on center. The steps cancel so that point7
            // and point8 both end at center.Z - 0.75 inch and point6 sits 2c left of point1. This
            // is what lets the last line close the loop.
            var point1 = center - new XYZ(r1[LengthUnits.DecimalFeet] - c, d / 2, 0);
            var point2 = point1 - new XYZ(f + c, 0, 0);
            var point3 = point2 + new XYZ(0, 0, e);
            var point4 = point3 + new XYZ(f + a, 0, 0);
            var point5 = point4 - new XYZ(0, 0, b);
            var point6 = point5 - new XYZ(a+c, 0, 0);
            var point7 = point6 + new XYZ(0, 0, b - e - r2[LengthUnits.DecimalFeet]);
            var point8 = point1 - new XYZ(0, 0, r2[LengthUnits.DecimalFeet]);// смещение нижней точки
            
            var curveList = new List<Curve>
            {
                Line.CreateBound(point1, point2), // Левая линия коробки
                Line.CreateBound(point2, point3), // Левая линия выступа с отверстием
                Line.CreateBound(point3, point4), // Нижняя линия выступа
                Line.CreateBound(point4, point5), // Правая линия выступа
                Line.CreateBound(point5, point6), // Правая линия коробки
                Line.CreateBound(point6, point7), // Правая линия выштампы
                Line.CreateBound(point7, point8), // Нижняя линия выштампы
                Line.CreateBound(point8, point1) // Левая линия выштампы
            };
            var transform2 = Transform.CreateRotationAtPoint(XYZ.BasisZ, Math.PI, point1);

            // CurveLoop.Create needs the lines to meet end to end in this order. The loop is then
            // moved by Transform itself, because the extrusion call takes no transform.
            var curveLoop = CurveLoop.Create(curveList);
            curveLoop.Transform(transform);

            var nutHex = HangerNutManagement.HangerNutBuilderManager.GetInstance()
                .GetHangerNutGeometryByName("Hex Nut");
            
            // Nut points stay untransformed because the nut builder receives the transform. Since
            // point6 lies c + 1 inch left of center and d/2 in front of it, this first nut works
            // out to center's X and Y. It sits one nut height below the point5/point6 level and is
            // sized by rodDiameter; the other two nuts use ScrewSize.
            var nutHexPoint = point6 + new XYZ(c + r1[LengthUnits.DecimalFeet],
                d / 2, -nutHex.GetHeight(rodDiameter));
            var nutHexPoint2 = point6 + new XYZ(c, d / 2,
                -nutHex.GetHeight(rodSize));
            // The third nut sits two nut heights below the second.
            var nutHexPoint3 = nutHexPoint2 - new XYZ(0,0,nutHex.GetHeight(rodSize)*2);
            
            // The cylinder starts at the lowest nut and rises along Z to point7's height with
            // radius ScrewSize/2, so the rod passes through both lower nuts.
            var geometryList = new List<GeometryObject>
            {
                GeometryCreationUtilities.CreateExtrusionGeometry(new[] {curveLoop},
                    transform.OfVector(XYZ.BasisY), d),
                nutHex.CreateGeometry(transform, nutHexPoint, rodDiameter),
                nutHex.CreateGeometry(transform, nutHexPoint2, rodSize),
                nutHex.CreateGeometry(transform, nutHexPoint3, rodSize),
                GeometryUtils.CreateCylinder(nutHexPoint3, XYZ.BasisZ, point7.Z - nutHexPoint3.Z,
                    rodSize / 2, transform)
            };

            return geometryList;
        }
    }
}
