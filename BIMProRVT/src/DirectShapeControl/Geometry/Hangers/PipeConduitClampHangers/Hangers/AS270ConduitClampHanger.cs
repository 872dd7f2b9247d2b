/*
 * Builds the solids of a conduit clamp hanger: a bent strap extruded to MaterialWidth, the
 * geometry of the washer-styled rod base class, and a cross bolt through the strap's bottom tabs.
 * Each side of the strap profile is first built as a point list on the −X side. That list is
 * reflected across X = 0 and turned into lines and arcs by CreateClampContour. The inner and outer
 * chains run in opposite directions, so two bottom lines close them into one loop. Every size is
 * read through _AS270HangerDimensions, so UpdateDimensions must first store an
 * AS270ConduitClampHangerDimensions in HangerDimensions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DirectShapeControl.Geometry.Utils;
using GeometryUtils = DirectShapeControl.Geometry.Utils.GeometryUtils;
using DirectShapeControl.Model.Hangers.Dimensions;
using DirectShapeControl.Model.Enums;
using Autodesk.Revit.DB;
using BradeLia.Revit.VectorMath;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.Hangers.PipeConduitClampHangers.Hangers {

    [Export(typeof(PipeConduitClampHanger))]
    public class AS270ConduitClampHanger : PipeConduitClampHanger {
        public override PipeConduitClampHangerTypes ClampHangerType => PipeConduitClampHangerTypes.DEFAULT;

        /// <summary>
        /// The `as` cast yields null when HangerDimensions holds any other dimensions type, and
        /// every geometry method below dereferences the result.
        /// </summary>
        AS270ConduitClampHangerDimensions _AS270HangerDimensions
            => HangerDimensions as AS270ConduitClampHangerDimensions;

        /// <summary>
        /// Looks up the AS270 entry for the MEP size in _properties. It must run before the
        /// geometry methods, since they all read HangerDimensions through the cast above.
        /// </summary>
        public override void UpdateDimensions() {
            HangerDimensions    = AS270ConduitClampHangerDimensions
                .GetDimensionsBySize(_properties.MepSize);
        }

        /// <summary>
        /// The list keeps this order: the clamp solid, then whatever the base rod hanger returns,
        /// then the cross-bolt cylinder and bolt.
        /// </summary>
        public override IList<GeometryObject> CreateHangerGeometry(XYZ center, Transform transform) {
            var clamp           = CreateClampGeometry(center, transform);
            var result          = new List<GeometryObject> { clamp };
            result.AddRange(base.CreateHangerGeometry(center, transform));
            var crossBoltRod    = CreateCrossBoltGeometry(center, transform);
            result.AddRange(crossBoltRod);
            return result;
        }

        static List<Curve> CreateClampContour(List<XYZ> points) {
            var result          = new List<Curve> {
                Line.CreateBound(points[0], points[1]),
                Arc.Create(points[1], points[3], points[2])
            };

            for(var i = 3; i < points.Count - 4; i++) {
                try {
                    result.Add(Line.CreateBound(points[i], points[i+1]));
                } catch(Exception e) when (e is InvalidOperationException || e is Autodesk.Revit.Exceptions.ArgumentException) {
                    // If Line.CreateBound rejects a segment, that segment is dropped. Copying
                    // points[i] forward makes the next segment start where the last kept one
                    // ended, so the chain stays connected. This changes the caller's list.
                    points[i + 1] = points[i];
                }
            }

            // This arc is the reflection of the opening arc. It runs from points[Count−4] to
            // points[Count−2] through points[Count−3], the reversed copies of indices 3, 2 and 1.
            result.Add(
                Arc.Create(
                    points[points.Count - 4], 
                    points[points.Count - 2], 
                    points[points.Count - 3]
                )
            );
            result.Add(Line.CreateBound(points[points.Count - 2], points[points.Count - 1]));
            return result;
        }

        /// <summary>
        /// Negates each X, which reflects the points across the plane X = 0. Reversing the order
        /// lets the appended points continue the path down the other side instead of jumping back
        /// to its start.
        /// </summary>
        static List<XYZ> MirrorPointsYZ(List<XYZ> points) 
            => points.Select(p => new XYZ(-p.X, p.Y, p.Z)).Reverse().ToList();

        List<GeometryObject> CreateCrossBoltGeometry(XYZ center, Transform transform) {
            var dimensions      = _AS270HangerDimensions;
            var materialThick   = dimensions.MaterialThickness.Value;
            var boltHalfLength  = 0.5 * dimensions.BoltLength.Value;
            var bottomExtend    = dimensions.BottomExtension.Value;
            var boltBodyRadius  = dimensions.BoltBodyRadius.Value;

            // ComputeBottomZ gives the tab bottom, center.Z − BottomExtension − Z1. Adding half
            // the extension puts the bolt axis midway up the tabs.
            var bottomZ         = ComputeBottomZ(center) + 0.5 * bottomExtend;
            var profileCenter   = new XYZ(center.X, center.Y, bottomZ);
            // Each base point sits half the bolt length plus one material thickness from the
            // center. The cylinder length, BoltLength + 2·thickness, therefore spans through both
            // tabs.
            var leftBasePoint   = profileCenter - XYZ.BasisX * (boltHalfLength + materialThick);
            var rightBasePoint  = profileCenter + XYZ.BasisX * (boltHalfLength + materialThick);
            var boltScaleZ      = dimensions.CrossBolt.Value / Static.Constants.Geometry.Clevis.BOLT_SCALE;
            // Because the product is transform * rotationZ, the rotation built at rightBasePoint
            // from BasisZ and BasisX applies first, in local space, and the hanger placement
            // applies after it.
            var rotationZ = GeometryUtils.GetRotationTransformByTwoVectorsAtPoint(XYZ.BasisZ, XYZ.BasisX, rightBasePoint);
            var boltTransform   = transform * rotationZ;

            return new List<GeometryObject> {
                GeometryUtils.CreateCylinder(leftBasePoint, XYZ.BasisX, 2 * boltHalfLength + 2 * materialThick, boltBodyRadius, transform),
                GeometryUtils.CreateBolt(boltTransform, rightBasePoint, boltScaleZ)
            };
        } 

        /// <summary>
        /// The inner chain runs left-bottom → right-bottom and the outer chain right-bottom →
        /// left-bottom. The line p2→p3 closes the right tab bottom and p4→p1 closes the left one,
        /// which gives CurveLoop.Create one contiguous closed loop.
        /// </summary>
        GeometryObject CreateClampGeometry(XYZ center, Transform transform) {
            var innerContour    = CreateHangerInnerContour(center);
            var outerContour    = CreateHangerOuterContour(center);
            var contour         = new List<Curve>(innerContour);
            var p1              = innerContour.First().GetEndPoint(0);
            var p2              = innerContour.Last() .GetEndPoint(1);
            var p3              = outerContour.First().GetEndPoint(0);
            var p4              = outerContour.Last() .GetEndPoint(1);
            contour
                .Add(Line.CreateBound(p2, p3));
            contour
                .AddRange(outerContour);
            contour
                .Add(Line.CreateBound(p4, p1));

            var loop  = CurveLoop.Create(contour);
            loop.Transform(transform);
            // The profile lies in the plane Y = center.Y − MaterialWidth/2. Extruding by
            // MaterialWidth along the transformed Y therefore centers the strap on center's Y.
            var extrusionDirection = transform.OfVector(XYZ.BasisY);

            return GeometryCreationUtilities.CreateExtrusionGeometry(
                new[] { loop },
                extrusionDirection,
                _AS270HangerDimensions.MaterialWidth.Value
            );
        }

        List<Curve> CreateHangerInnerContour(XYZ center) {
            var as270Dimensions = _AS270HangerDimensions;
            var pipeRadius      = 0.5 * as270Dimensions.MepSize.Value;
            var halfBoltLength  = 0.5 * as270Dimensions.BoltLength.Value;
            // Z1 is the height at which the vertical line x = −halfBoltLength meets the pipe
            // circle. For example, r = 2 and half bolt 1.2 give Z1 = √(4 − 1.44) = 1.6. BoltLength
            // must not exceed MepSize, or the root is NaN.
            var _Z1             = Math.Sqrt(pipeRadius * pipeRadius - halfBoltLength * halfBoltLength);
            var _Z              = as270Dimensions.RodTakeOut.Value + as270Dimensions.RodExtensionBelow.Value - pipeRadius;
            // The −pipeRadius in _Z cancels here, so diametrZ equals RodTakeOut +
            // RodExtensionBelow above the center.
            var diametrZ        = pipeRadius + _Z;
            // Half the TopExtension less one thickness places the inner face of the header.
            var headerLength    = 0.5 * as270Dimensions.TopExtension.Value - as270Dimensions.MaterialThickness.Value;

            var profileCenter   = center - 0.5 * XYZ.BasisY * as270Dimensions.MaterialWidth.Value;
            var innerArcTopLeft = new XYZ(-halfBoltLength + profileCenter.X, profileCenter.Y, _Z1 + profileCenter.Z);
            // The points are, in order: tab bottom, the point where the tab meets the circle, the
            // leftmost point of the circle (the arc's middle), the arc top, and the header top.
            // The arc roles depend on indices 1–3 staying in place.
            var profile         = new List<XYZ> {
                new(-halfBoltLength + profileCenter.X, profileCenter.Y, ComputeBottomZ(profileCenter)),
                new(-halfBoltLength + profileCenter.X, profileCenter.Y, profileCenter.Z - _Z1),
                new(-pipeRadius     + profileCenter.X, profileCenter.Y, profileCenter.Z),
                innerArcTopLeft,
                new(-headerLength   + profileCenter.X, profileCenter.Y, profileCenter.Z + diametrZ)
            };
            // The header top point is returned and the header bottom point comes back through the
            // out parameter. Either one is inserted only if it differs from the point before it,
            // so no zero-length segment is produced. Index 4 keeps the arc triple at 1–3
            // unchanged.
            var innerHeaderTopLeft  = ComputeInnerBottomHeaderPoint(profileCenter, innerArcTopLeft, out var innerHeaderBotLeft);
            var isLastInner         = innerArcTopLeft;
            if(!innerHeaderBotLeft.IsAlmostEqualTo(innerArcTopLeft)) {
                profile.Insert(4, innerHeaderBotLeft);
                isLastInner = innerHeaderBotLeft;
            }

            if(!innerHeaderTopLeft.IsAlmostEqualTo(isLastInner)) {
                profile.Insert(profile.Count - 1, innerHeaderTopLeft);
            }

            // After the reflected half is appended, the chain runs from the left tab bottom, over
            // the top, to the right tab bottom.
            profile.AddRange(MirrorPointsYZ(profile));
            return CreateClampContour(profile);
        }

        List<Curve> CreateHangerOuterContour(XYZ center) {
            var as270Dimensions = _AS270HangerDimensions;
            var profileCenter   = center - 0.5 * XYZ.BasisY * as270Dimensions.MaterialWidth.Value;
            var pipeRadius      = 0.5 * as270Dimensions.MepSize.Value;
            var materialThick   = as270Dimensions.MaterialThickness.Value;
            // The outer profile widens the radius and the half bolt length by one thickness each.
            // It has its own Z1, which is the same value ComputeBottomZ uses.
            var outerPipeRadius = pipeRadius + materialThick;
            var halfBoltLength  = 0.5 * as270Dimensions.BoltLength.Value + materialThick;
            var _Z1             = Math.Sqrt(outerPipeRadius * outerPipeRadius - halfBoltLength * halfBoltLength);
            var _Z              = as270Dimensions.RodTakeOut.Value + as270Dimensions.RodExtensionBelow.Value - pipeRadius;
            // This equals RodTakeOut + RodExtensionBelow + thickness, one thickness above the
            // inner top.
            var rodLength       = pipeRadius + _Z + materialThick;
            var transverseX     = profileCenter.X - halfBoltLength;
            var botZ            = ComputeBottomZ(profileCenter);
            // There are six points per side: tab bottom, the point where the tab meets the circle,
            // the leftmost point of the circle, the arc top, the header bottom at −TopExtension/2,
            // and the top corner.
            var profile = new List<XYZ> {
                new (transverseX, profileCenter.Y, botZ),
                new (transverseX, profileCenter.Y, profileCenter.Z - _Z1),
                new (profileCenter.X - outerPipeRadius, profileCenter.Y, profileCenter.Z),
                GetOuterArcTopLeftPoint(profileCenter),
                GetOuterHeaderBotLeftPoint(profileCenter),
                new (profileCenter.X - 0.5 * as270Dimensions.TopExtension.Value, profileCenter.Y, profileCenter.Z + rodLength)
            };
            profile.AddRange(MirrorPointsYZ(profile));
            // Reversing the list makes the outer chain start at the right tab bottom, opposite to
            // the inner chain, as CreateClampGeometry needs to close the loop.
            profile.Reverse();
            return CreateClampContour(profile);
        }

        XYZ GetOuterArcTopLeftPoint(XYZ profileCenter) {
            var as270Dimensions = _AS270HangerDimensions;
            var pipeRadius      = 0.5 * as270Dimensions.MepSize.Value;
            var materialThick   = as270Dimensions.MaterialThickness.Value;
            var outerPipeRadius = pipeRadius + materialThick;
            var halfBoltLength  = 0.5 * as270Dimensions.BoltLength.Value + materialThick;
            var _Z1             = Math.Sqrt(outerPipeRadius * outerPipeRadius - halfBoltLength * halfBoltLength);
            return new XYZ(profileCenter.X - halfBoltLength, profileCenter.Y, profileCenter.Z + _Z1);
        }

        XYZ GetOuterHeaderBotLeftPoint(XYZ profileCenter) {
            var as270Dimensions = _AS270HangerDimensions;
            // This Z includes profileCenter.Z, like the parallel branch of
            // ComputeInnerBottomHeaderPoint.
            return new(
                profileCenter.X - 0.5 * as270Dimensions.TopExtension.Value,
                profileCenter.Y,
                profileCenter.Z + as270Dimensions.RodTakeOut.Value + as270Dimensions.RodExtensionBelow.Value - as270Dimensions.HeaderHeight.Value
            );
        }

        /// <summary>
        /// Finds the two inner header points that face the outer slanted edge from the outer header
        /// bottom to the outer arc top. The return value is where that edge, shifted by one
        /// thickness, meets x = −TopExtension/2 + thickness. The out value is where the shifted
        /// edge meets the vertical line through innerArcTopPoint.
        /// </summary>
        XYZ ComputeInnerBottomHeaderPoint(XYZ profileCenter, XYZ innerArcTopPoint, out XYZ innerThicknessPoint) {
            var as270Dimensions = _AS270HangerDimensions;
            var outerHeaderBotLeft  = GetOuterHeaderBotLeftPoint(profileCenter);
            var outerArcTopLeft     = GetOuterArcTopLeftPoint(profileCenter);
            var direction           = outerArcTopLeft - outerHeaderBotLeft;
            // When the outer edge is vertical, no offset line can be intersected. The outer header
            // bottom point is reused and the out point is taken as its midpoint with the inner arc
            // top.
            if(XYZ.BasisZ.IsParallelTo(direction)) {
                var botZ    = profileCenter.Z + as270Dimensions.RodTakeOut.Value + as270Dimensions.RodExtensionBelow.Value - as270Dimensions.HeaderHeight.Value;
                var p       = new XYZ(profileCenter.X - 0.5 * as270Dimensions.TopExtension.Value, profileCenter.Y, botZ);
                innerThicknessPoint = 0.5 * (p + innerArcTopPoint);
                return p;
            }

            var thick           = as270Dimensions.MaterialThickness.Value;
            var x               = profileCenter.X - 0.5 * as270Dimensions.TopExtension.Value + thick;
            // The cross product with BasisY gives a normal in the XZ plane. Scaled to thickness,
            // it shifts the outer edge onto the inner face.
            var frontNormal     = direction.CrossProduct(XYZ.BasisY).Normalize() * thick;
            var outerFrontLine  = Line.CreateUnbound(outerHeaderBotLeft + frontNormal, direction);
            var target          = Line.CreateUnbound(new XYZ(x, profileCenter.Y, profileCenter.Z), XYZ.BasisZ);
            // Only the first result of each intersection is read. Unbound lines in the same plane
            // that are not parallel meet once.
            outerFrontLine.Intersect(target, out var frontLineIntersections);

            var innerBackLine   = Line.CreateUnbound(innerArcTopPoint, XYZ.BasisZ);
            outerFrontLine.Intersect(innerBackLine, out var backLineIntersection);
            innerThicknessPoint = backLineIntersection[0].XYZPoint;
            return frontLineIntersections[0].XYZPoint;
        }

        /// <summary>
        /// Both contours use this bottom, so the inner and outer tabs end flush. For example, r =
        /// 2, t = 0.25 and BoltLength 2.4 give R = 2.25 and h = 1.45, so Z1 = √2.96 ≈ 1.72. With
        /// BottomExtension 0.5 the bottom is Z − 2.22.
        /// </summary>
        double ComputeBottomZ(XYZ profileCenter) {
            var as270Dimensions = _AS270HangerDimensions;
            var pipeRadius      = 0.5 * as270Dimensions.MepSize.Value;
            var materialThick   = as270Dimensions.MaterialThickness.Value;
            var outerPipeRadius = pipeRadius + materialThick;
            var halfBoltLength  = 0.5 * as270Dimensions.BoltLength.Value + materialThick;
            var _Z1             = Math.Sqrt(outerPipeRadius * outerPipeRadius - halfBoltLength * halfBoltLength);
            return profileCenter.Z - (as270Dimensions.BottomExtension.Value + _Z1);
        }
    }
}
