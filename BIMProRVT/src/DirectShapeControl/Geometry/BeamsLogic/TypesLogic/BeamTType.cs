/*
 * Computes the clamp point for T-shaped beams, which offer two candidate lines, and the strut
 * adjustment that follows from it. Both lines are intersected with the pipe line in the default
 * way, and if neither hits, perpendicularly, where both must hit. One of the two points is then
 * chosen. A default hit, or IgnoreSouthEastDirection, uses the centerline side; otherwise distance
 * to the transform origin decides, with dockable-panel Near or Far requests taking precedence over
 * nearness to the selection point. The chosen point sets the clamp side, closeness, angle and
 * distance.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.BeamsLogic.TypesLogic
{
    public abstract class BeamTType
    {
        protected ClampCalculationResult GetClampCalculationInfo(Line firstLine, Line secondLine, double beamWidth, Line locationLine, ClampCalculationInputData inputData)
        {

            // Without an explicit selection point, the clamp position itself decides which line is
            // nearer.
            XYZ selectionPoint = inputData.SelectionPoint ?? inputData.Position;

            XYZ intersection = XYZ.Zero;
            XYZ secondIntersection = XYZ.Zero;
            bool isDownSideUsed = false;
            bool isSelectionMismatch = false;

            XYZ endUsedDownSide = XYZ.Zero;

            (XYZ Point, bool WasIntersectionFound) tupleFirstLine = TopClampUtils.FindIntersection(firstLine, inputData.PipeLine, inputData.Position);
            (XYZ Point, bool WasIntersectionFound) tupleSecondLine = TopClampUtils.FindIntersection(secondLine, inputData.PipeLine, inputData.Position);

            // A hit on either line is enough here. Each line keeps its own point; when only one
            // line was hit, the preference below picks that line's point.
            if (tupleFirstLine.WasIntersectionFound || tupleSecondLine.WasIntersectionFound)
            {
                intersection = tupleFirstLine.Point;
                secondIntersection = tupleSecondLine.Point;
                isDownSideUsed = true;
            }
            else
            {
                tupleFirstLine = TopClampUtils.FindIntersection(firstLine, inputData.PipeLine, inputData.Position, isPerpendicular: true);
                tupleSecondLine = TopClampUtils.FindIntersection(secondLine, inputData.PipeLine, inputData.Position, isPerpendicular: true);

                if (tupleFirstLine.WasIntersectionFound && tupleSecondLine.WasIntersectionFound)
                {
                    intersection = tupleFirstLine.Point;
                    secondIntersection = tupleSecondLine.Point;
                    isDownSideUsed = false;
                }
                else
                    return new ClampCalculationResult();
            }


            bool useFirst;

            if (isDownSideUsed || inputData.IgnoreSouthEastDirection)
            {
                // The side test uses the first line's point only, so Near and Far choices below
                // are made relative to that line.
                bool leftOfLocationCurve = BeamUtils.IsPointLeftOfBeamCenterline(locationLine, intersection);
                useFirst = IsFirstPreferred(inputData, intersection, secondIntersection, selectionPoint, leftOfLocationCurve, tupleFirstLine.WasIntersectionFound, tupleSecondLine.WasIntersectionFound);
            }
            else
                useFirst = IsFirstPreferred(inputData, intersection, secondIntersection, selectionPoint);

            if (inputData.SelectionPoint != null)
            {
                // Mismatch is true when the selection point and the position disagree on which
                // point is nearer. For example, the selection may be nearer the first point while
                // the position is nearer the second.
                bool conditionSelection = inputData.SelectionPoint.DistanceTo(intersection) < inputData.SelectionPoint.DistanceTo(secondIntersection);
                bool conditionPosition = inputData.Position.DistanceTo(intersection) < inputData.Position.DistanceTo(secondIntersection);

                isSelectionMismatch = conditionSelection != conditionPosition;
            }

            var projectedPoint1 = useFirst ? intersection : secondIntersection;
            var projectedPoint2 = useFirst ? secondIntersection : intersection;

            // The chosen point becomes the clamp point; the direction runs from the other point
            // toward it.
            endUsedDownSide = projectedPoint1;

            var direction2 = projectedPoint1 - projectedPoint2;

            // Default hits and IgnoreSouthEastDirection set the side by whether the chosen point
            // is left of the centerline. Otherwise Near means the chosen point is strictly closer
            // to the transform origin.
            var tTypeSide = (isDownSideUsed || inputData.IgnoreSouthEastDirection)
                                            ? (BeamUtils.IsPointLeftOfBeamCenterline(locationLine, endUsedDownSide)
                                                ? SideTopClampAttachment.Near
                                                : SideTopClampAttachment.Far) : (endUsedDownSide.DistanceTo(inputData.Transform.Origin) < projectedPoint2.DistanceTo(inputData.Transform.Origin)
                                                ? SideTopClampAttachment.Near
                                                : SideTopClampAttachment.Far);

            // This uses a strict comparison, so equal distances give false.
            var isClose = endUsedDownSide.DistanceTo(inputData.Transform.Origin) < projectedPoint2.DistanceTo(inputData.Transform.Origin);
            var angle = BeamUtils.GetClampAngle(direction2, inputData.Transform, inputData.IgnoreSouthEastDirection);

            // Distance is horizontal only, since both points are projected onto the XY plane.
            var distance = inputData.Position.ProjectOntoXYPlane().DistanceTo(endUsedDownSide.ProjectOntoXYPlane());

            return new ClampCalculationResult(endUsedDownSide, distance, beamWidth, angle, isSelectionMismatch, tTypeSide, BeamTypes.TType, true, 0, isClose, isDownSideUsed);
        }

        protected double GetAdditionalStrutBaseOnClampCalculations(ClampCalculationResult clampAttachInfo, double delta, bool areDirectionsAligned)
        {
            // With AdditionalStrut 3 and delta 1, the result is 2 without a mismatch and 4 with
            // one. Aligned directions negate these to -2 and -4.
            if (!clampAttachInfo.IsSelectionMismatch)
            {
                if (!areDirectionsAligned)
                    return clampAttachInfo.AdditionalStrut - delta;
                else
                    return -(clampAttachInfo.AdditionalStrut - delta);
            }
            else
            {
                if (!areDirectionsAligned)
                    return clampAttachInfo.AdditionalStrut + delta;
                else
                    return -(clampAttachInfo.AdditionalStrut + delta);
            }
        }

        private bool IsFirstPreferred(ClampCalculationInputData inputData, XYZ projectedPoint1, XYZ projectedPoint2, XYZ currentPoint, bool isFirstLeft, bool isFirstIntersectionValid, bool isSecondIntersectionValid)
        {
            // When only one line was hit, that line is chosen regardless of panel settings.
            if (!isFirstIntersectionValid || !isSecondIntersectionValid)
                return isFirstIntersectionValid;

            // A Near request takes the first line only if it lies left of the centerline. A Far
            // request takes it only if it lies right. Any other attachment value picks the second
            // line.
            if (inputData.DockablePanelFlag)
                return inputData.SideTopClampAttachment == SideTopClampAttachment.Near && isFirstLeft
                    || inputData.SideTopClampAttachment == SideTopClampAttachment.Far && !isFirstLeft;

            // On equal distances the strict comparison picks the second line.
            return projectedPoint1.DistanceTo(currentPoint) < projectedPoint2.DistanceTo(currentPoint);
        }

        private bool IsFirstPreferred(ClampCalculationInputData inputData, XYZ projectedPoint1, XYZ projectedPoint2, XYZ currentPoint)
        {
            // Near prefers the point strictly closer to the transform origin. Every other
            // attachment value prefers the strictly farther point, and ties go to the second line.
            if (inputData.DockablePanelFlag)
                return inputData.SideTopClampAttachment == SideTopClampAttachment.Near
                    ? projectedPoint1.DistanceTo(inputData.Transform.Origin) < projectedPoint2.DistanceTo(inputData.Transform.Origin)
                    : projectedPoint1.DistanceTo(inputData.Transform.Origin) > projectedPoint2.DistanceTo(inputData.Transform.Origin);

            return projectedPoint1.DistanceTo(currentPoint) < projectedPoint2.DistanceTo(currentPoint);
        }
    }
}
