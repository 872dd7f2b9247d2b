/*
 * Base for C-type beam clamp placement: GetClampCalculationInfo finds where the pipe meets a beam
 * profile line and packs position, horizontal distance and rotation into a ClampCalculationResult,
 * and GetAdditionalStrutBaseOnClampCalculations adjusts the strut length from that result.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.BeamsLogic.TypesLogic
{
    public abstract class BeamCType
    {
        /// <summary>
        /// Returns a default ClampCalculationResult when FindIntersection succeeds for neither flag
        /// value.
        /// </summary>
        protected ClampCalculationResult GetClampCalculationInfo(Line profileLine, Line bottomLine, double beamWidth,
           ClampCalculationInputData inputData)
        {
            bool topOfBeam = false;

            (XYZ intersection, bool hasIntersection) = TopClampUtils.FindIntersection(profileLine,
                inputData.PipeLine, inputData.Position, false);
            // topOfBeam ends up true only when the call with false succeeds; the call with true
            // runs just as a fallback.
            if (hasIntersection)
            {
                topOfBeam = true;
            }
            else
            {
                (intersection, hasIntersection) = TopClampUtils.FindIntersection(profileLine,
                                inputData.PipeLine, inputData.Position, true);
                if (hasIntersection)
                {
                    topOfBeam = false;
                }
            }

            if (!hasIntersection)
            {
                return new ClampCalculationResult();
            }

            // For centre attachment from the panel, the point is shifted half the bottom line's
            // length along it and the result carries angle 0.
            if (inputData.DockablePanelFlag && inputData.SideTopClampAttachment == SideTopClampAttachment.Center)
            {
                XYZ direction = (bottomLine.GetEndPoint(1) - bottomLine.GetEndPoint(0)).Normalize();
                double distancе = bottomLine.Length / 2;
                intersection += direction * distancе;

                return new ClampCalculationResult(intersection, GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(intersection)), beamWidth,
                       0, false, SideTopClampAttachment.Center, BeamTypes.CType, false, bottomLine.Length, true, topOfBeam);
            }
            XYZ startPoint = bottomLine.GetEndPoint(0);
            XYZ endPoint = bottomLine.GetEndPoint(1);

            // The direction points toward whichever bottom line end is nearer the intersection; a
            // tie picks the start.
            var orientationDirection = startPoint.DistanceTo(intersection) > endPoint.DistanceTo(intersection)
                                ? endPoint - startPoint
                                : startPoint - endPoint;

            // Ties in distance from the position count as near the start.
            bool isNear = startPoint.DistanceTo(inputData.Position) <= endPoint.DistanceTo(inputData.Position);
            double rotationAngle = BeamUtils.GetClampAngle(orientationDirection, inputData.Transform, inputData.IgnoreSouthEastDirection);

            return new ClampCalculationResult(intersection, GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(intersection)), beamWidth,
                        rotationAngle, true, SideTopClampAttachment.Near, BeamTypes.CType, inputData.TopOfBeam, 0, isNear, topOfBeam);
        }

        /// <summary>
        /// Aligned directions negate the non-aligned result. Example: strut 10, delta 2: not
        /// aligned gives 8 if close, 12 if not; aligned gives -8 and -12.
        /// </summary>
        protected double GetAdditionalStrutBaseOnClampCalculations(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            if (!areDirectionsAligned)
            {
                return clampAttachInfo.IsClose ? clampAttachInfo.AdditionalStrut - delta : clampAttachInfo.AdditionalStrut + delta;
            }
            else
            {
                return !clampAttachInfo.IsClose ? -clampAttachInfo.AdditionalStrut - delta : -clampAttachInfo.AdditionalStrut + delta;
            }
        }
    }
}
