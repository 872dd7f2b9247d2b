/*
 * Recognises a T-shaped beam from the swept profile of a Revit family instance. It derives two
 * model-space lines and a vertical offset for clamp calculations. GetBeamType and GetBeamGeometry
 * share the private GetGeometry check, so an element is TType exactly when GetGeometry returns a
 * value. GetBeamGeometry passes that output, together with the element's own location line, to the
 * GetClampCalculationInfo inherited from BeamTType. Two profile shapes are accepted, told apart by
 * the number of arcs and of horizontal, vertical and slanted lines.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using BradeLia.Maths;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    /// <summary>
    /// t beam via profile
    /// </summary>
    [Export(typeof(IBeam))]
    public class SweptTBeam : BeamTType, IBeam
    {
        #region Implementation of IBeam

        public bool LocationCurveRequired => true;

        public bool SweptProfileRequired => true;

        public BeamTypes BeamType => BeamTypes.TType;

        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            // Only family instances with a straight location line get past this guard; anything
            // else yields an empty result.
            if (!(inputData.BeamElement is FamilyInstance beam)
                || !(beam.Location is LocationCurve location) || !(location.Curve is Line locationLine)) 
                return new ClampCalculationResult();
            var geometries = GetGeometry(inputData.HostDoc, beam, locationLine);
            if (!geometries.HasValue)
            {
                return new ClampCalculationResult();
            }
            var (leftOffsetingLine, rightOffsettingLine, delta) = geometries.Value;
            // This is the location line read from the element, not the one reassigned from the
            // type transform inside GetGeometry.
            return GetClampCalculationInfo(leftOffsetingLine, rightOffsettingLine, delta, locationLine, inputData);
        }

        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            return GetGeometry(doc, element, locationLine).HasValue ? BeamType : BeamTypes.None;
        }

        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        #endregion

        /// <summary>
        /// Returns null unless the profile matches one of two shapes; otherwise builds two lines,
        /// one through each end of the longest horizontal profile line, running along the beam.
        /// </summary>
        private static (Line leftOffsetingLine, Line rightOffsettingLine, double delta)? GetGeometry(Document hostDoc, Element element, Line locationLine)
        {
            if (!(element is FamilyInstance beam) || !beam.HasSweptProfile()) return null;
            var profile = beam.GetSweptProfile().GetSweptProfile();
            var lines = profile.Curves.OfType<Line>().ToList();
            var arcs = profile.Curves.OfType<Arc>().ToList();
            // Lines are split by direction in the profile plane into three groups: horizontal
            // (topLines), vertical (rightTopLines) and slanted (shortLines).
            var topLines = lines.Where(l => !l.Direction.X.IsAlmostEqualTo(0) && l.Direction.Y.IsAlmostEqualTo(0)).ToList();
            var rightTopLines  = lines.Where(l => !l.Direction.Y.IsAlmostEqualTo(0) && l.Direction.X.IsAlmostEqualTo(0)).ToList();
            var shortLines = lines.Where(l => !l.Direction.Y.IsAlmostEqualTo(0) && !l.Direction.X.IsAlmostEqualTo(0)).ToList();
            // condition1 is false for a profile of 8 lines and 2 arcs, with 4 horizontal lines, 4
            // vertical lines and no slanted ones.
            var condition1 = lines.Count != 8 || arcs.Count != 2 
                             || rightTopLines.Count != 4 || topLines.Count != 4 || shortLines.Count != 0;

            // condition2 is false for a profile of 8 lines and 4 arcs, with 2 horizontal, 4
            // vertical and 2 slanted lines.
            var condition2 = lines.Count != 8 || arcs.Count != 4
                             || rightTopLines.Count != 4 || topLines.Count != 2 || shortLines.Count != 2;
            // Both conditions true means neither shape matched, so the element is rejected.
            if (condition1 && condition2) return null;
            // After the descending sort, index 0 is the longest horizontal line; its start and end
            // points become rightPoint and leftPoint.
            var rightLine = topLines.OrderByDescending(l=>l.Length).Take(2).ToList()[0];
            var typeTransform = BeamUtils.GetSimpleBeamTypeTransform(hostDoc, beam, locationLine);
            var transform = typeTransform.Transform;
            locationLine = typeTransform.Line;
            // Sometimes Revit create beam with longer line location,
            // so we adjust it to the length of the profile line location.
            var rightPoint = transform.OfPoint(rightLine.GetEndPoint(0));
            var leftPoint = transform.OfPoint(rightLine.GetEndPoint(1));
            var direction = (locationLine.GetEndPoint(1) - locationLine.GetEndPoint(0)).Normalize();
            // Each adjusted line is centred on its end point along the location direction: with a
            // location length of 8, it runs from point −4·direction to point +4·direction.
            var adjustedLine1 = Line.CreateBound(rightPoint - direction * locationLine.Length / 2,
                rightPoint + direction * locationLine.Length / 2);
            var adjustedLine2 = Line.CreateBound(leftPoint - direction * locationLine.Length / 2,
                leftPoint + direction * locationLine.Length / 2);
            // delta stays 0 unless a branch below assigns it.
            var delta = 0d;
            if (!condition1)
            {
                delta = rightLine.GetEndPoint(0).Y - rightLine.GetEndPoint(0).Y;
            }
            else
            {
                // For the second shape, the shortest vertical line gives the comparison point via
                // GetNonMaxYPoint, and the difference is taken in untransformed profile
                // coordinates.
                var leftLine = rightTopLines.OrderBy(line => line.Length).FirstOrDefault();
                delta = rightLine.GetEndPoint(0).Y - leftLine.GetNonMaxYPoint().Y;
            }
            return (adjustedLine1, adjustedLine2, delta);
        }
    }
}
