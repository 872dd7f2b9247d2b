/*
 * Recognises C-shaped beams from a family instance's swept profile and derives the profile line,
 * plate line and corner height used in clamp calculations. GetGeometry sorts the profile lines
 * into horizontal, vertical and sloped ones, requires a fixed count of each plus four arcs, and
 * finds a corner from a sloped line and a short vertical line. The profile points are then moved
 * into host coordinates with a BeamUtils transform. GetBeamType runs the same checks, so detection
 * and extraction accept the same profiles.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    [Export(typeof(IBeam))]
    public class SweptCBeam : BeamCType, IBeam
    {
        public bool LocationCurveRequired => true;

        public bool SweptProfileRequired => true;

        public BeamTypes BeamType => BeamTypes.CType;

        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            if (!(inputData.BeamElement is FamilyInstance element) || !(element.Location is LocationCurve locationCurve) || !(locationCurve.Curve is Line locationLine))
            {
                return new ClampCalculationResult();
            }
            (Line, Line, double)? geometry = GetGeometry(inputData.HostDoc, element, locationLine, inputData.TopOfBeam);
            if (!geometry.HasValue)
            {
                return new ClampCalculationResult();
            }
            (Line, Line, double) geometryParts = geometry.Value;
            Line profileLine = geometryParts.Item1;
            Line bottomLine = geometryParts.Item2;
            double cornerHeight = geometryParts.Item3;
            return GetClampCalculationInfo(profileLine, bottomLine, cornerHeight, inputData);
        }

        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            // topOfBeam only changes the point the profile line passes through, not whether a
            // result is returned, so false is enough for detection.
            if (GetGeometry(doc, element, locationLine, topOfBeam: false) != null)
            {
                return BeamType;
            }
            return BeamTypes.None;
        }

        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        private static (Line, Line, double)? GetGeometry(Document hostDoc, Element element, Line locationLine, bool topOfBeam)
        {
            FamilyInstance familyInstance = element as FamilyInstance;
            if (familyInstance == null || !familyInstance.HasSweptProfile())
            {
                return null;
            }
            Profile sweptProfile = familyInstance.GetSweptProfile().GetSweptProfile();
            List<Line> lines = sweptProfile.Curves.OfType<Line>().ToList();
            List<Arc> arcs = sweptProfile.Curves.OfType<Arc>().ToList();
            if (lines.Count != 8 && arcs.Count != 4)
            {
                return null;
            }
            // Directions are compared component by component in the profile plane with a 1E-06
            // tolerance: a horizontal line has Y near zero, a vertical line has X near zero, and a
            // sloped line has neither.
            List<Line> horizontalLines = (from l in lines
                where !BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.X, 0.0, 1E-06) && BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.Y, 0.0, 1E-06)
                select l).ToList();
            List<Line> verticalLines = (from l in lines
                where !BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.Y, 0.0, 1E-06) && BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.X, 0.0, 1E-06)
                select l).ToList();
            List<Line> slopedLines = (from l in lines
                where !BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.Y, 0.0, 1E-06) && !BradeLia.Maths.ScalarMath.IsAlmostEqualTo(l.Direction.X, 0.0, 1E-06)
                select l).ToList();
            // The accepted shape has exactly four vertical, two horizontal and two sloped lines
            // and four arcs, and its two horizontal lines match in length within 0.001.
            if (verticalLines.Count != 4 || horizontalLines.Count != 2 || arcs.Count != 4 || slopedLines.Count != 2 || !BradeLia.Maths.ScalarMath.IsAlmostEqualTo(horizontalLines[0].Length, horizontalLines[1].Length, 0.001))
            {
                return null;
            }
            // Only the two shortest vertical lines are kept; the one with the lower start-point Y
            // becomes secondLine.
            verticalLines = verticalLines.OrderBy((Line line) => line.Length).Take(2).ToList();
            // The horizontal line whose start point has the greater Y is the one returned, after
            // transformation, as the plate line.
            Line upperHorizontalLine = ((horizontalLines[0].GetEndPoint(0).Y > horizontalLines[1].GetEndPoint(0).Y) ? horizontalLines[0] : horizontalLines[1]);
            if (slopedLines.Count != 2)
            {
                return null;
            }
            // firstLine is the sloped line that starts lower, and the corner point is computed
            // from it and secondLine.
            Line firstLine = ((slopedLines[0].GetEndPoint(0).Y < slopedLines[1].GetEndPoint(0).Y) ? slopedLines[0] : slopedLines[1]);
            Line secondLine = ((verticalLines[0].GetEndPoint(0).Y < verticalLines[1].GetEndPoint(0).Y) ? verticalLines[0] : verticalLines[1]);
            // The left end (smaller X) of the upper horizontal line is used as the reference point
            // when topOfBeam is set.
            XYZ endPoint = ((upperHorizontalLine.GetEndPoint(0).X < upperHorizontalLine.GetEndPoint(1).X) ? upperHorizontalLine.GetEndPoint(0) : upperHorizontalLine.GetEndPoint(1));
            XYZ cornerPointFromLines = BeamUtils.GetCornerPointFromLines(firstLine, secondLine, 1000.0);
            // cornerHeight is the corner's Y minus the Y of secondLine's endpoint that is not its
            // highest; for example, a corner at Y = 0.5 above an endpoint at Y = 0.2 gives 0.3.
            double cornerHeight = cornerPointFromLines.Y - GeometryUtils.GetNonMaxYPoint(secondLine).Y;
            var (transform, hostLocationLine) = BeamUtils.GetSimpleBeamTypeTransform(hostDoc, familyInstance, locationLine);
            // From here on, the host location line supplies the direction and length instead of
            // the caller's line.
            locationLine = hostLocationLine;
            XYZ pt = (topOfBeam ? transform.OfPoint(endPoint) : transform.OfPoint(cornerPointFromLines));
            XYZ normalize = (locationLine.GetEndPoint(1) - locationLine.GetEndPoint(0)).Normalize();
            // The line is centred on pt along the location direction, so a location line of length
            // 20 gives a line from pt - 10·dir to pt + 10·dir.
            Line profileLine = Line.CreateBound(pt - normalize * locationLine.Length / 2.0, pt + normalize * locationLine.Length / 2.0);
            Line bottomPlateLine = MelleVik.Common.GeometryHelper.CreateLineBounded(transform.OfPoint(upperHorizontalLine.GetEndPoint(0)), transform.OfPoint(upperHorizontalLine.GetEndPoint(1)), false);
            return (profileLine, bottomPlateLine, cornerHeight);
        }
    }
}
