/*
 * Works out where a pipe clamp sits on an I-type beam. GetClampCalculationInfo intersects the pipe
 * line with two profile lines through TopClampUtils.FindIntersection, first with its last argument
 * false and, only if neither line hits, again with true. The resulting pair of points either gives
 * a midpoint for a docked center attachment, or an IsFirstPreferred overload picks one as the
 * clamp position while the other sets the direction for the clamp angle.
 * GetAdditionalStrutBaseOnClampCalculations turns a result's AdditionalStrut into a signed length.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Geometry.Utils;
using DirectShapeModel;
using DirectShapeModel.Enums;

namespace DirectShapeControl.Geometry.BeamsLogic.TypesLogic
{
    public abstract class BeamIType
    {
        /// <summary>
        /// Returns a default ClampCalculationResult when neither intersection pass gives usable
        /// points.
        /// </summary>
        protected ClampCalculationResult GetClampCalculationInfo(Line profileLine1, Line profileLine2, double beamWidth, Line locationLine, ClampCalculationInputData inputData)
        {
            XYZ clampPosition = XYZ.Zero;
            XYZ firstPoint = XYZ.Zero;
            XYZ secondPoint = XYZ.Zero;
            bool isSelectionMismatch = false;
            XYZ targetPointForSelect = inputData.SelectionPoint ?? inputData.Position;
            bool isOppositeDirectionExpected = false;

            var (projectedPoint1, isIntersected1) = TopClampUtils.FindIntersection(profileLine1, inputData.PipeLine, inputData.Position, false);
            var (projectedPoint2, isIntersected2) = TopClampUtils.FindIntersection(profileLine2, inputData.PipeLine, inputData.Position, false);

            // One hit is enough on the first pass, so one of the two points may come from a failed
            // intersection; the flag-aware IsFirstPreferred overload then returns the valid one.
            if (isIntersected1 || isIntersected2)
            {
                firstPoint = projectedPoint1;
                secondPoint = projectedPoint2;
                isOppositeDirectionExpected = true;
            }
            else
            {
                (projectedPoint1, isIntersected1) = TopClampUtils.FindIntersection(profileLine1, inputData.PipeLine, inputData.Position, true);
                (projectedPoint2, isIntersected2) = TopClampUtils.FindIntersection(profileLine2, inputData.PipeLine, inputData.Position, true);
                // The second pass needs both lines to hit, otherwise the whole calculation gives a
                // default result.
                if (isIntersected1 && isIntersected2)
                {
                    firstPoint = projectedPoint1;
                    secondPoint = projectedPoint2;
                    isOppositeDirectionExpected = false;
                }
                else
                {
                    return new ClampCalculationResult();
                }
            }

            // A docked center attachment skips the side choice: the clamp goes at the midpoint
            // with angle 0, and its strut is the distance from Position to that midpoint after
            // both pass through ProjectOntoXYPlane.
            if (inputData.DockablePanelFlag && inputData.SideTopClampAttachment == SideTopClampAttachment.Center)
            {
                XYZ center = (firstPoint + secondPoint) * 0.5;
                double additionalStrut = GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(center));

                return new ClampCalculationResult(
                    center,
                    additionalStrut,
                    beamWidth,
                    0,
                    false,
                    SideTopClampAttachment.Center,
                    BeamTypes.IType,
                    false,
                    firstPoint.DistanceTo(secondPoint),
                    true,
                    isOppositeDirectionExpected
                );
            }

            bool taxiFlag;
            if (isOppositeDirectionExpected || inputData.IgnoreSouthEastDirection)
            {
                bool leftFlag = BeamUtils.IsPointLeftOfBeamCenterline(locationLine, firstPoint);
                taxiFlag = IsFirstPreferred(inputData, firstPoint, secondPoint, targetPointForSelect, leftFlag, isIntersected1, isIntersected2);
            }
            else
            {
                taxiFlag = IsFirstPreferred(inputData, firstPoint, secondPoint, targetPointForSelect);
            }

            // Mismatch means the selection point and Position lie nearest to different points,
            // e.g. selection nearer firstPoint but Position nearer secondPoint.
            if (inputData.SelectionPoint is not null)
            {
                bool selectionValue = inputData.SelectionPoint.DistanceTo(firstPoint) < inputData.SelectionPoint.DistanceTo(secondPoint);
                bool positionValue = inputData.Position.DistanceTo(firstPoint) < inputData.Position.DistanceTo(secondPoint);
                isSelectionMismatch = selectionValue != positionValue;
            }

            XYZ mainPoint = taxiFlag ? firstPoint : secondPoint;
            XYZ secondaryPoint = taxiFlag ? secondPoint : firstPoint;

            clampPosition = mainPoint;
            XYZ vector = mainPoint - secondaryPoint;
            // Cast from 1 or 2: by centerline side in the same cases as the taxiFlag choice,
            // otherwise 1 when the clamp position is nearer the transform origin than the other
            // point.
            SideTopClampAttachment sideAttachment = (SideTopClampAttachment)(isOppositeDirectionExpected || inputData.IgnoreSouthEastDirection
                ? (BeamUtils.IsPointLeftOfBeamCenterline(locationLine, clampPosition) ? 1 : 2)
                : (clampPosition.DistanceTo(inputData.Transform.Origin) < secondaryPoint.DistanceTo(inputData.Transform.Origin) ? 1 : 2));
            bool isMainPointClosedToTransform = clampPosition.DistanceTo(inputData.Transform.Origin) <
                secondaryPoint.DistanceTo(inputData.Transform.Origin);
            double clampAngle = BeamUtils.GetClampAngle(
                vector,
                inputData.Transform,
                inputData.IgnoreSouthEastDirection);

            return new ClampCalculationResult(
                clampPosition,
                GeometryUtils.ProjectOntoXYPlane(inputData.Position).DistanceTo(GeometryUtils.ProjectOntoXYPlane(clampPosition)),
                beamWidth,
                clampAngle,
                isSelectionMismatch,
                sideAttachment,
                BeamTypes.IType,
                inputData.TopOfBeam,
                firstPoint.DistanceTo(secondPoint),
                isMainPointClosedToTransform,
                isOppositeDirectionExpected
            );
        }

        /// <summary>
        /// Subtracts delta normally, adds it on a selection mismatch, and negates when directions
        /// are aligned; strut 2.0 and delta 0.5 give -1.5 when aligned without mismatch, and 2.5
        /// when not aligned with mismatch.
        /// </summary>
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

        private bool IsFirstPreferred(ClampCalculationInputData inputData, XYZ projectedPoint1, XYZ projectedPoint2, XYZ currentPoint, bool isFirstLeft, bool isFirstIntersectionValid, bool isSecondIntersectionValid)
        {
            // If only one intersection is valid, that point wins; if both are invalid, false
            // selects the second point.
            if (!isFirstIntersectionValid || !isSecondIntersectionValid)
                return isFirstIntersectionValid ? true : false;

            // Near prefers the first point when it lies left of the beam centerline, Far when it
            // lies right; any other attachment value yields false.
            if (inputData.DockablePanelFlag)
                return (inputData.SideTopClampAttachment == SideTopClampAttachment.Near & isFirstLeft) || 
                    (inputData.SideTopClampAttachment == SideTopClampAttachment.Far && !isFirstLeft);

            return projectedPoint1.DistanceTo(currentPoint) < projectedPoint2.DistanceTo(currentPoint);
        }

        private bool IsFirstPreferred(ClampCalculationInputData inputData, XYZ projectedPoint1, XYZ projectedPoint2, XYZ currentPoint)
        {
            // Here Near takes the point nearer the transform origin and any other value the
            // farther one; a tie selects the second point.
            if (inputData.DockablePanelFlag)
                return inputData.SideTopClampAttachment == SideTopClampAttachment.Near
                    ? projectedPoint1.DistanceTo(inputData.Transform.Origin) < projectedPoint2.DistanceTo(inputData.Transform.Origin)
                    : projectedPoint1.DistanceTo(inputData.Transform.Origin) > projectedPoint2.DistanceTo(inputData.Transform.Origin);
            return projectedPoint1.DistanceTo(currentPoint) < projectedPoint2.DistanceTo(currentPoint);
        }
    }
}
