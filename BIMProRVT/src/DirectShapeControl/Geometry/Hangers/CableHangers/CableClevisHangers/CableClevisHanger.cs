/*
 * Models a cable clevis hanger as three Revit solids built around one center: a cross bolt
 * cylinder along X, a U-shaped footer strap extruded BottomMaterialWidth along Y, and a header
 * strap extruded MaterialWidth along Y. Every dimension comes from a lookup by Properties.MepSize
 * that is cached until the size changes. Each part, and the wire start point the builder uses, is
 * lifted by half of the inner height (C - B) * 2 minus MepSize, so all pieces move together with
 * the MEP size. Profiles are drawn in local XZ coordinates and then transformed before extrusion.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Enums;
using DirectShapeModel.Hangers.Settings.Cable;
using DirectShapeControl.Geometry.Hangers.Base.Hangers;
using static DirectShapeControl.Static.Constants;

namespace DirectShapeControl.Geometry.Hangers.CableHangers.CableClevisHangers
{
    public abstract class CableClevisHanger : CableHanger
    {
        public abstract ClevisHangerTypes Type { get; }

        /// <summary>
        /// Caches the last lookup and the MepSize it was made for; both are replaced together in
        /// ClevisDimensions.
        /// </summary>
        private ClevisHangerDimensions _clevisDimensions;
        private double? _clevisDimensionsSize;

        /// <summary>
        /// Public so the builder can size strut locks; reading it goes through the cached dimension
        /// lookup.
        /// </summary>
        public double MaterialThickness => ClevisDimensions.MaterialThickness.Value;

        public CableClevisHangerSettings Properties { get; set; }

        /// <summary>
        /// Shorthands over the cached dimension values; every read goes through ClevisDimensions
        /// and may trigger a new lookup.
        /// </summary>
        private double B => ClevisDimensions.B.Value;
        private double C => ClevisDimensions.C.Value;
        private double D => ClevisDimensions.D.Value;
        private double E => ClevisDimensions.E.Value;
        private double BottomMaterialThickness => ClevisDimensions.BottomMaterialThickness.Value;
        private double BottomMaterialWidth => ClevisDimensions.BottomMaterialWidth.Value;
        private double CrossBolt => ClevisDimensions.CrossBolt.Value;
        private double MaterialWidth => ClevisDimensions.MaterialWidth.Value;
        private double Overlap => ClevisDimensions.Overlap.Value;
        private double TopExtension => ClevisDimensions.TopExtension.Value;

        /// <summary>
        /// Dimensions are looked up by Properties.MepSize and cached for that size, so Properties must be
        /// set before any dimension is read; a different MepSize triggers a new lookup.
        /// </summary>
        private ClevisHangerDimensions ClevisDimensions
        {
            get
            {
                // The size check is an exact double comparison, so any change in MepSize, however
                // small, refetches.
                if (_clevisDimensions == null || _clevisDimensionsSize != Properties.MepSize)
                {
                    _clevisDimensions = ClevisHangerDimensions.GetDimensionsBySize(Properties.MepSize);
                    _clevisDimensionsSize = Properties.MepSize;
                }
                return _clevisDimensions;
            }
        }

        /// <summary>
        /// Gets the point the cable wire starts from for the given center.
        /// Should be the same as the one used for the hanger's creation.
        /// </summary>
        public XYZ GetWireCenter(XYZ center)
        {
            // The inner clevis height (C - B) * 2 minus the MEP size is the slack inside the
            // clevis; half of it lifts the point so small GalriNix and large ones share one reference.
            // For example C=3, B=1, MepSize=2 gives offset 2, so the wire starts at B + 1 above
            // center.
            var wireStartOffsetZ = (ClevisDimensions.C - ClevisDimensions.B).Value * 2 - Properties.MepSize;
            // When MepSize equals the inner height, the offset is zero and the point is exactly B
            // above center; a larger MepSize pulls it below that.
            return center + XYZ.BasisZ.Multiply(B + wireStartOffsetZ / 2);
        }

        /// <summary>
        /// Parts are returned in the order bolt, footer, header.
        /// </summary>
        public IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform)
        {
            return new List<GeometryObject>
            {
                createCrossBolt(transform, center),
                createClevisFooter(transform, center),
                createClevisHeader(transform, center),
            };
        }

        protected virtual GeometryObject createCrossBolt(Transform transform, XYZ center)
        {
            // The inner height is twice C - B, and the outer height adds two material and two
            // bottom thicknesses; for example, C=3, B=1 and both thicknesses 0.25 give 4 and 5.
            var clevisInnerH = (C - B) * 2;
            var clevisOuterH = clevisInnerH + MaterialThickness * 2 + BottomMaterialThickness * 2;
            var crossBoltL = CrossBolt / Static.Constants.Geometry.Clevis.BOLT_SCALE;
            // The bolt sticks out crossBoltL beyond the outer clevis on each side.
            var crossBoltH = clevisOuterH + crossBoltL * 2;
            var boltM = crossBoltH / 2;
            var boltR = CrossBolt / 2;

            var offsetZ = (E - D - boltR);

            var mepOffsetZ = clevisInnerH - Properties.MepSize;
            // This uses the same half-slack term as GetWireCenter, so the bolt follows the wire
            // point as MepSize changes.
            center += XYZ.BasisZ.Multiply(offsetZ + mepOffsetZ / 2);

            // Starting half the bolt length to the left centers the cylinder on the shifted center
            // in X.
            return GeometryUtils.CreateCylinder(center - XYZ.BasisX.Multiply(boltM), XYZ.BasisX, crossBoltH, boltR, transform);
        }

        protected GeometryObject createClevisFooter(Transform transform, XYZ center)
        {
            //inner
            var clevisWireHeight = (C - B) * 2;
            // The outer footer width adds one bottom thickness on each side of the inner height.
            var clevisH = clevisWireHeight + BottomMaterialThickness * 2;

            var boltR = CrossBolt / 2;
            var footerTopOffsetZ = E - D - boltR + Overlap / 2;

            var mepOffsetZ = clevisWireHeight - Properties.MepSize;
            // Shifting back half of BottomMaterialWidth in Y centers the later +Y extrusion on the
            // given point; Z rises by the top offset plus half the MEP slack.
            center -= XYZ.BasisY.Multiply(BottomMaterialWidth / 2) - XYZ.BasisZ.Multiply(footerTopOffsetZ + mepOffsetZ / 2);

            //bottom
            var footerMiddleOffsetZ = -(Overlap / 2) + boltR + D + B - E;

            // This is half of the amount by which clevisH exceeds TopExtension, and it is used as
            // the X run of the slope.
            var footerTopExtension = (clevisH - TopExtension) / 2;
            var pt1 = center;
            var v = (pt1 + XYZ.BasisX.Multiply(footerTopExtension) + XYZ.BasisZ.Multiply(footerMiddleOffsetZ) - pt1).Normalize();
            var angle = XYZ.BasisX.AngleTo(v);
            // pt2 lies one material thickness t away from pt1 across the slope: Z drops t /
            // cos(angle), and v is scaled so its X part equals t. With a flat slope (angle 0), pt2
            // = pt1 + (t, 0, -t), so footerBotOffsetZ is t.
            var offsetZ = MaterialThickness / Math.Cos(angle);
            var offsetX = MaterialThickness / v.X;
            v = v.Multiply(offsetX);
            var pt2 = pt1 - XYZ.BasisZ.Multiply(offsetZ) + v;

            var footerBotOffsetZ = center.Z - pt2.Z;

            //outer
            var bottomMaterialPt0 = center - XYZ.BasisX.Multiply(clevisH / 2) - XYZ.BasisZ.Multiply(footerBotOffsetZ);
            // The outline traces an outer semicircle of radius clevisH / 2 and an inner one of
            // radius clevisWireHeight / 2 about the same X, so the U wall is
            // BottomMaterialThickness wide; straight legs run between the two offset heights.
            var bottomMaterialPt1 = bottomMaterialPt0 - XYZ.BasisZ.Multiply(footerTopOffsetZ - footerBotOffsetZ);
            var bottomMaterialPt2 = bottomMaterialPt1 + XYZ.BasisX.Multiply(clevisH / 2) - XYZ.BasisZ.Multiply(clevisH / 2);
            var bottomMaterialPt3 = bottomMaterialPt2 + XYZ.BasisX.Multiply(clevisH / 2) + XYZ.BasisZ.Multiply(clevisH / 2);
            var bottomMaterialPt4 = bottomMaterialPt3 + XYZ.BasisZ.Multiply(footerTopOffsetZ - footerBotOffsetZ);
            var bottomMaterialPt5 = bottomMaterialPt4 - XYZ.BasisX.Multiply(BottomMaterialThickness);
            var bottomMaterialPt6 = bottomMaterialPt5 - XYZ.BasisZ.Multiply(footerTopOffsetZ - footerBotOffsetZ);
            var bottomMaterialPt7 = bottomMaterialPt6 - XYZ.BasisX.Multiply(clevisWireHeight / 2) - XYZ.BasisZ.Multiply(clevisWireHeight / 2);
            var bottomMaterialPt8 = bottomMaterialPt7 - XYZ.BasisX.Multiply(clevisWireHeight / 2) + XYZ.BasisZ.Multiply(clevisWireHeight / 2);
            var bottomMaterialPt9 = bottomMaterialPt8 + XYZ.BasisZ.Multiply(footerTopOffsetZ - footerBotOffsetZ);

            // Arc.Create takes the two ends and then a point on the arc, so Pt2 and Pt7 are the
            // lowest points of the outer and inner semicircles.
            var curveLoop = CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(bottomMaterialPt0, bottomMaterialPt1),
                Arc.Create(bottomMaterialPt1, bottomMaterialPt3, bottomMaterialPt2),
                Line.CreateBound(bottomMaterialPt3, bottomMaterialPt4),
                Line.CreateBound(bottomMaterialPt4, bottomMaterialPt5),
                Line.CreateBound(bottomMaterialPt5, bottomMaterialPt6),
                Arc.Create(bottomMaterialPt6, bottomMaterialPt8, bottomMaterialPt7),
                Line.CreateBound(bottomMaterialPt8, bottomMaterialPt9),
                Line.CreateBound(bottomMaterialPt9, bottomMaterialPt0)
            });

            // The loop is moved into model coordinates before extruding, so the extrusion
            // direction must be the transformed Y as well.
            curveLoop.Transform(transform);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, transform.OfVector(XYZ.BasisY), BottomMaterialWidth);
        }

        protected virtual GeometryObject createClevisHeader(Transform transform, XYZ center)
        {
            //outer
            var clevisWireHeight = (C - B) * 2;
            var clevisH = clevisWireHeight + BottomMaterialThickness * 2;

            var boltR = CrossBolt / 2;
            // Unlike the footer, no half overlap is added here, and the center later drops by half
            // of Overlap, so the header sits Overlap lower than the footer.
            var footerTopOffsetZ = E - D - boltR;
            var footerLMiddleOffsetZ = -(Overlap / 2) + boltR + D + B - E;
            // The right slope mirrors the left, which lets the right inner points reuse the
            // left-side scales below.
            var footerRMiddleOffsetZ = footerLMiddleOffsetZ;

            var footerTopExtension = (clevisH - TopExtension) / 2;

            var mepOffsetZ = clevisWireHeight - Properties.MepSize;
            // Centered in Y over MaterialWidth, the same way as the footer.
            center -= XYZ.BasisY.Multiply(MaterialWidth / 2) - XYZ.BasisZ.Multiply((footerTopOffsetZ - Overlap / 2) + mepOffsetZ / 2);

            // The outer points sit MaterialThickness outside clevisH / 2 and the inner Pt6 and
            // Pt11 sit at clevisH / 2, so the header wraps just outside the footer's outer width.
            var headTopMaterialPt0 = center - XYZ.BasisX.Multiply(clevisH / 2 + MaterialThickness);
            var headTopMaterialPt1 = headTopMaterialPt0 + XYZ.BasisZ.Multiply(Overlap);
            var headTopMaterialPt2 = headTopMaterialPt1 + XYZ.BasisX.Multiply(footerTopExtension) + XYZ.BasisZ.Multiply(footerLMiddleOffsetZ);
            var headTopMaterialPt3 = center + XYZ.BasisX.Multiply(clevisH / 2 + MaterialThickness);
            var headTopMaterialPt4 = headTopMaterialPt3 + XYZ.BasisZ.Multiply(Overlap);
            var headTopMaterialPt5 = headTopMaterialPt4 - XYZ.BasisX.Multiply(footerTopExtension) + XYZ.BasisZ.Multiply(footerRMiddleOffsetZ);
            var headTopMaterialPt6 = center - XYZ.BasisX.Multiply(clevisH / 2);

            var v12 = (headTopMaterialPt2 - headTopMaterialPt1).Normalize();
            var angle12 = XYZ.BasisX.AngleTo(v12);
            var offsetZ12 = MaterialThickness / Math.Cos(angle12);
            var offsetX12 = MaterialThickness / v12.X;
            v12 = v12.Multiply(offsetX12);
            // Pt7 is the inner counterpart of Pt1, built the same way as the footer's pt2.
            var headTopMaterialPt7 = headTopMaterialPt1 - XYZ.BasisZ.Multiply(offsetZ12) + v12;

            var v23 = (headTopMaterialPt1 - headTopMaterialPt2).Normalize();
            var angle23 = Math.PI / 2 - angle12;
            var offsetZ23 = MaterialThickness / Math.Cos(angle23);
            var offsetX23 = MaterialThickness / v23.Z;
            v23 = v23.Multiply(offsetX23);
            // Pt8 is the inner counterpart of Pt2, stepped in X and back along the slope using the
            // complementary angle.
            var headTopMaterialPt8 = headTopMaterialPt2 + XYZ.BasisX.Multiply(offsetZ23) - v23;
            var headTopMaterialPt11 = center + XYZ.BasisX.Multiply(clevisH / 2);

            var v45 = (headTopMaterialPt5 - headTopMaterialPt4).Normalize();
            v45 = v45.Multiply(offsetX12);
            // Pt9 and Pt10 mirror Pt7 and Pt8 on the right, reusing the left-side scales because
            // both slopes share the same offsets.
            var headTopMaterialPt9 = headTopMaterialPt4 - XYZ.BasisZ.Multiply(offsetZ12) + v45;

            var v54 = (headTopMaterialPt4 - headTopMaterialPt5).Normalize();
            v54 = v54.Multiply(offsetX23);
            var headTopMaterialPt10 = headTopMaterialPt5 - XYZ.BasisX.Multiply(offsetZ23) - v54;

            // The loop runs up the left outer edge, across the top from Pt2 to Pt5, and down the
            // right outer edge, then in to Pt11 and back along the inner edge to Pt6 and Pt0.
            var curveLoop = CurveLoop.Create(new List<Curve>
            {
                Line.CreateBound(headTopMaterialPt0, headTopMaterialPt1),
                Line.CreateBound(headTopMaterialPt1, headTopMaterialPt2),
                Line.CreateBound(headTopMaterialPt2, headTopMaterialPt5),
                Line.CreateBound(headTopMaterialPt5, headTopMaterialPt4),
                Line.CreateBound(headTopMaterialPt4, headTopMaterialPt3),
                Line.CreateBound(headTopMaterialPt3, headTopMaterialPt11),
                Line.CreateBound(headTopMaterialPt11, headTopMaterialPt9),
                Line.CreateBound(headTopMaterialPt9, headTopMaterialPt10),
                Line.CreateBound(headTopMaterialPt10, headTopMaterialPt8),
                Line.CreateBound(headTopMaterialPt8, headTopMaterialPt7),
                Line.CreateBound(headTopMaterialPt7, headTopMaterialPt6),
                Line.CreateBound(headTopMaterialPt6, headTopMaterialPt0)
            });

            curveLoop.Transform(transform);

            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { curveLoop }, transform.OfVector(XYZ.BasisY), MaterialWidth);
        }
    }
}
