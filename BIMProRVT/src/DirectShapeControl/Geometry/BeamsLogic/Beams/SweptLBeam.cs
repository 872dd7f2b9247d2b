/*
 * Recognises an L-shaped beam from the swept profile of a Revit family instance. It turns that
 * profile into model-space lines and a vertical offset for clamp calculations. GetBeamType and
 * GetBeamGeometry both run the same private GetGeometry check, so an element is reported as LType
 * exactly when GetGeometry returns a value. GetBeamGeometry then passes the result to the
 * GetClampCalculationInfo inherited from BeamLType. An element that fails any check yields an
 * empty ClampCalculationResult or None.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.BeamsLogic.TypesLogic;
using BradeLia.Maths;
using MelleVik.Common;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System.ComponentModel.Composition;
using DirectShapeControl.Geometry.Utils;

namespace DirectShapeControl.Geometry.BeamsLogic.Beams
{
    /// <summary>
    /// The MEF export makes this class available to composition under the IBeam contract.
    /// </summary>
    [Export(typeof(IBeam))]
    public class SweptLBeam : BeamLType, IBeam
    {
        #region Implementation of IBeam

        /// <inheritdoc/>
        public bool LocationCurveRequired => true;

        /// <inheritdoc/>
        public bool SweptProfileRequired => true;

        /// <inheritdoc/>
        public BeamTypes BeamType => BeamTypes.LType;

        /// <inheritdoc/>
        public ClampCalculationResult GetBeamGeometry(ClampCalculationInputData inputData)
        {
            // Non-family-instance elements and curved or missing location curves stop here, so the
            // geometry step below always receives a straight Line.
            if (!(inputData.BeamElement is FamilyInstance beam)
                || !(beam.Location is LocationCurve location) || !(location.Curve is Line locationLine)) 
                return new ClampCalculationResult();
            var geometries = GetGeometry(inputData.HostDoc, beam, locationLine);
            if (!geometries.HasValue)
            {
                return new ClampCalculationResult();
            }
            // The tuple's beamLineRightCurve goes in as the second argument, and beamLineLeftCurve
            // goes last, after delta.
            var (leftOffsetingLine, delta, beamLineLeftCurve, beamLineRightCurve) = geometries.Value;
            return GetClampCalculationInfo(leftOffsetingLine, beamLineRightCurve, delta, beamLineLeftCurve, inputData);
        }

        /// <inheritdoc/>
        public BeamTypes GetBeamType(Document doc, Element element, Line locationLine)
        {
            return GetGeometry(doc, element, locationLine).HasValue ? BeamType : BeamTypes.None;
        }

        /// <inheritdoc/>
        public double GetAdditionalStrut(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            return GetAdditionalStrutBaseOnClampCalculations(clampAttachInfo, delta, areDirectionsAligned);
        }

        #endregion

        /// <summary>
        /// Returns null unless the element has a swept profile; otherwise builds a line through the
        /// profile corner plus two transformed profile lines and their Y offset.
        /// </summary>
        private static (Line leftOffsetingLine, double delta,
            Line beamLineLeftCurve, Line beamLineRightCurve)? GetGeometry(Document hostDoc, Element element,
            Line locationLine)
        {
            if (!(element is FamilyInstance beam) || !beam.HasSweptProfile()) return null;
            var profile = beam.GetSweptProfile().GetSweptProfile();
            var lines = profile.Curves.OfType<Line>().ToList();
            var arcs = profile.Curves.OfType<Arc>().ToList();
            // Only a profile of exactly six lines and three arcs is treated as this shape.
            if (lines.Count != 6 || arcs.Count != 3) return null;
            // Lines with any X component (horizontal or slanted) are ranked by length: index 0 is
            // the longest, index 1 the next.
            var topLines = lines.Where(l => !l.Direction.X.IsAlmostEqualTo(0))
                .OrderByDescending(l => l.Length).Take(2).ToList();
            var leftOffsetingLine = topLines[0];
            var beamLineLeftCurve = topLines[1];
            var topLeftShortLines = lines.Where(l => !l.Direction.Y.IsAlmostEqualTo(0));
            if (!topLeftShortLines.Any()) return null;
            // Among lines with any Y component, the shortest is paired with beamLineLeftCurve to
            // locate the corner point in profile coordinates.
            var cornerStart = topLeftShortLines.OrderBy(l=>l.Length).FirstOrDefault();
            var cornerPoint = BeamUtils.GetCornerPointFromLines(beamLineLeftCurve, cornerStart, 1000);
            // delta is measured in profile coordinates before any transform: start Y values of 0.3
            // and 0.1 give 0.2.
            var delta = beamLineLeftCurve.GetEndPoint(0).Y - leftOffsetingLine.GetEndPoint(0).Y;
            var typeTransform = BeamUtils.GetSimpleBeamTypeTransform(hostDoc, beam, locationLine);
            var transform = typeTransform.Transform;
            locationLine = typeTransform.Line;

            // The corner is mapped into model space before the adjusted line is built around it,
            // so both share one coordinate system.
            cornerPoint = transform.OfPoint(cornerPoint);
            var direction = (locationLine.GetEndPoint(1) - locationLine.GetEndPoint(0)).Normalize();
            // Sometimes Revit create beam with longer line location,
            // so we adjust it to the length of the profile line location.
            var adjustedLine = Line.CreateBound(cornerPoint - direction * locationLine.Length / 2,
                cornerPoint + direction * locationLine.Length / 2);
            // The longest profile line ends up in the last slot and the second-longest in the
            // third, both mapped by the type transform.
            return (adjustedLine, delta, 
                GeometryHelper.CreateLineBounded(transform.OfPoint(beamLineLeftCurve.GetEndPoint(0)), transform.OfPoint(beamLineLeftCurve.GetEndPoint(1)), false), 
                GeometryHelper.CreateLineBounded(transform.OfPoint(leftOffsetingLine.GetEndPoint(0)), transform.OfPoint(leftOffsetingLine.GetEndPoint(1)), false));
        }
    }
}
