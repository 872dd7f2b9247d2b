/*
 * Recognizes an L-shaped beam from its solid faces and supplies the lines a clamp calculation
 * needs. GetGeometry does the recognition. GetBeamType uses only whether that succeeds to report
 * LType or None. GetBeamGeometry maps the top and bottom lines from the linked element into host
 * coordinates, then hands them with the height to the inherited clamp routine. The class is
 * exported through MEF as an IBeam and needs neither a location curve nor a swept profile.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    [Export(typeof(IBeam))]
    public class FullSolidLBeam : BeamLType, IBeam
    {
        public bool LocationCurveRequired => false;

        public bool SweptProfileRequired => false;

        public BeamTypes BeamType => BeamTypes.LType;

        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            // A missing element or unrecognized geometry yields an empty result rather than an
            // exception.
            if (inputData.BeamElement == null)
                return new ClampCalculationResult();

            var geometry = GetGeometry(inputData.HostDoc, inputData.BeamElement);

            if (geometry == null)
                return new ClampCalculationResult();

            double height = geometry.Value.Height;

            var topLines = BeamUtils.ConvertLinkedLinesToHostCoordinates(inputData.HostDoc, inputData.BeamElement, geometry.Value.TopLines);
            var bottomLines = BeamUtils.ConvertLinkedLinesToHostCoordinates(inputData.HostDoc, inputData.BeamElement, geometry.Value.BotomLines);

            var topLine = topLines.FirstOrDefault();
            var bottomLine = bottomLines.FirstOrDefault();
            // The bottom line is passed twice, once reversed and once as found, so the clamp
            // routine receives it in both directions.
            var reversedBottomLine = Line.CreateBound(bottomLine.GetEndPoint(1), bottomLine.GetEndPoint(0));

            return GetClampCalculationInfo(topLine, reversedBottomLine, height, bottomLine, inputData);
        }

        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            var geometry = GetGeometry(doc, element);
            return geometry != null ? BeamType : BeamTypes.None;
        }


        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        private (List<Line> TopLines, List<Line> BotomLines, double Height)? GetGeometry(Document hostDoc, Element beamElement)
        {
            var topAndBottomFaces = BeamUtils.GetTopAndBottomBeamFaces(hostDoc, beamElement);

            if (topAndBottomFaces == null)
                return null;

            var (topFaces, bottopSideFaces, lateralFront, lateralBack) = topAndBottomFaces.Value;

            List<Line> topLines = new List<Line>();
            List<Line> bottomLines = new List<Line>();
            // Exactly two top faces and two bottom-side faces are required; any other count means
            // the element is not treated as this shape.
            if (topFaces.Count != 2 || bottopSideFaces.Count != 2)
            {
                return null;
            }


            // Proceeds only when some top face and some bottom-side face have areas within 0.001
            // of each other.
            if (topFaces.Any(f1 => bottopSideFaces.Any(f2 => Math.Abs(f1.Area - f2.Area) < 0.001)))
            {
                // The smallest-area face of the four supplies the edges; for example, areas 2, 2,
                // 5 and 8 pick one of the faces with area 2.
                var lines = BeamUtils.GetLinesFromFace(topFaces.Concat(bottopSideFaces).ToList().OrderBy(f => f.Area).First());
                if (!lines.Any())
                    return null;

                // The face's shortest edge gives the height, and its longest edge, with the higher
                // Z winning ties, becomes the top line.
                var smallestLine = lines.OrderBy(c => c.Length).First();
                var height = smallestLine.Length;
                Line topLine = lines.OrderByDescending(line => line.Length).ThenByDescending(line => Math.Max(line.GetEndPoint(0).Z, line.GetEndPoint(1).Z)).ToList().FirstOrDefault();
                topLines.Add(topLine);

                // The front face is checked before the back face, and the loop stops at the first
                // lateral face with an edge touching the height edge.
                foreach (var face in new[] { lateralFront, lateralBack })
                {
                    var lateralLines = BeamUtils.GetLinesFromFace(face);

                    if (lateralLines.Any(l => GeometryUtils.HasSharedVertex(l, smallestLine)))
                    {
                        var connectedLines = lateralLines.Where(l => GeometryUtils.HasSharedVertex(l, smallestLine)).ToList();
                        if (connectedLines.Count == 0)
                            return null;

                        var bottomLine = connectedLines.OrderBy(l => l.Length).First();
                        // Flips the chosen edge when it ends at the height edge's start point, so
                        // that it starts there instead.
                        if (bottomLine.GetEndPoint(1).IsAlmostEqualTo(smallestLine.GetEndPoint(0)))
                        {
                            bottomLine = Line.CreateBound(bottomLine.GetEndPoint(1), bottomLine.GetEndPoint(0));
                        }
                        bottomLines.Add(bottomLine);
                        break;
                    }
                }

                // Without a connecting lateral edge there is no bottom line, and the shape is
                // rejected.
                if (bottomLines.Any())
                {
                    return (topLines, bottomLines, height);
                }
            }

            return null;
        }
    }
}
