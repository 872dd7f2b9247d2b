/*
 * Computes clamp placement on a K-series beam and derives the beam geometry that placement needs.
 * GetClampCalculationInfoCore projects the pipe onto top or bottom chord lines through its local
 * ProjectPoints, falling back to the other chord or to ProjectPointsOnBottomLinesOfBeam. It keeps
 * the two points nearest Position and returns either a centered clamp between them or one chosen
 * side. The local function writes projectedPoints and alongFlag shared with its host, and
 * alongFlag later selects centerline-based side rules. The remaining helpers read vertical edges
 * from solids for widths, heights and top lines, and combine link and instance transforms.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Net.Extensions.System_Classes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Curve = Autodesk.Revit.DB.Curve;
using Line = Autodesk.Revit.DB.Line;

namespace DirectShapeControl.Geometry.BeamsLogic.TypesLogic
{
    public abstract class BeamKSeriesType
    {
        /// <summary>
        /// topBeamFlag starts from TopOfBeam and turns true when empty bottom lines make the top
        /// lines be tried instead.
        /// </summary>
        protected ClampCalculationResult GetClampCalculationInfoCore(List<Line> topLines, List<Line> bottomLines,
            double beamWidth, double insideWidth, double bottomHeight, Line locationLine, ClampCalculationInputData inputData)
        {
            var projectedPoints = new List<XYZ>();
            var topBeamFlag = inputData.TopOfBeam;
            bool alongFlag = false;
            XYZ targetPointForSelect = inputData.SelectionPoint ?? inputData.Position;

            if (inputData.TopOfBeam)
            {
                ProjectPoints(topLines);
            }
            else
            {
                ProjectPoints(bottomLines);
                if (inputData.DockablePanelFlag)
                {
                    // On a docked panel an empty bottom result falls back to shifted bottom-line
                    // ends projected onto the pipe, and that path sets alongFlag true.
                    if (projectedPoints.IsNullOrEmpty())
                    {
                        projectedPoints = ProjectPointsOnBottomLinesOfBeam(bottomLines, inputData.PipeLine, inputData.Position);
                        alongFlag = true;
                    }
                }
                else
                {
                    // Without a docked panel, an empty bottom result switches to the top lines and
                    // reports the clamp as top of beam.
                    if (projectedPoints.IsNullOrEmpty())
                    {
                        ProjectPoints(topLines);
                        topBeamFlag = true;
                    }
                }
            }
            if (projectedPoints.IsNullOrEmpty())
                return new ClampCalculationResult();

            XYZ globalPointXY = GeometryUtils.ProjectOntoXYPlane(inputData.Position);
            // Points are ranked by distance from Position, with both first passed through
            // ProjectOntoXYPlane; only the nearest two are kept.
            List<XYZ> closestPoints = projectedPoints
                    .OrderBy(p => GeometryUtils.ProjectOntoXYPlane(p).DistanceTo(globalPointXY))
                    .Take(2) // Take first 2 only (after sorting)
                    .ToList();

            if (closestPoints.Count < 2)
                return new ClampCalculationResult();

            var firstPoint = closestPoints[0];
            // At least two projected points are present here.
            var secondPoint = closestPoints[1];
            bool useMiddlePoint = inputData.DockablePanelFlag && inputData.SideTopClampAttachment == SideTopClampAttachment.Center;
            // Line.CreateBound throws when the two points are closer than Revit's short curve
            // tolerance.
            var boltLine = Line.CreateBound(firstPoint, secondPoint);
            // For a docked center attachment the reference point is the midpoint, otherwise it is
            // Position projected onto the bolt line.
            XYZ pointOnBoltLine = useMiddlePoint
                ? (firstPoint + secondPoint) / 2
                : GeometryUtils.ProjectOntoLine(inputData.Position, boltLine);

            bool throughBoltConnectionFlag = !inputData.DockablePanelFlag &&
                IsThroughBoltConnectionAvailable(firstPoint, secondPoint, pointOnBoltLine, insideWidth);

            if (useMiddlePoint || throughBoltConnectionFlag)
            {
                // Raises the point by bottomHeight minus beamWidth, e.g. 1.0 and 0.3 give 0.7; the
                // result reports bottomHeight in the width slot, angle 0 and the bolt line length.
                pointOnBoltLine += new XYZ(0, 0, bottomHeight - beamWidth);

                return new ClampCalculationResult(
                   pointOnBoltLine,
                   GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(pointOnBoltLine)),
                   bottomHeight,
                   0,
                   false,
                   SideTopClampAttachment.Center,
                   BeamTypes.KSeriesType,
                   false,
                   boltLine.Length,
                   false,
                   alongFlag
               );
            }

            bool taxiFlag;
            // Same side rules as the I-type IsFirstPreferred overloads, without per-point flag
            // checks, since projectedPoints holds only points that passed ProjectPoints' or the
            // fallback's filters.
            if (alongFlag || inputData.IgnoreSouthEastDirection)
            {
                bool leftFlag = BeamUtils.IsPointLeftOfBeamCenterline(locationLine, firstPoint);
                taxiFlag = !inputData.DockablePanelFlag ? firstPoint.DistanceTo(targetPointForSelect) < secondPoint.DistanceTo(targetPointForSelect)
                    : (inputData.SideTopClampAttachment == SideTopClampAttachment.Near & leftFlag) || (inputData.SideTopClampAttachment == SideTopClampAttachment.Far && !leftFlag);
            }
            else
            {
                // A docked Near picks the point nearer the transform origin and any other side the
                // farther one; ties select the second point.
                taxiFlag = !inputData.DockablePanelFlag ? firstPoint.DistanceTo(targetPointForSelect) < secondPoint.DistanceTo(targetPointForSelect)
                    : inputData.SideTopClampAttachment == SideTopClampAttachment.Near
                    ? firstPoint.DistanceTo(inputData.Transform.Origin) < secondPoint.DistanceTo(inputData.Transform.Origin)
                    : firstPoint.DistanceTo(inputData.Transform.Origin) > secondPoint.DistanceTo(inputData.Transform.Origin);
            }

            bool isSelectionMismatch = false;
            if (inputData.SelectionPoint is not null)
            {
                bool selectionValue = inputData.SelectionPoint.DistanceTo(firstPoint) < inputData.SelectionPoint.DistanceTo(secondPoint);
                bool positionValue = inputData.Position.DistanceTo(firstPoint) < inputData.Position.DistanceTo(secondPoint);
                isSelectionMismatch = selectionValue != positionValue;
            }

            XYZ mainPoint = taxiFlag ? firstPoint : secondPoint;
            XYZ secondaryPoint = taxiFlag ? secondPoint : firstPoint;

            XYZ vector = mainPoint - secondaryPoint;
            // Cast from 1 or 2: by centerline side in the along or ignore-south-east case,
            // otherwise 1 when the main point is nearer the transform origin.
            SideTopClampAttachment sideAttachment = (SideTopClampAttachment)(alongFlag || inputData.IgnoreSouthEastDirection
                ? BeamUtils.IsPointLeftOfBeamCenterline(locationLine, mainPoint) ? 1 : 2
                : mainPoint.DistanceTo(inputData.Transform.Origin) < secondaryPoint.DistanceTo(inputData.Transform.Origin) ? 1 : 2);
            bool mainPointCloserToTransform = mainPoint.DistanceTo(inputData.Transform.Origin)
                < secondaryPoint.DistanceTo(inputData.Transform.Origin);

            double clampAngle = BeamUtils.GetClampAngle(vector, inputData.Transform, inputData.IgnoreSouthEastDirection);

            // Passes 0 where the centered result passes the bolt line length.
            return new ClampCalculationResult(
               mainPoint,
               GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(mainPoint)),
               beamWidth,
               clampAngle,
               isSelectionMismatch,
               sideAttachment,
               BeamTypes.KSeriesType,
               topBeamFlag,
               0,
               mainPointCloserToTransform,
               alongFlag
            );

            // Writes the captured projectedPoints and alongFlag instead of returning, and replaces
            // the list left by any earlier call.
            void ProjectPoints(List<Line> lines)
            {
                projectedPoints = lines
                    .Select(line => TopClampUtils.FindIntersection(line, inputData.PipeLine, inputData.Position, false))
                    .Where(result => result.Item2)
                    .Select(result => result.Item1)
                    .ToList();

                // Any non-zero point ends the search with alongFlag true; an empty list passes
                // All, so it also falls through to the second pass.
                if (!projectedPoints.All(p => p.IsAlmostEqualTo(XYZ.Zero)))
                {
                    alongFlag = true;
                    return;
                }

                // This pass keeps every result without checking its flag, but drops zero points
                // as no hit, so the list is left empty when no point is non-zero.
                projectedPoints = lines
                    .Select(line => TopClampUtils.FindIntersection(line, inputData.PipeLine, inputData.Position, true).Item1)
                    .Where(p => !p.IsAlmostEqualTo(XYZ.Zero))
                    .ToList();
                // alongFlag is cleared only when the second pass finds a point, so it otherwise
                // keeps its previous value.
                if (projectedPoints.Count > 0)
                {
                    alongFlag = false;
                }
            }
        }

        protected double GetAdditionalStrutBaseOnClampCalculations(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            if (!clampAttachInfo.IsSelectionMismatch)
                return areDirectionsAligned
                    ? -(clampAttachInfo.AdditionalStrut - delta)
                    : clampAttachInfo.AdditionalStrut - delta;
            else
                return areDirectionsAligned
                  ? -(clampAttachInfo.AdditionalStrut + delta)
                  : clampAttachInfo.AdditionalStrut + delta;
        }

        /// <summary>
        /// Position is projected onto each beam line; only a projection landing on an end (within
        /// 0.001) is moved 0.083 toward the other end and projected onto the pipe line, so lines
        /// whose projection falls between their ends add nothing.
        /// </summary>
        protected static List<XYZ> ProjectPointsOnBottomLinesOfBeam(List<Line> beamLines, Line pipeLine, XYZ position)
        {
            const double multiplyFactor = 0.083;
            List<XYZ> projectedPoints = new List<XYZ>();

            foreach (var beamLine in beamLines)
            {
                var curve = beamLine as Curve;
                XYZ point1 = curve.GetEndPoint(0);
                XYZ point2 = curve.GetEndPoint(1);
                XYZ direction = XYZ.Zero;
                XYZ clampLinePoint = curve.Project(position).XYZPoint;

                if (clampLinePoint.IsAlmostEqualTo(point1, 0.001))
                {
                    direction = (point2 - point1).Normalize();
                }
                else if (clampLinePoint.IsAlmostEqualTo(point2, 0.001))
                {
                    direction = (point1 - point2).Normalize();
                }

                if (!direction.IsAlmostEqualTo(XYZ.Zero))
                {
                    XYZ shiftedPoint = clampLinePoint + direction * multiplyFactor;
                    XYZ projectedOnPipeline = pipeLine.Project(shiftedPoint).XYZPoint;

                    // A bound line's Project returns an end when the nearest point lies beyond it,
                    // so points landing on a pipe end are dropped.
                    if (!pipeLine.GetEndPoint(0).IsAlmostEqualTo(projectedOnPipeline) &&
                        !pipeLine.GetEndPoint(1).IsAlmostEqualTo(projectedOnPipeline))
                    {
                        projectedPoints.Add(projectedOnPipeline);
                    }
                }
            }

            return projectedPoints;
        }

        protected XYZ GetMaxZEnd(Curve curve)
        {
            XYZ endPoint = curve.GetEndPoint(0);
            XYZ curvePoint = curve.GetEndPoint(1);

            return endPoint.Z > curvePoint.Z ? endPoint : curvePoint;
        }

        protected static Transform GetBeamTransform(Document hostDoc, FamilyInstance fi)
        {
            // Documents are compared by Title; a different title means a linked instance, so the
            // link instance's transform is applied after the instance's own.
            if (hostDoc.Title != fi.Document.Title)
            {
                RevitLinkInstance link = GeometryUtils.GetRevitLinkInstanceForElement(hostDoc, fi);
                return link.GetTransform().Multiply(fi.GetTransform());
            }

            return fi.GetTransform();
        }

        /// <summary>
        /// An edge counts as vertical when its unit direction has X and Y magnitudes below 1e-6 and
        /// Z above 0.99; fewer than two such edges give null, otherwise the two shortest or, with
        /// isShortest false, the two longest.
        /// </summary>
        protected List<Curve> FindTwoShortestLongestVerticalCurves(Solid solid, bool isShortest = true)
        {
            List<Curve> verticalLines = new List<Curve>();

            foreach (Edge edge in solid.Edges)
            {
                Curve curve = edge.AsCurve(); XYZ direction = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                if (Math.Abs(direction.X) < 1e-6 && Math.Abs(direction.Y) < 1e-6 && Math.Abs(direction.Z) > 0.99)
                {
                    verticalLines.Add(curve);
                }
            }

            if (verticalLines.Count < 2)
                return null;

            return (isShortest
                ? verticalLines.OrderBy(c => c.Length) // From shortest
                : verticalLines.OrderByDescending(c => c.Length)) // From longest
                .Take(2)
                .ToList();
        }

        /// <summary>
        /// Each solid gives its two tallest vertical edges; solids without two are skipped, and the
        /// pairs are ordered by the lowest endpoint Z. The first two pairs give the inside width as
        /// the least distance between their edges, and the first edge of the lowest pair gives the
        /// height; fewer than two pairs give null.
        /// </summary>
        protected (double min, double max)? GetBottomDimensions(List<Solid> solidList)
        {
            List<List<Curve>> curves = solidList
                .Select(solid => FindTwoShortestLongestVerticalCurves(solid, isShortest: false)) //Find tallest ones
                .Where(curves => curves is not null && curves.Count >= 2)
                .ToList()
                .OrderBy(innerList => innerList.SelectMany(c => new[] { c.GetEndPoint(0).Z, c.GetEndPoint(1).Z }).Min()) // Vybereme najnižší Z
                .ToList();
            if (curves.IsNullOrEmpty() || curves.Count < 2)
                return null;

            var firstProfileCurves = curves[0];
            var secondProfileCurves = curves[1];
            double insideWidth = GetMinDistanceBetweenTwoLists(firstProfileCurves, secondProfileCurves);
            double totalHeight = curves.First().First().Length;

            return (insideWidth, totalHeight);
        }

        /// <summary>
        /// One line per pair joins the upper ends of its first two curves; pairs with fewer than
        /// two curves are skipped.
        /// </summary>
        protected List<Line> GetHorizontalLines(List<List<Curve>> input)
        {
            var resultLines = new List<Line>();

            foreach (var curves in input)
            {
                if (curves.Count < 2)
                    continue;

                var start1 = GetMaxZEnd(curves[0]);
                var start2 = GetMaxZEnd(curves[1]);

                resultLines.Add(Line.CreateBound(start1, start2));
            }

            return resultLines;
        }

        /// <summary>
        /// Measures the offset of projectedPoint from the bolt midpoint along the bolt direction:
        /// with ends at X 0 and 4 the center is 2, so a point at X 2.5 is 0.5 off and passes when
        /// insideWidth is at least 1.0.
        /// </summary>
        protected bool IsThroughBoltConnectionAvailable(XYZ firstLinePoint, XYZ secondLinePoint, XYZ projectedPoint, double insideWidth)
        {
            XYZ boltCenter = (firstLinePoint + secondLinePoint) / 2;
            XYZ boltDirection = (secondLinePoint - firstLinePoint).Normalize();
            var distance = Math.Abs((projectedPoint - boltCenter).DotProduct(boltDirection));

            return distance <= insideWidth / 2;
        }

        /// <summary>
        /// Returns double.MaxValue when either list is empty.
        /// </summary>
        protected double GetMinDistanceBetweenTwoLists(List<Curve> listA, List<Curve> listB)
        {
            double minDistance = double.MaxValue;

            foreach (var a in listA)
            {
                foreach (var b in listB)
                {
                    double dist = GetDistanceBetweenCurves(a, b);
                    if (dist < minDistance)
                    {
                        minDistance = dist;
                    }
                }
            }

            return minDistance;
        }

        /// <summary>
        /// Uses only each curve's endpoints against the other curve and keeps the least of the
        /// four; for parallel vertical edges whose heights overlap, this equals their gap.
        /// </summary>
        protected double GetDistanceBetweenCurves(Curve c1, Curve c2)
        {
            return new List<double>
            {
                DistancePointToCurve(c1.GetEndPoint(0), c2),
                DistancePointToCurve(c1.GetEndPoint(1), c2),
                DistancePointToCurve(c2.GetEndPoint(0), c1),
                DistancePointToCurve(c2.GetEndPoint(1), c1)
            }.Min();
        }

        protected double DistancePointToCurve(XYZ p, Curve curve)
        {
            // A null projection yields double.MaxValue, so it never wins a minimum.
            IntersectionResult result = curve.Project(p);
            return result != null ? p.DistanceTo(result.XYZPoint) : double.MaxValue;
        }
    }
}
