/*
 * Builds the solids for the parts of a pipe clamp: U-bolt, jaw, bracket, lock, hook lock, cushion,
 * strap and bolt. Each is a separate static method that turns pipe and clamp sizes into geometry.
 * The methods share one local frame: the pipe axis runs along Y through the origin, ring arcs lie
 * in the XZ plane, and clamp depth is centred on Y = 0. Most methods chain lines and arcs end to
 * start into a closed CurveLoop, then extrude or sweep it with GeometryCreationUtilities. No state
 * is shared beyond the constants, so the methods can be called in any order.
 */
using Autodesk.Revit.DB;
using static DirectShapeControl.Static.Constants.Geometry;
using DirectShapeControl.Geometry.Utils;

using System;
using System.Collections.Generic;
using System.Linq;

using BradeLia.Maths;

using Line = Autodesk.Revit.DB.Line;
using Transform = Autodesk.Revit.DB.Transform;
using XYZ = Autodesk.Revit.DB.XYZ;
using Plane = Autodesk.Revit.DB.Plane;

namespace DirectShapeControl.Geometry.Clamps.PipeClamps
{
    internal static class ClampGeometryUtils
    {
        /// <summary>
        /// Cushion extrusions are this much deeper than the clamp. With clampDepth 0.2 the cushion
        /// spans 0.24, reaching 0.02 past each face.
        /// </summary>
        private const double CushionDepthMultiplier = 1.2;
        /// <summary>
        /// End angle, in radians, shared by the inner and outer cushion arcs; the rounded cap joins
        /// the two arcs at this angle.
        /// </summary>
        private const double CushionArcsAngle = 1.22173;
        public const double BoltHeadSize = 0.010416666977107525;

        /// <summary>
        /// X -> Depth
        /// Y(right) -> Centre line
        /// Z(up) -> Centreline del jaw
        /// </summary>
        public static Solid CreateUBolt(double pipeRadius, double rodSize, double rodLength)
        {
            /// Semicircle
            double rGratingFixing = pipeRadius + (rodSize / 2);
            // Rod centreline: a half circle in the XZ plane of radius pipeRadius + rodSize/2, so
            // the rod's inner face touches the pipe. Angle 0 gives the +X end and π the −X end,
            // passing over +Z. With pipeRadius 0.1 and rodSize 0.02, the ends are at X = ±0.11.
            Arc circle = Arc.Create(Plane.CreateByOriginAndBasis(XYZ.Zero, XYZ.BasisX, XYZ.BasisZ), rGratingFixing, 0, Math.PI);
            XYZ leftEnd = circle.GetEndPoint(0);
            XYZ rightEnd = circle.GetEndPoint(1);

            ///Extrusions
            XYZ leftEndExtrusion = leftEnd - new XYZ(0, 0, rodLength);
            // Both legs drop rodLength straight down in −Z from the arc ends.
            XYZ rightEndExtrusion = rightEnd - new XYZ(0, 0, rodLength);
            /// Lines
            Line leftLine = Line.CreateBound(leftEndExtrusion, leftEnd);
            Line rightLine = Line.CreateBound(rightEnd, rightEndExtrusion);
            // The path runs up the +X leg, over the arc and down the −X leg. Each curve starts
            // where the previous one ends, since the sweep needs one continuous chain.
            CurveLoop path = new CurveLoop();
            path.Append(leftLine);
            path.Append(circle);
            path.Append(rightLine);

            /// Rod schedule
            Arc profileLoop1 = Arc.Create(leftEndExtrusion, rodSize / 2, 0, Math.PI, XYZ.BasisX, XYZ.BasisY);
            // The circular rod section is built as two half arcs joined into a closed loop. It is
            // centred on the bottom of the first leg and lies in the XY plane, which is
            // perpendicular to that vertical leg.
            Arc profileLoop2 = Arc.Create(leftEndExtrusion, rodSize / 2, Math.PI, 2 * Math.PI, XYZ.BasisX, XYZ.BasisY);
            CurveLoop schedule = new CurveLoop();
            schedule.Append(profileLoop1);
            schedule.Append(profileLoop2);

            // The profile is attached to path curve 0 at parameter 0, the same point where the
            // section was placed.
            return GeometryCreationUtilities.CreateSweptGeometry(path, 0, 0, new List<CurveLoop>() { schedule });
        }

        public static Solid CreateJaw(double clampDepth, double thickness, double pipeRadius, XYZ jawBase = null)
        {
            double pipeXPosition = pipeRadius;
            // The jaw head rises a fixed 1/12 at its apex, and its straight sides are 2/3 of that,
            // so 1/18.
            double topBracketHeightOverThickness = 1f / 12;
            double distanceStartingTics = (topBracketHeightOverThickness) * (2f / 3);

            // Without jawBase, the base corner is at Y = -clampDepth/2, on top of the pipe at Z =
            // pipeRadius.
            XYZ startingPoint = jawBase ?? new XYZ(0, -clampDepth / 2, (pipeXPosition));
            XYZ startingPointSecondTraceDepth = startingPoint + new XYZ(0, clampDepth, 0);
            XYZ startingPointBackTracking = startingPoint + new XYZ(0, 0, distanceStartingTics);
            XYZ startingPointSecondTraceDepthBack = startingPoint + new XYZ(0, clampDepth, distanceStartingTics);
            // The apex is placed at absolute Y = 0. That is midway between the two sides only when
            // the base sits at Y = -clampDepth/2, as the default does.
            XYZ startingPointSecondTraceDepthSecond = new XYZ(startingPoint.X, 0, startingPoint.Z + topBracketHeightOverThickness);
            // Three-point arc from the top of the near side to the top of the far side, passing
            // through the apex. Example with clampDepth 0.2 and pipeRadius 0.1: the sides end at Z
            // ≈ 0.1556 and the apex is at Z ≈ 0.1833.
            Arc arcJawHead = Arc.Create(startingPointBackTracking, startingPointSecondTraceDepthBack, startingPointSecondTraceDepthSecond);

            Line startingLine = Line.CreateBound(startingPoint, startingPointBackTracking);
            Line secondDepthLine = Line.CreateBound(startingPointSecondTraceDepthBack, startingPointSecondTraceDepth);
            Line secondDepthLineBack = Line.CreateBound(startingPointSecondTraceDepth, startingPoint); ;

            // Loop order: up the near side, over the arc, down the far side, then back along the
            // base to close.
            CurveLoop jawLoop = new CurveLoop();
            jawLoop.Append(startingLine);
            jawLoop.Append(arcJawHead);
            jawLoop.Append(secondDepthLine);
            jawLoop.Append(secondDepthLineBack);

            XYZ normal = new XYZ(1, 0, 0);
            // The profile lies in a YZ plane and is extruded thickness along +X, giving a flat
            // plate.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { jawLoop }, normal, thickness);
        }

        /// <summary>
        /// Builds a ring segment between radius pipeRadius and pipeRadius + thickness over
        /// [startAngle, endAngle]. It is extruded clampDepth along Y from -clampDepth/2. With the
        /// defaults this is the upper half ring. bracketTop returns the outer arc's end point.
        /// </summary>
        public static Solid CreateBracket
            (double clampDepth, double thickness, double pipeRadius, out XYZ bracketTop
            , double startAngle = 0, double endAngle = Math.PI, double skew = 0)
        {
            XYZ basis = XYZ.BasisX;
            double shortRadius = pipeRadius;
            double longRadius = pipeRadius + thickness;
            // A skew within 0.000001 of zero keeps the plain XZ plane and the radii unchanged.
            if (!skew.IsAlmostEqualTo(0, tolerance: 0.000001))
            {
                XYZ direction = new XYZ(pipeRadius, -skew, 0).Normalize();
                double angleBetween = basis.AngleTo(direction);
                const double rightAngle = Math.PI / 2;
                double baseBracket = Math.PI - rightAngle - angleBetween;
                // Since sin(π/2) = 1 and baseBracket = π/2 − angle, both radii are divided by
                // cos(angle). The arc plane tilts toward (pipeRadius, -skew, 0), so the arc still
                // reaches X = pipeRadius but moves by -skew in Y. Example: pipeRadius 0.1 and skew
                // 0.05 give an angle of about 0.4636 and shortRadius ≈ 0.1118. The point at angle
                // 0 lands at (0.1, -0.05, 0) from the plane origin.
                shortRadius = pipeRadius * (Math.Sin(rightAngle) / Math.Sin(baseBracket));
                longRadius = (pipeRadius + thickness) * (Math.Sin(rightAngle) / Math.Sin(baseBracket));
                basis = direction;
            }
            Plane bracketPlane = Plane.CreateByOriginAndBasis(new XYZ(0, -clampDepth / 2, 0), basis, XYZ.BasisZ);

            // The inner arc is reversed so the loop runs outward along the outer arc and back
            // along the inner one. Without this, the end points would not chain.
            Curve shortCurve = Arc.Create(bracketPlane, shortRadius, startAngle, endAngle).CreateReversed();
            Arc longCurve = Arc.Create(bracketPlane, longRadius, startAngle, endAngle);
            bracketTop = longCurve.GetEndPoint(1);

            Line line1 = Line.CreateBound(shortCurve.GetEndPoint(1), longCurve.GetEndPoint(0));
            Line line2 = Line.CreateBound(longCurve.GetEndPoint(1), shortCurve.GetEndPoint(0));

            CurveLoop path = new CurveLoop();
            path.Append(line1);
            path.Append(longCurve);
            path.Append(line2);
            path.Append(shortCurve);

            XYZ normal = new XYZ(0, 1, 0);
            // Extruding along +Y by clampDepth from Y = -clampDepth/2 centres the bracket on Y =
            // 0.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { path }, normal, clampDepth);
        }

        public static Solid CreateLock(double clampDepth, double thickness, double pipeRadius, double extension = 0)
        {
            var _kinkHeight = Trapeze.KINK_HEIGHT;
            // The neck width is a fixed length minus two kink widths. The neck is narrower than
            // the plate only while this value is below clampDepth.
            var _lockHeight = 0.13541666666666666 - Trapeze.KINK_WIDTH * 2;
            var _strapThickness = Trapeze.KINK_HEIGHT;
            // The plate reaches down from Z = 0 to pipeRadius + extension below the pipe axis.
            var _dZ = -(pipeRadius + extension);

            // Points
            XYZ topStart = new XYZ(pipeRadius, -clampDepth / 2, 0);
            XYZ topStartDown = new XYZ(pipeRadius, -clampDepth / 2, _dZ);
            XYZ topEnd = new XYZ(pipeRadius, clampDepth / 2, 0);
            XYZ topEndDown = new XYZ(pipeRadius, clampDepth / 2, _dZ);

            XYZ lockTopStart = new XYZ(pipeRadius, -_lockHeight / 2, _dZ);
            XYZ lockTopEnd = new XYZ(pipeRadius, _lockHeight / 2, _dZ);

            XYZ lockBottomStart = new XYZ(pipeRadius, -_lockHeight / 2, _dZ - _kinkHeight);
            XYZ lockBottomEnd = new XYZ(pipeRadius, _lockHeight / 2, _dZ - _kinkHeight);

            XYZ straptBottomStart = new XYZ(pipeRadius, -clampDepth / 2, _dZ - _kinkHeight);
            XYZ straptBottomEnd = new XYZ(pipeRadius, clampDepth / 2, _dZ - _kinkHeight);

            XYZ strapBottomStart = new XYZ(pipeRadius, -clampDepth / 2, _dZ - (_kinkHeight + _strapThickness));
            XYZ strapBottomEnd = new XYZ(pipeRadius, clampDepth / 2, _dZ - (_kinkHeight + _strapThickness));

            /// Left
            CurveLoop loop = new CurveLoop();
            // Outline in the plane X = pipeRadius: a full-depth plate from Z = 0 to _dZ. Below it
            // comes a neck of width _lockHeight and height KINK_HEIGHT, then a full-depth strap of
            // the same KINK_HEIGHT. The twelve edges run in order, each from the previous end
            // point.
            loop.Append(Line.CreateBound(lockTopStart, topStartDown));
            loop.Append(Line.CreateBound(topStartDown, topStart));
            loop.Append(Line.CreateBound(topStart, topEnd));
            loop.Append(Line.CreateBound(topEnd, topEndDown));
            loop.Append(Line.CreateBound(topEndDown, lockTopEnd));
            loop.Append(Line.CreateBound(lockTopEnd, lockBottomEnd));
            loop.Append(Line.CreateBound(lockBottomEnd, straptBottomEnd));
            loop.Append(Line.CreateBound(straptBottomEnd, strapBottomEnd));
            loop.Append(Line.CreateBound(strapBottomEnd, strapBottomStart));
            loop.Append(Line.CreateBound(strapBottomStart, straptBottomStart));
            loop.Append(Line.CreateBound(straptBottomStart, lockBottomStart));
            loop.Append(Line.CreateBound(lockBottomStart, lockTopStart));

            XYZ normalLeft = new XYZ(1, 0, 0);
            // The outline is extruded thickness along +X, outward from the pipe surface.
            return GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, normalLeft, thickness);
        }

        public static Solid CreateCushion(double clampDepth, double pipeRadius,
              double thickness, double fullWidth)
        {
            const double tnh = 3.25;
            double fullDepth = clampDepth * CushionDepthMultiplier;
            // r is the gap left between the pipe and the inner faces of the clamp width. Example:
            // fullWidth 0.5, thickness 0.02 and pipeRadius 0.15 give r = 0.23 − 0.15 = 0.08. The
            // profile needs r > 0; at zero the cap and tab shrink to nothing.
            double r = (fullWidth - thickness * 2) / 2 - pipeRadius;
            Plane rl = Plane.CreateByOriginAndBasis(new XYZ(0, -fullDepth / 2, 0), XYZ.BasisX, XYZ.BasisZ);

            double start1 = 0;
            double start2 = -Math.PI / 2;
            double endAngle = CushionArcsAngle;

            // The inner arc is reversed so it runs from CushionArcsAngle down to −π/2, the bottom
            // of the pipe. This makes it follow the cap in the loop.
            Curve arc1 = Arc.Create(rl, pipeRadius, start2, endAngle).CreateReversed();
            Arc arc2 = Arc.Create(rl, pipeRadius + r, start1, endAngle);
            XYZ startCurve2 = arc2.GetEndPoint(1);
            XYZ startCurve1 = arc1.GetEndPoint(0);
            XYZ middlePoint = (startCurve2 + startCurve1) / 2;
            XYZ startCurve2corrected = startCurve2.Subtract(middlePoint).Normalize();
            XYZ planeBasisY = startCurve2corrected.CrossProduct(new XYZ(0, 1, 0)).Normalize();
            const double smallCurveHeightRatio = 2;
            // The cap is a half circle of radius r/2 centred midway between the two arc ends,
            // which are r apart. It starts at the outer end and finishes at the inner end. Its
            // second basis is the radial direction crossed with +Y, the tangent toward larger
            // angles, so the cap bulges past CushionArcsAngle.
            Arc smallBikini = Arc.Create(middlePoint, r / smallCurveHeightRatio, 0, Math.PI, startCurve2corrected, planeBasisY);

            // llExt sits at X = pipeRadius + r, the same depth below the axis, so the outer side
            // is a straight vertical edge.
            XYZ llExt = new XYZ(pipeRadius + r, -fullDepth / 2, 0) - new XYZ(0, 0, pipeRadius + r);
            Line line3 = Line.CreateBound(llExt, arc2.GetEndPoint(0));

            double tab2PointDistance = r / smallCurveHeightRatio;
            // A square tab of side r/2 hangs below the bottom edge at its outer end.
            XYZ tab2End0 = llExt - new XYZ(0, 0, tab2PointDistance);
            XYZ tab2End1 = tab2End0 - new XYZ(tab2PointDistance, 0, 0);
            XYZ tab2End10 = tab2End1 + new XYZ(0, 0, tab2PointDistance);
            Line tab20Line = Line.CreateBound(tab2End0, llExt);
            Line tab21Line = Line.CreateBound(tab2End1, tab2End0);
            Line tab22Line = Line.CreateBound(tab2End10, tab2End1);

            double lineToLegDistance = pipeRadius / tnh;
            XYZ line4End0 = tab2End10 - new XYZ(lineToLegDistance, 0, 0);
            XYZ topOfTabsEnd0 = new XYZ(0, -fullDepth / 2, -(pipeRadius + r));
            XYZ line4middle = (tab2End10 + line4End0) / 2;
            XYZ line4middleTop = new XYZ(line4middle.X, line4middle.Y, line4middle.Z + lineToLegDistance / 2);
            // The arc's chord is pipeRadius / tnh and its midpoint is raised by half the chord, so
            // it is a half circle rising above the bottom edge.
            Arc line4 = Arc.Create(line4End0, tab2End10, line4middleTop);
            Line line5 = Line.CreateBound(topOfTabsEnd0, line4End0);
            // This edge runs down the X = 0 centreline from the bottom of the pipe to the bottom
            // of the cushion.
            Line line6 = Line.CreateBound(arc1.GetEndPoint(1), topOfTabsEnd0);

            XYZ normalPlane = new XYZ(0, 1, 0);
            // Closed half profile on the +X side. The order is outer arc, cap, inner arc,
            // centreline, bottom edge, arc, tab, then outer side back to the start.
            CurveLoop loop = new CurveLoop();
            loop.Append(arc2);
            loop.Append(smallBikini);
            loop.Append(arc1);
            loop.Append(line6);
            loop.Append(line5);
            loop.Append(line4);
            loop.Append(tab22Line);
            loop.Append(tab21Line);
            loop.Append(tab20Line);
            loop.Append(line3);
            Solid rightSolid = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, normalPlane, fullDepth);
            // The extruded half is mirrored and both solids are merged into one cushion.
            Solid leftSolid = GeometryUtils.MirrorSolid(rightSolid, null);
            Solid cushion = GeometryUtils.MergeSolids(new[] { leftSolid, rightSolid });
            return cushion;
        }

        public static IEnumerable<Solid> CreateBolt(double thickness, double oRadius, double interJawDistance, double boltSize,
            double jawHeight, double boltLength)
        {
            // Bolt position: outboard of the jaw gap by the bolt size and the plate thickness, at
            // half the jaw height above oRadius. Example: interJawDistance 0.1, boltSize 0.03 and
            // thickness 0.02 give X = 0.15.
            XYZ location = new XYZ((interJawDistance + boltSize + thickness), 0, oRadius + jawHeight / 2);
            // A −π/2 turn about Y at the bolt location maps the +Z direction onto −X.
            Transform transform = Transform.CreateRotationAtPoint(XYZ.BasisY, -Math.PI / 2, location);

            // CreateFullBolt runs here; only the filtering to Solid items is deferred until the
            // result is enumerated.
            IEnumerable<Solid> solids = GeometryUtils.CreateFullBolt(transform, location, boltSize, boltLength).OfType<Solid>();

            return solids;
        }

        public static Solid CreateFullStrap(double clampDepth, double thickness, double pipeRadius, double length, double startAngle = 0,
            double endAngle = Math.PI)
        {
            // Amounts
            XYZ basis = XYZ.BasisX;
            double shortRadius = pipeRadius;
            double longRadius = pipeRadius + thickness;
            double fullDepth = clampDepth;
            // midLedge is chosen so that each ledge tip lands at X = ±length/2. Example: length
            // 1.0, pipeRadius 0.2 and thickness 0.05 give 0.25, and the tip is at 0.25 + 0.25 =
            // 0.5. The ledges need length > 2 × (pipeRadius + thickness).
            double midLedge = length / 2 - pipeRadius - thickness;

            // Arcs
            Plane bracketPlane = Plane.CreateByOriginAndBasis(new XYZ(0, -fullDepth / 2, 0), basis, XYZ.BasisZ);

            Arc shortCurve = Arc.Create(bracketPlane, shortRadius, startAngle, endAngle);
            Curve longCurve = Arc.Create(bracketPlane, longRadius, startAngle, endAngle).CreateReversed();

            // Right-hand points: the inner leg runs from the arc at (pipeRadius, 0) down to Z =
            // -pipeRadius. The outer leg drops to Z = -(pipeRadius - thickness), and the ledge
            // runs out to X = length/2 and is thickness deep.
            XYZ p10 = new XYZ(pipeRadius, -fullDepth / 2, 0);
            XYZ p11 = p10 - new XYZ(0, 0, pipeRadius);
            XYZ p30 = p10 + new XYZ(thickness, 0, 0);
            XYZ p31 = p30 - new XYZ(0, 0, pipeRadius - thickness);
            XYZ p40 = p31 + new XYZ(midLedge, 0, 0);
            XYZ p41 = p40 - new XYZ(0, 0, thickness);
            // The left-hand points reflect the right-hand ones across X = 0.
            Func<XYZ,XYZ> getMirrorPoint = point =>
            {
                return new XYZ(-point.X, point.Y, point.Z);
            };

            // The straight edges meet the arcs only when startAngle is 0 and endAngle is π, as in
            // the defaults. The reversed outer arc then runs from the left outer leg to the right
            // one, and the inner arc runs back from right to left.
            CurveLoop path = new CurveLoop();
            path.Append(Line.CreateBound(getMirrorPoint(p41), getMirrorPoint(p40)));
            path.Append(Line.CreateBound(getMirrorPoint(p40), getMirrorPoint(p31)));
            path.Append(Line.CreateBound(getMirrorPoint(p31), getMirrorPoint(p30)));
            path.Append(longCurve);
            path.Append(Line.CreateBound(p30, p31));
            path.Append(Line.CreateBound(p31, p40));
            path.Append(Line.CreateBound(p40, p41));
            path.Append(Line.CreateBound(p41, p11));
            path.Append(Line.CreateBound(p11, p10));
            path.Append(shortCurve);
            path.Append(Line.CreateBound(getMirrorPoint(p10), getMirrorPoint(p11)));
            path.Append(Line.CreateBound(getMirrorPoint(p11), getMirrorPoint(p41)));

            XYZ normal = new XYZ(0, 1, 0);
            Solid right = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { path }, normal, fullDepth);
            return right;
        }

        /// <summary>
        /// Composes a half turn about the local X axis with the given transform. The turn is
        /// applied first, so geometry has Y and Z negated before being placed.
        /// </summary>
        public static Transform TurnOver(this Transform transform)
        {
            return transform.Multiply(Transform.CreateRotationAtPoint(XYZ.BasisX, Math.PI, XYZ.Zero));
        }

        public static Solid CreateHookLock(double clampDepth, double thickness, double pipeRadius,double extension = 0,
            double skew = 0)
        {
            var _kinkHeight = Trapeze.KINK_HEIGHT;
            var _strapThickness = Trapeze.KINK_HEIGHT;
            double _dZ = -(pipeRadius + extension);

            // Points
            XYZ topStart = new XYZ(pipeRadius, -clampDepth / 2 - skew, 0);
            // Skew shifts the top edge by -skew in Y and the lower points by -2 × skew. This
            // slants the plate's left and right edges. With skew 0, all edges are square.
            XYZ topStartDown = topStart + new XYZ(0, -skew, _dZ);
            XYZ topEnd = topStart + new XYZ(0, clampDepth, 0);

            // A slot of height KINK_HEIGHT opens from the left edge up to Y = -2 × skew, between
            // the plate and the strap.
            XYZ lockTopEnd = new XYZ(pipeRadius, -skew * 2, _dZ);
            XYZ lockbottomEnd = lockTopEnd - new XYZ(0, 0, _kinkHeight);

            // At the slot mouth, the strap rises half a kink height into a lip KINK_WIDTH/2 wide.
            XYZ kinkCenter = lockbottomEnd + new XYZ(0, -clampDepth / 2, _kinkHeight / 2);
            XYZ kinkCenterEnd = kinkCenter + new XYZ(0, Trapeze.KINK_WIDTH / 2, 0);
            XYZ kinkCenterEndDown = kinkCenterEnd - new XYZ(0, 0, _kinkHeight / 2);

            XYZ bracketStart = kinkCenter - new XYZ(0, 0, _kinkHeight / 2 + _strapThickness);
            XYZ strapBottomEnd = bracketStart + new XYZ(0, clampDepth, 0);

            /// CurveLoop
            CurveLoop loop = new CurveLoop();
            loop.Append(Line.CreateBound(lockTopEnd, topStartDown));
            loop.Append(Line.CreateBound(topStartDown, topStart));
            loop.Append(Line.CreateBound(topStart, topEnd));
            // The right edge runs straight from the top corner down to the bottom of the strap.
            loop.Append(Line.CreateBound(topEnd, strapBottomEnd));
            loop.Append(Line.CreateBound(strapBottomEnd, bracketStart));
            loop.Append(Line.CreateBound(bracketStart, kinkCenter));
            loop.Append(Line.CreateBound(kinkCenter, kinkCenterEnd));
            loop.Append(Line.CreateBound(kinkCenterEnd, kinkCenterEndDown));
            loop.Append(Line.CreateBound(kinkCenterEndDown, lockbottomEnd));
            loop.Append(Line.CreateBound(lockbottomEnd, lockTopEnd));

            XYZ normalLeft = new XYZ(1, 0, 0);

            // Like the lock, the outline lies in X = pipeRadius and is extruded thickness along
            // +X.
            Solid left = GeometryCreationUtilities.CreateExtrusionGeometry(new List<CurveLoop> { loop }, normalLeft, thickness);
            return left;
        }
    }
}
