/*
 * Computes the clamp point, angle and distance for L-shaped beams, shared by derived beam
 * handlers. The profile line is intersected with the pipe line, first in the default way and then
 * perpendicular, and the outcome is recorded in isDownSideUsed. A dockable-panel Center request
 * shifts the point along the bottom line. Any other request gets an angle and a closeness flag
 * from the top line. The strut helper later combines the stored closeness with a caller's delta.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;
using System;

namespace DirectShapeControl.Geometry.BeamsLogic.TypesLogic
{
    public abstract class BeamLType
    {
        protected ClampCalculationResult GetClampCalculationInfo(Line profileLine, Line bottomLine, double beamWidth, Line topLine, ClampCalculationInputData inputData)
        {

            XYZ intersection = XYZ.Zero;
            bool isDownSideUsed = false;

            (XYZ Point, bool WasIntersectionFound) tuple = TopClampUtils.FindIntersection(profileLine, inputData.PipeLine, inputData.Position);

            // The first search is the default side and sets isDownSideUsed to true; only when it
            // misses is the perpendicular search tried, which leaves the flag false.
            if (tuple.WasIntersectionFound)
                isDownSideUsed = true;
            else
            {
                tuple = TopClampUtils.FindIntersection(profileLine, inputData.PipeLine, inputData.Position, isPerpendicular: true);

                if (tuple.WasIntersectionFound)
                    isDownSideUsed = false;
            }

            if (!tuple.WasIntersectionFound)
                return new ClampCalculationResult();

            intersection = tuple.Point;

            if (inputData.DockablePanelFlag && inputData.SideTopClampAttachment == SideTopClampAttachment.Center)
            {
                // The direction runs from the bottom line's end to its start, and the point moves
                // half the line's length. For a length of 2 it moves 1 unit toward the start.
                XYZ direction = (bottomLine.GetEndPoint(0) - bottomLine.GetEndPoint(1)).Normalize();
                double delta = bottomLine.Length / 2;

                intersection += direction * delta;

                double dis = inputData.Position.ProjectOntoXYPlane().DistanceTo(intersection.ProjectOntoXYPlane());

                return new ClampCalculationResult(intersection, dis, beamWidth, 0, false, SideTopClampAttachment.Center, BeamTypes.LType, false, 0, true, isDownSideUsed);
            }

            var topLineStart = topLine.GetEndPoint(0);
            var topLineEnd = topLine.GetEndPoint(1);

            // The direction points toward whichever top-line endpoint is nearer the intersection;
            // on a tie it points toward the start.
            var direction2 = topLineStart.DistanceTo(intersection) > topLineEnd.DistanceTo(intersection)
                ? topLineEnd - topLineStart
                : topLineStart - topLineEnd;

            // This is true when the start is at least as close to the clamp position as the end,
            // so ties count as close.
            var isClose = !(topLineStart.DistanceTo(inputData.Position) > topLineEnd.DistanceTo(inputData.Position));

            var angle = BeamUtils.GetClampAngle(direction2, inputData.Transform, inputData.IgnoreSouthEastDirection);

            var distance = inputData.Position.ProjectOntoXYPlane().DistanceTo(intersection.ProjectOntoXYPlane());

            // The bottom line length goes into the slot where the Center branch passes 0.
            return new ClampCalculationResult(intersection, distance, beamWidth, angle, true, SideTopClampAttachment.Near, BeamTypes.LType, false, bottomLine.Length, isClose, isDownSideUsed);
        }


        protected double GetAdditionalStrutBaseOnClampCalculations(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            // With AdditionalStrut 2 and delta 0.5, the result is 2.5 when neither aligned nor
            // close, and 1.5 when close. Aligned directions negate these to -2.5 and -1.5.
            if (!areDirectionsAligned)
            {
                if (!clampAttachInfo.IsClose)
                    return clampAttachInfo.AdditionalStrut + delta;
                else
                    return clampAttachInfo.AdditionalStrut - delta;
            }
            else
            {
                if (!clampAttachInfo.IsClose)
                    return -clampAttachInfo.AdditionalStrut - delta;
                else
                    return -clampAttachInfo.AdditionalStrut + delta;
            }

        }
    }
}
