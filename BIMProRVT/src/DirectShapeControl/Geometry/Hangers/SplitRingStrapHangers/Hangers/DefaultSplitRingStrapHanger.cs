/*
 * Builds the default split ring strap hanger as Revit geometry. A flat profile is made of an upper
 * half-ring with a flange on each side, copied upside down, and each copy is extruded across the
 * strap width. Both flanges then get a washer-and-nut stack above and below, placed at the flange
 * midpoint. The result is a list of four solids. HangerDimensions must already hold
 * SplitRingStrapHangerDimensions, filled by UpdateDimensions in the base class, before
 * CreateHangerGeometry runs.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace DirectShapeControl.Geometry.Hangers.SplitRingStrapHangers.Hangers
{
    [Export(typeof(SplitRingStrapHanger))]
    public class DefaultSplitRingStrapHanger : SplitRingStrapHanger
    {
        public override SplitRingStrapHangerTypes SplitRingStrapHangerType => SplitRingStrapHangerTypes.DEFAULT;

        /// <summary>
        /// The profile is built around the untransformed center, and the transform is applied only
        /// to the finished curve loops, so all offsets below are in the hanger's local frame (X
        /// across the pipe, Y along it, Z up).
        /// </summary>
        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var dimensions = HangerDimensions as SplitRingStrapHangerDimensions;

            double matWidth = dimensions.MaterialWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            // Half the MEP size is the inner ring radius; for a 1 ft size, mepSize is 0.5.
            double mepSize = dimensions.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2;
            double sidePartSize = dimensions.SidePartSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            var curves = GetProfile(center, dimensions);
            
            var curveLoop = CurveLoop.Create(curves);
            // The copy is taken before either loop is transformed, so the 180° turn happens about
            // the local X axis through center.
            var invertCurveLoop = InvertCurveLoop(curveLoop, center);
            
            curveLoop.Transform(transform);
            invertCurveLoop.Transform(transform);

            // The upper loop starts at local Y = -width/2 and extrudes +Y, while the turned copy
            // starts at +width/2 and extrudes -Y. Both therefore fill the same band of matWidth
            // centred on the center.
            XYZ extrusionDir = transform.OfVector(XYZ.BasisY);
            // Nuts sit halfway along each flange: with radius 0.5 and a side part of 0.1, they are
            // at X = ±0.55.
            XYZ leftNutPoint = center + new XYZ(-(mepSize + (sidePartSize / 2d)), 0, 0);
            XYZ rightNutPoint = center + new XYZ(mepSize + (sidePartSize / 2d), 0, 0);

            var list = new List<GeometryObject>();
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { curveLoop }, extrusionDir, matWidth));
            list.Add(GeometryCreationUtilities.CreateExtrusionGeometry(new[] { invertCurveLoop }, -extrusionDir, matWidth));
            list.Add(GetNutGeometry(leftNutPoint, dimensions, transform));
            list.Add(GetNutGeometry(rightNutPoint, dimensions, transform));
            
            return list;
        }

        /// <summary>
        /// Stacks a washer and hex nut above the flange and another below it, then unions the four
        /// pieces into one solid. Rod diameter comes from the hanger properties rather than the
        /// dimension table.
        /// </summary>
        private Solid GetNutGeometry(XYZ point, SplitRingStrapHangerDimensions dimensions, Transform transform)
        {
            double matThickness = dimensions.MaterialThickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            // The nut height is three material thicknesses.
            double boltHeight = matThickness * 3;
            double rodDiameter = Properties.Rod.Diameter;

            // The washer builder is fetched by the name "Flat Washer" from the shared manager; its
            // height depends on the rod diameter.
            var hangerWasherBuilder = Hardware.HangerWashers.Management.HangerWasherBuilderManager.GetInstance().GetHangerWasherGeometryByName("Flat Washer");
            double washerHeight = hangerWasherBuilder.GetHeight(rodDiameter);

            // Positions
            XYZ topWasherPoint = point + new XYZ(0, 0, matThickness);
            XYZ topBoltPoint = topWasherPoint + new XYZ(0, 0, washerHeight);
            // With thickness 0.02 and washer height 0.01, the top washer is at +0.02 and the top
            // nut at +0.03. The bottom washer is at -0.03 and the bottom nut at -0.09, relative to
            // the flange point.
            XYZ bottomWasherPoint = point + new XYZ(0, 0, -(matThickness + washerHeight));
            XYZ bottomBoltPoint = bottomWasherPoint + new XYZ(0, 0, -boltHeight);

            Solid topSolid = BooleanOperationsUtils.ExecuteBooleanOperation(hangerWasherBuilder.CreateGeometry(transform, topWasherPoint, rodDiameter) as Solid,
                                                                            Geometry.Utils.GeometryUtils.CreateHexNut(transform, topBoltPoint, rodDiameter, boltHeight) as Solid,
                                                                            BooleanOperationsType.Union);

            Solid bottomSolid = BooleanOperationsUtils.ExecuteBooleanOperation(hangerWasherBuilder.CreateGeometry(transform, bottomWasherPoint, rodDiameter) as Solid,
                                                                               Geometry.Utils.GeometryUtils.CreateHexNut(transform, bottomBoltPoint, rodDiameter, boltHeight) as Solid,
                                                                               BooleanOperationsType.Union);


            // Each side's washer and nut are merged first, and the two merged stacks are then
            // joined into a single solid.
            return BooleanOperationsUtils.ExecuteBooleanOperation(topSolid, bottomSolid, BooleanOperationsType.Union);
        }

        /// <summary>
        /// Returns an open-ended chain of curves, in loop order, for the upper half of the strap at
        /// local Y = -width/2.
        /// </summary>
        private List<Curve> GetProfile(XYZ center, SplitRingStrapHangerDimensions dimensions)
        {
            double mepSize = dimensions.MepSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet] / 2;
            double sidePartSize = dimensions.SidePartSize[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double matWidth = dimensions.MaterialWidth[BradeLia.Maths.Units.LengthUnits.DecimalFeet];
            double matThickness = dimensions.MaterialThickness[BradeLia.Maths.Units.LengthUnits.DecimalFeet];

            // The profile plane is shifted back by half the width so that the +Y extrusion ends
            // centred on the center.
            XYZ originTransform = center + new XYZ(0, -matWidth / 2, 0);

            XYZ p0 = originTransform + new XYZ(-mepSize, 0, 0);
            XYZ p1 = originTransform + new XYZ(0, 0, mepSize);
            XYZ p2 = originTransform + new XYZ(mepSize, 0, 0);
            XYZ p3 = p2 + new XYZ(sidePartSize, 0, 0);
            XYZ p4 = p3 + new XYZ(0, 0, matThickness);
            XYZ p5 = p4 + new XYZ(-sidePartSize, 0, 0);
            XYZ p6 = p1 + new XYZ(0, 0, matThickness);
            XYZ p7 = p0 + new XYZ(-sidePartSize, 0, 0);
            XYZ p8 = p7 + new XYZ(0, 0, matThickness);
            XYZ p9 = p8 + new XYZ(sidePartSize, 0, 0);

            // The outer arc passes through p5, p6 and p9, i.e. (r, t), (0, r+t) and (-r, t). That
            // is the inner semicircle moved up by matThickness, so the band is matThickness thick
            // measured vertically. The chain runs inner arc, right flange, outer arc, left flange
            // and closes back at p0.
            var curves = new List<Curve>
            {
                Arc.Create(p0, p2, p1),
                Line.CreateBound(p2, p3),
                Line.CreateBound(p3, p4),
                Line.CreateBound(p4, p5),
                Arc.Create(p5, p9, p6),
                Line.CreateBound(p9, p8),
                Line.CreateBound(p8, p7),
                Line.CreateBound(p7, p0)
            };

            return curves;
        }

        /// <summary>
        /// Turns every curve 180° about a line parallel to X through center. This maps (x, y, z) to
        /// (x, 2·cy − y, 2·cz − z), so the half-ring ends up below the pipe and on the opposite Y
        /// face.
        /// </summary>
        private CurveLoop InvertCurveLoop(CurveLoop curveLoop, XYZ center)
        {
            Line lineAxis = Line.CreateUnbound(center, XYZ.BasisX);
            // The axis direction is always BasisX; lineAxis only supplies that direction.
            Transform rotate180 = Transform.CreateRotationAtPoint(lineAxis.Direction, Math.PI, center);
            CurveLoop resultCurveLoop = new CurveLoop();

            foreach (Curve line in curveLoop)
            {
                Curve transformedCurve = line.CreateTransformed(rotate180);
                resultCurveLoop.Append(transformedCurve);
            }

            return resultCurveLoop;
        }

        /// <summary>
        /// Adds the given per-axis offsets to a point; each offset defaults to zero.
        /// </summary>
        internal static XYZ OffsetPoint(XYZ from, double dx = 0, double dy = 0, double dz = 0)
        {
            return from + new XYZ(dx, dy, dz);
        }
    }
}
