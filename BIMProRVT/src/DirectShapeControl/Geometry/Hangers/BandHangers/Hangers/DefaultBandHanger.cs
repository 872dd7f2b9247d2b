/*
 * Builds the sheet-metal body of a band hanger as three solids, each extruded MaterialWidth along
 * the transformed Y axis. The first is a lower half ring, one MaterialThickness thick, wrapped
 * under the MEP. The other two are straight legs that rise from the ring's ends to flat top
 * flanges stacked on top of each other. Points are laid out in the local XZ plane around the
 * center, joined into loops, transformed and then extruded. The static builder is shared with the
 * adjustable swivel ring hanger, which passes its own center-to-top distance; the instance
 * override passes dimension B.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Hangers.Dimensions.Base;

namespace DirectShapeControl.Geometry.Hangers.BandHangers.Hangers
{
    [Export(typeof(BandHanger))]
    public class DefaultBandHanger : BandHanger
    {
        public override BandHangerTypes BandHangerType => BandHangerTypes.DEFAULT;


        private BandHangerDimensions BandHangerDimensions => HangerDimensions as BandHangerDimensions;



        public static IList<GeometryObject> CreateBandHangerBodyGeometry(
            XYZ center, Transform transform, MonoRodHangerDimensions hangerDimensions,
            double distanceBetweenCenterAndTop, double topExtensionOffset)
        {
            var materialWidth = hangerDimensions.MaterialWidth.Value;
            var materialThickness = hangerDimensions.MaterialThickness.Value;
            var halfMepDiameter = 0.5 * hangerDimensions.MepSize.Value;
            // The inner ring radius follows the MEP and the outer radius is one thickness larger.
            // For example, MepSize 4 and thickness 0.25 give radii 2 and 2.25.
            var innerRadius = halfMepDiameter + materialThickness;
            var a = distanceBetweenCenterAndTop;
            // b is both the underside of the right flange and the top of the left flange, so the
            // two flanges stack one thickness apart.
            var b = a - materialThickness;
            var topExtension = hangerDimensions.TopExtension.Value;



            // Shifting back by half the width centers the +Y extrusion on the hanger center.
            var p0 = new XYZ(center.X, center.Y - 0.5 * materialWidth, center.Z);
            // p1–p2 is the right leg's flange at height a, starting topExtensionOffset left of
            // center. p3, p4 and p5 lie on the outer radius at the right, bottom and left.
            var p1 = new XYZ(p0.X - topExtensionOffset, p0.Y, p0.Z + a);
            var p2 = new XYZ(p1.X + topExtension, p1.Y, p1.Z);
            var p3 = new XYZ(p0.X + innerRadius, p0.Y, p0.Z);
            var p4 = new XYZ(p0.X, p0.Y, p0.Z - innerRadius);
            var p5 = new XYZ(p0.X - innerRadius, p0.Y, p0.Z);


            // p6–p7 mirrors p1–p2 about the center X, one thickness lower. p9, p10 and p11 lie on
            // the inner radius.
            var p6 = new XYZ(p0.X - (topExtension - topExtensionOffset), p0.Y, p0.Z + b);
            var p7 = new XYZ(p6.X + topExtension, p6.Y, p6.Z);
            var p8 = new XYZ(p7.X, p7.Y, p7.Z - materialThickness);
            var p9 = new XYZ(p0.X - halfMepDiameter, p0.Y, p0.Z);
            var p10 = new XYZ(p0.X, p0.Y, p0.Z - halfMepDiameter);
            var p11 = new XYZ(p0.X + halfMepDiameter, p0.Y, p0.Z);
            var p12 = new XYZ(p1.X, p1.Y, p1.Z - materialThickness);

            // These calls find where each leg's outer and inner faces meet its flange: the right
            // leg runs from p11/p3 to p2, and the left leg from p9/p5 to p6.
            ComputeThicknessPoints(p11, p3, p2, materialThickness, out XYZ p13, out XYZ p14);
            ComputeThicknessPoints(p9, p5, p6, materialThickness, out XYZ p15, out XYZ p16);

            
            // Each loop repeats its first point so that the last segment closes it.
            var profilePoints1 = new List<XYZ> {
                p5,p16, p6, p7, p8, p15, p9, p5
                
            };
            var profilePoints2 = new List<XYZ>
            {
                p1,
                p2,
                p14,
                p3,
                p11,
                p13,
                p12,
                p1
            };

            // Two arcs joined by straight end segments, each one thickness long, close the half
            // ring.
            var backProfileCurves = new List<Curve>();
            backProfileCurves.Add(Arc.Create(p9, p11,p10));
            backProfileCurves.Add(Line.CreateBound(p11,p3));
            backProfileCurves.Add(Arc.Create(p3,p5,p4));
            backProfileCurves.Add(Line.CreateBound(p5,p9));
            
            var profile1 = CreateProfileCurveLoop(profilePoints1, transform);
            var profile2 = CreateProfileCurveLoop(profilePoints2, transform);
            var backProfile = CurveLoop.Create(backProfileCurves);
            backProfile.Transform(transform);
            // The direction is transformed like the profiles so the extrusion stays in their
            // frame.
            var direction = transform.OfVector(XYZ.BasisY);
            var backSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { profile1 }, direction, materialWidth);
            var frontSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new CurveLoop[] { profile2 }, direction, materialWidth);
            var innerPlate = GeometryCreationUtilities.CreateExtrusionGeometry(new[] { backProfile }, direction, materialWidth);


            return new List<GeometryObject>
            {
                backSolid , innerPlate, frontSolid
            };
        }


        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            var result = new List<GeometryObject>(CreateBandHangerBodyGeometry(center, transform,
                BandHangerDimensions, BandHangerDimensions.B.Value, BandHangerDimensions.TopExtensionOffset));
            result.AddRange(base.CreateHangerGeometry(center, transform));
            return result;
        }


        /// <summary>
        /// Finds outerThicknessPoint so that the line from topExtPoint to it passes exactly
        /// materialThickness from innerArcPoint. Then finds innerThicknessPoint, where the parallel
        /// line through innerArcPoint meets the flange underside.
        /// </summary>
        private static void ComputeThicknessPoints(
            XYZ innerArcPoint, XYZ outerArcPoint, XYZ topExtPoint,
            double materialThickness, out XYZ innerThicknessPoint, out XYZ outerThicknessPoint)
        {
            var a = topExtPoint.DistanceTo(innerArcPoint);
            // In a right triangle with hypotenuse a and opposite side materialThickness, sin α =
            // t/a, and the sign picks the rotation side toward outerArcPoint. For example, a = 5
            // and t = 0.3 give sin α = 0.06 and a leg length a·cos α ≈ 4.991.
            var sinAlpha = materialThickness / a * System.Math.Sign(outerArcPoint.X - topExtPoint.X);
            var cosAlpha = System.Math.Sqrt(1 - sinAlpha * sinAlpha);
            var topExtVector = (innerArcPoint - topExtPoint).Normalize();
            // Rotates the unit vector toward innerArcPoint by α in the XZ plane.
            var x = topExtVector.X * cosAlpha - topExtVector.Z * sinAlpha;
            var z = topExtVector.X * sinAlpha + topExtVector.Z * cosAlpha;
            var newDistance = a * cosAlpha;
            outerThicknessPoint = topExtPoint + new XYZ(x, 0, z) * newDistance;

            // The flange underside is modelled as an unbound X-direction line one thickness below
            // topExtPoint.
            var height = topExtPoint.Z - materialThickness;
            var planeProjection = Line.CreateUnbound(
                new XYZ(topExtPoint.X, topExtPoint.Y, height),
                XYZ.BasisX);
            var innerLine = Line.CreateUnbound(innerArcPoint, topExtPoint - outerThicknessPoint);
            innerLine.Intersect(planeProjection, out IntersectionResultArray results);
            innerThicknessPoint = results[0].XYZPoint;
        }


        /// <summary>
        /// Consecutive points are joined by lines, and the transform is applied only after the loop
        /// is built, so the points stay local.
        /// </summary>
        private static CurveLoop CreateProfileCurveLoop(List<XYZ> points, Transform transform)
        {
            var curves = new List<Curve>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                try
                {
                    curves.Add(Line.CreateBound(points[i], points[i + 1]));
                }
                catch (System.Exception)
                {
                    // When Line.CreateBound rejects a segment, for example between coincident
                    // points, the segment is dropped and the next one starts from the current
                    // point, which keeps the loop connected. This also overwrites an entry in the
                    // caller's list.
                    points[i+1] = points[i];
                }
               
            }
            var profile = CurveLoop.Create(curves);
            profile.Transform(transform);
            return profile;
        }
    }
}
