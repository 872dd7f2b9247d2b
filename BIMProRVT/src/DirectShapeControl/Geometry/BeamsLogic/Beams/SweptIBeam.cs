/*
 * Recognises I-shaped beams placed as Revit family instances with a swept profile and turns that
 * profile into two model-space lines plus a width for clamp calculations. GetGeometry accepts
 * profiles of exactly 12 lines with 4 or 8 arcs, picks corner points from the profile's edges,
 * maps them through the beam's transform and stretches a line through each to the location line's
 * length. GetBeamGeometry feeds that to the base class's clamp calculation; GetBeamType only
 * checks that GetGeometry succeeds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using BradeLia.Maths;
using BradeLia.Net.Extensions.System_Classes;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    [Export(typeof(IBeam))]
    public class SweptIBeam : BeamIType, IBeam
    {
        #region Public

        public bool LocationCurveRequired => true;

        public bool SweptProfileRequired => true;

        public BeamTypes BeamType => BeamTypes.IType;

        /// <summary>
        /// Yields an empty ClampCalculationResult, not null, when the element is not a
        /// FamilyInstance, its location is not a straight Line, or the profile is rejected.
        /// </summary>
        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            //Get the elements
            if (!(inputData.BeamElement is FamilyInstance beamFamily)) return new ClampCalculationResult();
            if (!(beamFamily.Location is LocationCurve beamLocation)) return new ClampCalculationResult();
            if (!(beamLocation.Curve is Line locationLine)) return new ClampCalculationResult();

            var linesFamily = GetGeometry(inputData.HostDoc, beamFamily, locationLine, inputData.TopOfBeam, inputData.SideTopClampAttachment);
            if (linesFamily == null) return new ClampCalculationResult();

            var (framingInsertA, framingInsertB, beamWidth) = linesFamily.Value;

            return GetClampCalculationInfo(
                framingInsertA,
                framingInsertB,
                beamWidth,
                locationLine,
                inputData
            );
        }

        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            // Classification probes with topOfBeam false and no side attachment, so the top branch
            // is skipped; any profile GetGeometry accepts is reported as IType, anything else as
            // None.
            return GetGeometry(doc, element, locationLine, false, SideTopClampAttachment.None).HasValue == false
                ? BeamTypes.None
                : BeamType;
        }


        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        #endregion


        #region Private

        private static (Line bottomLine, Line topLine, double beamWidth)? GetGeometry(
            Document hostDoc,
            Element element,
            Line locationLine,
            bool topOfBeam,
            SideTopClampAttachment closestPointFlag)
        {
            if (!(element is FamilyInstance fi && fi.HasSweptProfile()))
                return null;

            var profile = fi.GetSweptProfile().GetSweptProfile();
            var lines = profile.Curves.OfType<Line>().ToList();
            var arcs = profile.Curves.OfType<Arc>().ToList();

            // Only exactly 12 lines with either 4 or 8 arcs pass; 12 lines with 6 arcs makes both
            // flags true and returns null. isNotFourArcShape later also selects the 8-arc branch.
            bool isNotFourArcShape = lines.Count != 12 || arcs.Count != 4;
            bool isNotEightArcShape = lines.Count != 12 || arcs.Count != 8;

            if (isNotFourArcShape && isNotEightArcShape)
                return null;

            //Get the vertical web lines and remove the two longest ones
            var verticalLinesWeb = lines
                .Where(l => !l.Direction.Y.IsAlmostEqualTo(0) && l.Direction.X.IsAlmostEqualTo(0))
                .OrderBy(l => l.Length)
                .ToList();

            // Sorted ascending by length, so this drops the two longest lines parallel to the
            // profile's Y axis; with fewer than two such lines nothing is removed.
            if (verticalLinesWeb.Count >= 2)
                verticalLinesWeb.RemoveRange(verticalLinesWeb.Count - 2, 2);

            //To calculate the highest point for the top and the lowest for the bottom to have different points than the tops and bottoms of the connectors
            Line leftTopLine = null, rightTopLine = null, leftBottomLine = null, rightBottomLine = null;
            // Each sentinel loses to the first real endpoint examined. In the scan, 'Top' tracks
            // the smallest Y and 'Bottom' the largest.
            XYZ leftTopPoint = new XYZ(double.MaxValue, double.MaxValue, 0);
            XYZ rightTopPoint = new XYZ(double.MaxValue, double.MaxValue, 0);
            XYZ leftBottomPoint = new XYZ(double.MinValue, double.MinValue, 0);
            XYZ rightBottomPoint = new XYZ(double.MinValue, double.MinValue, 0);

            (var geometryTransform, locationLine) = BeamUtils.GetSimpleBeamTypeTransform(hostDoc, fi, locationLine);

            foreach (var line in verticalLinesWeb)
            {
                var endpoints = new List<XYZ>
                {
                    line.GetEndPoint(0),
                    line.GetEndPoint(1)
                };

                foreach (var point in endpoints)
                {
                    // Smallest Y wins, with ties broken by smaller X; ties use exact == comparison
                    // rather than the tolerance used for direction tests.
                    if (point.Y < leftTopPoint.Y || (point.Y == leftTopPoint.Y && point.X < leftTopPoint.X))
                    {
                        leftTopPoint = point;
                        leftTopLine = line;
                    }

                    if (point.Y < rightTopPoint.Y || (point.Y == rightTopPoint.Y && point.X > rightTopPoint.X))
                    {
                        rightTopPoint = point;
                        rightTopLine = line;
                    }

                    if (point.Y > leftBottomPoint.Y || (point.Y == leftBottomPoint.Y && point.X < leftBottomPoint.X))
                    {
                        leftBottomPoint = point;
                        leftBottomLine = line;
                    }

                    if (point.Y > rightBottomPoint.Y || (point.Y == rightBottomPoint.Y && point.X > rightBottomPoint.X))
                    {
                        rightBottomPoint = point;
                        rightBottomLine = line;
                    }
                }
            }

            var rawLocationStart = new XYZ();
            var rawLocationEnd = new XYZ();
            var beamWidth = 0.0;

            // Top usage applies for any side attachment except Center; Center falls through to the
            // 4-arc or 8-arc branches just like a bottom request.
            if (topOfBeam && closestPointFlag != SideTopClampAttachment.Center) // For the top usage
            {
                //The corner points for the top usage are the ones on the vertical line
                rawLocationStart = leftBottomLine.GetNonMinYPoint();
                rawLocationEnd = rightBottomLine.GetNonMinYPoint();
                beamWidth = leftBottomLine.GetEndPoint(0).DistanceTo(leftBottomLine.GetEndPoint(1));
            }
            else if (isNotFourArcShape == false) //For the bottom usage
            {
                //The corner points for the bottom usage are the ones on the vertical line
                rawLocationStart = leftTopLine.GetNonMinYPoint();
                rawLocationEnd = rightTopLine.GetNonMinYPoint();
                beamWidth = leftTopLine.GetEndPoint(0).DistanceTo(leftTopLine.GetEndPoint(1));
            }
            else
            {
                // Despite the name, this keeps lines with non-zero X and Y direction components,
                // that is sloped edges; horizontalTopLines holds the lines truly parallel to X.
                var horizontalLines = lines
                    .Where(l => !l.Direction.Y.IsAlmostEqualTo(0) && !l.Direction.X.IsAlmostEqualTo(0))
                    .ToList();

                var horizontalTopLines = lines
                    .Where(l => !l.Direction.X.IsAlmostEqualTo(0) && l.Direction.Y.IsAlmostEqualTo(0))
                    .ToList();

                // Picks the sloped line whose start point has the smallest Y, leftmost on ties;
                // the next query breaks ties rightmost.
                var leftTopHorizontalLine = horizontalLines
                    .OrderBy(l => l.GetEndPoint(0).Y)
                    .ThenBy(l => l.GetEndPoint(0).X)
                    .FirstOrDefault();

                var rightTopHorizontalLine = horizontalLines
                    .OrderBy(l => l.GetEndPoint(0).Y)
                    .ThenByDescending(l => l.GetEndPoint(0).X)
                    .FirstOrDefault();

                rawLocationStart = BeamUtils.GetCornerPointFromLines(leftTopHorizontalLine, leftTopLine);
                rawLocationEnd = BeamUtils.GetCornerPointFromLines(rightTopHorizontalLine, rightTopLine);

                // If the sloped-line measurement yields null, width falls back to the Y distance
                // from the start corner to the smallest-Y vertical endpoint found in the scan.
                beamWidth = GetBeamWidthBySlopedLines(horizontalLines, horizontalTopLines, rawLocationStart) ?? (rawLocationStart.Y - leftTopPoint.Y);
            }

            // Corners are computed in profile coordinates and only now mapped into model space,
            // using the transform returned with the possibly replaced locationLine.
            var locationStart = geometryTransform.OfPoint(rawLocationStart);
            var locationEnd = geometryTransform.OfPoint(rawLocationEnd);

            //Get and extend the Web Face Line
            var lineDir = (locationLine.GetEndPoint(1) - locationLine.GetEndPoint(0)).Normalize();
            // Each output line is centred on its corner and spans the location line's full length:
            // for a 10-unit location line, from corner − 5·dir to corner + 5·dir.
            var offsetHalf = locationLine.Length / 2;

            //Create lines
            var bottomLine = Line.CreateBound(locationStart - lineDir * offsetHalf, locationStart + lineDir * offsetHalf);
            var topLine = Line.CreateBound(locationEnd - lineDir * offsetHalf, locationEnd + lineDir * offsetHalf);

            return (bottomLine, topLine, beamWidth);
        }

        private static double? GetBeamWidthBySlopedLines(List<Line> slopedLines, List<Line> horizontalLines, XYZ cornerPoint)
        {
            // 6 × 0.015625 = 0.09375, the distance stepped along the sloped edge from the corner.
            double hypotenuseWidth = 6 * 0.015625;

            if (slopedLines.IsNullOrEmpty() || horizontalLines.IsNullOrEmpty()) return null;

            var nearestSlopedLine = slopedLines
                .OrderBy(line => Math.Min(line.GetEndPoint(0).DistanceTo(cornerPoint), line.GetEndPoint(1).DistanceTo(cornerPoint)))
                .FirstOrDefault();

            if (nearestSlopedLine == null) return null;

            var p1 = nearestSlopedLine.GetEndPoint(0);
            var p2 = nearestSlopedLine.GetEndPoint(1);

            var farEnd = p1.DistanceTo(cornerPoint) < p2.DistanceTo(cornerPoint) ? p2 : p1;

            var dirFromCorner = Line.CreateBound(cornerPoint, farEnd);
            var dirNormalized = dirFromCorner.Direction.Normalize();

            var projectionPoint = cornerPoint + dirNormalized * hypotenuseWidth;

            // The reference is the horizontal line whose lower endpoint has the smallest Y, not
            // the one nearest the corner.
            var nearestHorizontal = horizontalLines
                .OrderBy(line => Math.Min(line.GetEndPoint(0).Y, line.GetEndPoint(1).Y))
                .FirstOrDefault();

            if (nearestHorizontal == null) return null;

            // Example: corner (0,0) and far end (0.3,0.4) give direction (0.6,0.8) and projection
            // (0.05625,0.075); against a line along Y = 0 covering that X, the width is 0.075.
            return nearestHorizontal.Distance(projectionPoint);
        }

        #endregion
    }
}
