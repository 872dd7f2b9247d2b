/*
 * Static helpers for editing and placing hanger DirectShapes on MEP runs. The command entry points
 * open a TransactionGroup, drive the selection steps of an EditAssignmentViewController, and then
 * make each change in its own inner transaction. At the end they assimilate the group or roll it
 * back. Alignment sorts hangers along a pipe's line, snaps the nearest hanger onto each reference
 * hanger's projection, and then spaces the rest outward by the reference spacing. Transform
 * helpers pick a centerline and a direction for straight runs, elbows, P-traps and flex ducts.
 * Traversal helpers store each computed run in a caller-supplied list, so later lookups on the
 * same run reuse it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using Constants = DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using Galrinix;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using BradeLia.Maths;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal;
using BradeLia.Traversal.Revit;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Line = Autodesk.Revit.DB.Line;
using Plane = Autodesk.Revit.DB.Plane;

namespace DirectShapeControl.Utils
{
    public static partial class HangerAlignUtils
    {
        /// <summary>
        /// Shared default placement rule, built once from fixed lengths in fractional foot-inches,
        /// a zero angle, a zero count and even-size grouping of parallel runs.
        /// </summary>
        internal readonly static DirectHangerPlacementRuleModel DefaultRule = new DirectHangerPlacementRuleModel(new Length(10, LengthUnits.FractionalFootInches), new Length(1, LengthUnits.FractionalFootInches), new Length(10, LengthUnits.FractionalFootInches), new Angle(0, AngleUnits.Radians), 0, ParallelRunGrouping_SplitType.EvenGroupSize);

        /// <summary>
        /// Lets the user pick a hanger group and then the services to detach from it. Every
        /// selected hanger is dissociated inside one transaction, and the enclosing group keeps or
        /// discards the whole change depending on the last ReassignResult.
        /// </summary>
        public static Result StartRemovingGalrinixBySelectedHangers(UIDocument uIDoc)
        {
            var controller = new EditAssignmentViewController(uIDoc);
            // The group merges the inner transactions into one undoable step on Assimilate, or
            // discards all of them on RollBack.
            using (TransactionGroup transgr = new TransactionGroup(uIDoc.Document, Constants.Transactions.ELEMENT_ALIGNMENT))
            {
                transgr.Start();

                // Written inside the lambda and read in finally. It stays Success when a selection
                // step returns early, so those exits assimilate a group that holds no changes.
                ReassignResult result = ReassignResult.Success;
                try
                {
                    // The early returns below still run the finally block, so the cache is cleared
                    // and the controller is disposed on cancel too.
                    var show = controller.StartSelectHangersGroup(false);
                    if (show != Result.Succeeded) return show;
                    var hangerSelected = controller.StartSelectGalrinixToRemoveFromHangers();
                    if (hangerSelected != Result.Succeeded) return hangerSelected;

                    // Deferred query that is evaluated inside the transaction; ids that don't
                    // resolve to a DirectShape are dropped.
                    var hangers = controller.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null);
                    uIDoc.Document.WrapInTransaction(() =>
                    {
                        foreach (var dh in hangers)
                        {
                            var reassignController = new ReassignGalrinixController(dh);
                            // The return leaves only the lambda. The failing result then reaches
                            // finally, which rolls back the whole group, including hangers that
                            // were dissociated before the failure.
                            result = reassignController.Dissociate(controller.GalrinixToReassign);
                            if (result != ReassignResult.Success)
                                return;
                        }
                    }, Constants.Transactions.DIRECT_SHAPE_HANGER_UNASSIGNMENT);

                    ReassignGalrinixController.ShowLastErrors();
                }
                finally
                {
                    // Cleared on every outcome, so cached hanger settings don't outlive this
                    // command whether its changes were kept or rolled back.
                    HangerSettingsCache.Instance(uIDoc.Document).ClearCache();
                    controller.Dispose();

                    if (result == ReassignResult.Success)
                    {
                        transgr.Assimilate();
                    }
                    else
                    {
                        transgr.RollBack();
                    }
                }
            }

            // Reached only after both selection steps complete. Whether reassignment succeeded
            // shows up as assimilate versus rollback, not in this return value.
            return Result.Succeeded;
        }

        /// <summary>
        /// Counterpart of the removal command. It uses the plain hanger selection step with true
        /// instead of the group step, and calls Assign for each hanger.
        /// </summary>
        public static Result StartAddingGalrinixBySelectedHangers(UIDocument uIDoc)
        {
            var controller = new EditAssignmentViewController(uIDoc);
            using (TransactionGroup transgr = new TransactionGroup(uIDoc.Document, Constants.Transactions.ELEMENT_ALIGNMENT))
            {
                transgr.Start();
                ReassignResult result = ReassignResult.Success;
                try
                {
                    var show = controller.StartSelectHangers(true);
                    if (show != Result.Succeeded) return show;
                    var hangerSelected = controller.StartSelectGalrinixToAddToHangers();
                    if (hangerSelected != Result.Succeeded) return hangerSelected;

                    var hangers = controller.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null);
                    uIDoc.Document.WrapInTransaction(() =>
                    {
                        foreach (var dh in hangers)
                        {
                            var reassignController = new ReassignGalrinixController(dh);
                            result = reassignController.Assign(controller.GalrinixToReassign);
                            if (result != ReassignResult.Success)
                                return;
                        }
                    }, Constants.Transactions.DIRECT_SHAPE_HANGER_ASSIGNMENT);

                    ReassignGalrinixController.ShowLastErrors();
                }
                finally
                {
                    HangerSettingsCache.Instance(uIDoc.Document).ClearCache();
                    controller.Dispose();

                    // Same rule as removal: a failure on any hanger discards the assignments
                    // already made to earlier hangers.
                    if (result == ReassignResult.Success)
                    {
                        transgr.Assimilate();
                    }
                    else
                    {
                        transgr.RollBack();
                    }
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Two-step alignment command. The first step picks the pipes whose hangers will move, and
        /// the second picks a reference pipe with its hangers. Each other pipe then has its own
        /// hangers aligned to the reference spacing.
        /// </summary>
        public static Result RunAlignSingleHangers(UIDocument uIDoc)
        {
            var controller = new EditAssignmentViewController(uIDoc);
            using (TransactionGroup transgr = new TransactionGroup(uIDoc.Document, Constants.Transactions.ALIGN_HANGERS))
            {
                transgr.Start();

                try
                {
                    var show = controller.StartCustomSelectAlignmentFirstStep(false, Constants.UI.OptionBarMsg.SELECT_PIPES_WITH_HANGERS, true, true, HangerAssignmentTypes.SINGLE);
                    // Only Cancelled aborts here; any other non-success result carries on to the
                    // second step.
                    if (show == Result.Cancelled)
                    {
                        transgr.RollBack();
                        return Result.Cancelled;
                    }

                    var pipes = controller.SelectedGalrinix.ToList();
                    // Read now, because the same SelectedHangersIds property is read again after
                    // the second step to get the reference hangers.
                    var hangerSelected = controller.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null).ToList();

                    var pipeSelection = controller.StartCustomSelectAlignmentSecondStep(pipes.Select(e => e.Id).ToList(), true, Constants.UI.OptionBarMsg.SELECT_REFERENCE_PIPE_WITH_HANGERS, false, HangerAssignmentTypes.SINGLE);
                    if (pipeSelection == Result.Cancelled)
                    {
                        transgr.RollBack();
                        return Result.Cancelled;
                    }
                    var hangerReferenceSelected = controller.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null).ToList();

                    // At least two reference hangers are required, because the spacing step is the
                    // distance between the first two.
                    if (hangerReferenceSelected.Count < 2 || controller.SelectedGalrinix.IsNullOrEmpty())
                    {
                        transgr.RollBack();
                        return Result.Failed;
                    }

                    var pipesToAlign = new Dictionary<Element, List<DirectShape>>();
                    foreach (var pipe in pipes)
                    {
                        // A pipe that was also picked as a reference keeps its hangers in place.
                        if (!controller.SelectedGalrinix.Any(x => x.Id == pipe.Id))
                        {
                            var hangersForAligment = hangerSelected
                                                           .Where(h =>
                                                           {
                                                               var mepIds = HangerParametersUtils.GetHangerProperties(h).MepIds.ToList();
                                                               // Only the first assigned MEP id is compared. A
                                                               // hanger that lists this pipe second is not aligned
                                                               // with it.
                                                               return mepIds.Any() && mepIds.FirstOrDefault() == pipe.UniqueId;
                                                           })
                                                           .ToList();

                            pipesToAlign.Add(pipe, hangersForAligment);
                        }
                    }

                    foreach (var pipeToAlign in pipesToAlign)
                    {
                        AlignSingleHangers(uIDoc.Document, pipeToAlign.Key, pipeToAlign.Value, hangerReferenceSelected);
                    }

                    transgr.Assimilate();
                    return Result.Succeeded;
                }
                catch (Exception e)
                {
                    transgr.RollBack();
                    Log.Instance.Error(e);
                    return Result.Failed;
                }
                finally
                {
                    controller.Dispose();
                }
            }
        }

        /// <summary>
        /// Sorts the reference hangers and the hangers to move by their projection parameter on
        /// this pipe's line. It snaps hangers onto the reference positions and then spaces the
        /// leftover hangers by the reference step. Example: sorted reference origins 4 ft apart
        /// give step = 4 ft, measured as the straight distance between origins, not along the pipe.
        /// </summary>
        private static void AlignSingleHangers(Document doc, Element pipe, List<DirectShape> hangersForAligment, List<DirectShape> referenceHangers)
        {
            if (referenceHangers.Count < 2)
                return;
            // The link transform comes from the first reference hanger's settings and is also
            // applied to the line of the pipe being aligned.
            var hanger = referenceHangers.FirstOrDefault();
            var hSettings = hanger?.GetHangerProperties();
            if (hSettings == null)
                return;
            var docInfo = HangerUtils.GetDocumentInfo(doc, hSettings);
            Line pipeLine = pipe.GetTransformedLocationCurveLine(docInfo.GetRevitLinkTransform());
            if (pipeLine == null)
                return;

            // Curve.Project returns the closest point on the bound line, so a hanger beyond an end
            // sorts as if it sat at that end.
            referenceHangers = referenceHangers.OrderBy(e => pipeLine.Project(e.ExtractHangerTransform().Origin).Parameter).ToList();
            hangersForAligment = hangersForAligment.OrderBy(e => pipeLine.Project(e.ExtractHangerTransform().Origin).Parameter).ToList();
            var step = referenceHangers[0]
                             .ExtractHangerTransform()
                             .Origin.DistanceTo(
                                  referenceHangers[1]
                                    .ExtractHangerTransform()
                                    .Origin);
            var alignedPoints = new List<XYZ>();
            var movedHangers = new HashSet<DirectShape>();
            AlignPosibleHangers(doc, referenceHangers, pipeLine, hangersForAligment, movedHangers, alignedPoints);

            var remaining = hangersForAligment.Where(e => !movedHangers.Contains(e)).ToList();
            var first = XYZ.Zero;
            var last = XYZ.Zero;
            XYZ direction = XYZ.Zero;
            // Both points lie on the pipe line, in reference order. direction = first - last
            // points back past the first point. Example along X: points at 4 and 8 give direction
            // -X, so the next slots are 0 beyond first and 12 beyond last.
            if (alignedPoints.Count >= 2)
            {
                first = alignedPoints.First();
                last = alignedPoints.Last();
                direction = (first - last).Normalize();
            }
            else if (alignedPoints.Count == 1)
            {
                // With one aligned point, direction points toward the farther pipe end. Example:
                // pipe 0..20 and point at 5 give +X, so later slots lie at 5 + step on one side
                // and 5 - step on the other.
                var alignpoint = alignedPoints[0];
                var start = pipeLine.GetEndPoint(0);
                var end = pipeLine.GetEndPoint(1);
                first = last = alignpoint;
                direction = (alignpoint.DistanceTo(start) < alignpoint.DistanceTo(end)) ? end - alignpoint : start - alignpoint;
                direction = direction.Normalize();
            }
            else
            {
                // No reference projected strictly inside this pipe, or no hanger was left to snap,
                // so there is nothing to space from.
                return;
            }

            // first and last advance as slots are filled; the returned count of unplaced hangers
            // is not used here.
            MoveHangersByOffset(doc, remaining, movedHangers, pipeLine, direction, step, ref last, ref first);
        }

        /// <summary>
        /// Stores removedHangers on each hanger, rebuilds its conditions against this single pipe,
        /// and refreshes snapping at its current origin. Settings and the realigned transform are
        /// written only when the refreshed settings still list an MEP id.
        /// </summary>
        private static void UpdateHangersProps(Document doc, Element pipe, HashSet<DirectShape> hangers, int removedHangers)
        {
            doc.WrapInTransaction(() =>
            {
                foreach (var hanger in hangers)
                {
                    var settings = hanger.GetHangerProperties();
                    settings.RemovedHangers = removedHangers;
                    var galrinix = new List<Element> { pipe };
                    settings = hanger.RefreshConditionsSettings(settings, galrinix);
                    var hangerManager = new HangerBuilderManager(doc, hanger, settings);
                    var placementPoint = hanger.ExtractHangerTransform().Origin;
                    hangerManager.RefreshSnappingProperties(placementPoint, galrinix);
                    if (settings.MepIds.Any())
                    {
                        var transf = hangerManager.GetNewAlignedDirectShapeTransform(placementPoint);
                        hanger.SetHangerProperties(settings);
                        if (transf != null)
                        {
                            hanger.UpdateHanger(transf);
                        }
                    }
                }
            }, "Update hannger props by Aligment");

        }

        /// <summary>
        /// Greedy snapping in reference order. Each reference whose projection falls strictly
        /// inside the pipe claims the closest hanger (3D distance) that has not been moved yet, and
        /// that hanger is moved exactly onto the projected point. Each hanger moves at most once;
        /// when there are more references than hangers, the extra references add no points.
        /// </summary>
        private static void AlignPosibleHangers(Document doc, List<DirectShape> referenceElements, Line pipeLine, List<DirectShape> elementsToMove, HashSet<DirectShape> moved, List<XYZ> alignedPoints)
        {
            foreach (var refDh in referenceElements)
            {
                var point = pipeLine.Project(refDh.ExtractHangerTransform().Origin).XYZPoint;
                // A projection equal to an end point means the reference lies at or beyond that
                // end of this pipe, so it is not used as a slot.
                if (point.IsAlmostEqualTo(pipeLine.GetEndPoint(0)) || point.IsAlmostEqualTo(pipeLine.GetEndPoint(1)))
                {
                    continue;
                }

                DirectShape nearest = null;
                double shortestDistance = double.MaxValue;

                foreach (var e in elementsToMove)
                {
                    if (!moved.Contains(e))
                    {
                        var distance = e
                                       .ExtractHangerTransform()
                                       .Origin.DistanceTo(
                                            point);
                        if (distance < shortestDistance)
                        {
                            shortestDistance = distance;
                            nearest = e;
                        }
                    }
                }

                if (nearest != null)
                {
                    var direction = point - nearest.ExtractHangerTransform().Origin;
                    MoveHanger(doc, nearest, direction);
                    moved.Add(nearest);
                    // alignedPoints keeps reference order, which is the order along the pipe;
                    // AlignSingleHangers relies on that for its first and last points.
                    alignedPoints.Add(point);
                }
            }
        }

        /// <summary>
        /// Places each remaining hanger, in sorted order, into the next free slot beyond either end
        /// of the aligned points, using whichever slot is closer to the hanger. Returns how many
        /// hangers stayed put. Example on pipe 0..20 with slots at 4 and 8 and step 4: a hanger at
        /// 15 goes to 12, and one at 18 goes to 16. For one at 19.5 the closer slot, 20, is an end,
        /// so it is counted.
        /// </summary>
        private static int MoveHangersByOffset(Document doc, List<DirectShape> remaining, HashSet<DirectShape> movedHangers, Line pipeLine, XYZ direction, double step, ref XYZ last, ref XYZ first)
        {
            var start = pipeLine.GetEndPoint(0);
            var end = pipeLine.GetEndPoint(1);
            int count = 0;
            foreach (var e in remaining)
            {
                XYZ curFirst = first + (direction * step);
                XYZ curLast = last + ((-direction) * step);
                var position = e.ExtractHangerTransform().Origin;
                var curLastNormal = pipeLine.Project(curLast).XYZPoint;
                var curFirstNormal = pipeLine.Project(curFirst).XYZPoint;
                // If the closer slot is invalid, the else-if fails as well because its distance
                // test is reversed. The hanger then stays put rather than taking the farther valid
                // slot, and an exact tie also stays put.
                if (position.DistanceTo(curLast) < position.DistanceTo(curFirst)
                    && !curLastNormal.IsAlmostEqualTo(start) && !curLastNormal.IsAlmostEqualTo(end))
                {
                    var directionOffset = curLast - position;
                    MoveHanger(doc, e, directionOffset);
                    movedHangers.Add(e);
                    // Advancing last makes the next hanger that picks this side land one further
                    // step out.
                    last = curLast;
                }
                else if (position.DistanceTo(curLast) > position.DistanceTo(curFirst)
                    && !curFirstNormal.IsAlmostEqualTo(start) && !curFirstNormal.IsAlmostEqualTo(end))
                {
                    var directionOffset = curFirst - position;
                    MoveHanger(doc, e, directionOffset);
                    movedHangers.Add(e);
                    first = curFirst;
                }
                else
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Creates extra hangers every step from last along direction until a projected point
        /// reaches a pipe end. Each new hanger uses cloned settings from lastHangerSettings. last
        /// is a local copy, so the caller's point does not move.
        /// </summary>
        private static List<DirectShape> CreateNewHangerForAligment(Document doc, XYZ last, XYZ direction, Line pipeLine, HangerSettings lastHangerSettings, double step, Element pipe, int removedHangers)
        {
            var hangers = new List<DirectShape>();
            while (true)
            {
                var current = last + (direction * step);
                var point = pipeLine.Project(current).XYZPoint;
                if (point.IsAlmostEqualTo(pipeLine.GetEndPoint(0)) || point.IsAlmostEqualTo(pipeLine.GetEndPoint(1)))
                {
                    break;
                }

                var newSettings = lastHangerSettings.Clone();
                // With empty DirectionData, FirstOrDefault gives a default pair with a null key
                // and a false value. The pipe's own direction is then used and negated.
                var offsetNeighbor = newSettings.SpacingAndOffsets.DirectionData.FirstOrDefault();
                var splitter = new HangerBuilderManager(doc, null, newSettings);
                splitter.RefreshSnappingProperties(point, newSettings.MepIds.Select(mepId => doc.GetElement(mepId)));

                var dir = ((offsetNeighbor.Key == null ? pipe : doc.GetElement(offsetNeighbor.Key)).GetLocationCurveLine()).Direction.AsVector3();
                if (!offsetNeighbor.Value)
                {
                    dir = dir.Negate();
                }

                var pipeDir = (pipe.GetLocationCurveLine()).Direction.AsVector3();
                // Entries for ids no longer assigned are dropped and replaced by one entry for the
                // pipe. Its value records whether dir matches the pipe direction within the angle
                // tolerance.
                foreach (var mepId in newSettings.SpacingAndOffsets.DirectionData.Keys.ToList())
                {
                    if (!newSettings.MepIds.Contains(mepId))
                    {
                        newSettings.SpacingAndOffsets.DirectionData.Remove(mepId);
                        if (!newSettings.SpacingAndOffsets.DirectionData.ContainsKey(pipe.UniqueId))
                            newSettings.SpacingAndOffsets.DirectionData.Add(pipe.UniqueId, dir.IsAlmostEqualTo_Direction(pipeDir, Constants.Geometry.DEFAULT_ANGLE_TOLERANCE));
                    }
                }

                newSettings.IsExtraHanger = true;

                // Fills direction entries for any assigned ids still missing, after the stale ones
                // above are gone.
                UpdateDirectionInformation(doc, newSettings, dir);
                var transSplit = splitter.GetNewAlignedDirectShapeTransform(point);
                var hanger = HangerUtils.CreateHanger(doc, newSettings, transSplit, pipe.GetCategory(), false);
                hangers.Add(hanger);
                last = point;
            }

            return hangers;
        }

        /// <summary>
        /// Each move is its own transaction. Inside a caller's TransactionGroup they are merged or
        /// discarded together with it.
        /// </summary>
        private static void MoveHanger(Document doc, DirectShape dh, XYZ offset)
        {
            doc.WrapInTransaction(() => { dh.Location.Move(offset); }, "Move Hanger by Aligment");
        }

        private static void RemoveHanger(Document doc, DirectShape e)
        {
            doc.WrapInTransaction(() => { doc.Delete(e.Id); }, "Remove Hanger by Aligment");
        }

        /// <summary>
        /// Horizontal distance from position to the run axis through the group center, with the
        /// axis taken along the first service's line. Example: center at the origin, run along X,
        /// position (0.5, 3, 2) projects to (0.5, 0, 0), which becomes (0.5, 0, 2), giving 3. The
        /// group must hold at least one service, because First() is used.
        /// </summary>
        internal static double DistanceToCenter(RuleGroup galrinixGroup, XYZ position)
        {
            var mepCurve = galrinixGroup.AllGalrinix.First().GetLocationCurveLine();

            var center = galrinixGroup.Center;
            XYZ unitDir = mepCurve.Direction.Normalize();
            Line perpLine = Line.CreateBound(center, center + unitDir);
            XYZ projectedPoint = position.ProjectOnto(perpLine);
            var projectedPerpXyz = new XYZ(projectedPoint.X, projectedPoint.Y, position.Z);
            return position.DistanceTo(projectedPerpXyz);
        }

        internal static void UpdateSplittedAssignment(Document document, XYZ hangerOrigin, HangerSettings settings, Transform revitLinkTransform)
        {
            // Uses a fresh traversal list, so nothing is shared with other calls.
            UpdateSplittedAssignment(document, hangerOrigin, settings, revitLinkTransform, new List<IEnumerable<Element>>());
        }

        /// <summary>
        /// After a run is split into several elements, points the hanger at the element of each of
        /// its runs that now lies under it. Ids that no longer resolve are kept as they are. The
        /// traversals are kept in existenceTraverses, so hangers on one run share one traversal.
        /// </summary>
        internal static void UpdateSplittedAssignment(Document document, XYZ hangerOrigin, HangerSettings settings, Transform revitLinkTransform, List<IEnumerable<Element>> existenceTraverses)
        {
            var mepIds = new List<string>();
            foreach (var mepId in settings.MepIds)
            {
                var mep = document.GetElement(mepId);
                if (mep == null)
                {
                    mepIds.Add(mepId);
                    continue;
                }

                // The filter accepts every element. If no element of the run has a usable curve,
                // the original element's id is kept.
                var nearest = mep.GetTraverseByMep(existenceTraverses, _ => true).GetNearestByLocationCurve(hangerOrigin, revitLinkTransform);
                mepIds.Add((nearest ?? mep).UniqueId);
            }

            // Distinct is needed because two original ids can resolve to the same split element.
            settings.MepIds = mepIds.Distinct().ToList();
        }

        /// <summary>
        /// Builds a hanger transform: a translation to a point on the service's centerline,
        /// combined with a rotation built from BasisY and the horizontal part of the run direction.
        /// Returns null when no curve or point is found, or when the run is vertical.
        /// </summary>
        internal static Transform GetAlignedTransform(this Element mep, XYZ hangerPosition, HangerFittingRotation rotation, Transform revitLinkTransform, bool includeInsulation, double elbowEvaluation = 0.5, bool isPositionEvaluated = false)
        {
            XYZ dir = null;
            Transform hangerTransform = null;

            Curve ductCurve = mep?.GetTransformedLocationCurveLine(revitLinkTransform);
            XYZ pointOnCurve = null;
            GeometryInstance geomInstance;
            // Elements without a straight location line, such as fittings, are handled through
            // their geometry instance, mapped into host coordinates by the link transform.
            if (ductCurve == null && (geomInstance = mep.ExtractGeometryInstance()) != null)
            {
                var instanceTransform = revitLinkTransform.Multiply(geomInstance.Transform);

                if (mep.IsElbow())
                {
                    if (MepFilter.IsAngled(mep))
                    {
                        ductCurve = GetAngledElbowCenterLine(mep, revitLinkTransform, hangerPosition, elbowEvaluation, isPositionEvaluated, out dir, out pointOnCurve);
                    }
                    else if (MepFilter.IsRectMepSystem(mep, true))
                    {
                        ductCurve = GetSquareDuctElbowCenterLine(mep, rotation, includeInsulation, revitLinkTransform, out dir);
                        // DEFAULT projects the hanger onto the center line; other rotations use
                        // the normalized midpoint of that line.
                        pointOnCurve = rotation != HangerFittingRotation.DEFAULT ? ductCurve?.Evaluate(0.5, true) : ductCurve?.Project(hangerPosition)?.XYZPoint;
                    }
                    else
                    {
                        ductCurve = geomInstance.ExtractFirstGeometry<Curve>()?.CreateTransformed(instanceTransform);
                        dir = (ductCurve.GetEndPoint(1) - ductCurve.GetEndPoint(0)).Normalize();
                        // For other elbows, the direction is the chord of the first curve in the
                        // geometry.
                        pointOnCurve = CalculatePointOnElbowLine(mep, ductCurve, dir, revitLinkTransform);
                    }
                }
                else if (mep.IsPTrap())
                {
                    // The hanger position is mapped into link space by the inverse transform for
                    // the nearest-curve search. The found curve is then mapped back to host space
                    // by instanceTransform.
                    ductCurve = geomInstance.ExtractNearestCurve(revitLinkTransform.Inverse.OfPoint(hangerPosition))?.CreateTransformed(instanceTransform);
                    pointOnCurve = ductCurve.Project(hangerPosition)?.XYZPoint;
                    dir = (ductCurve.GetEndPoint(1) - ductCurve.GetEndPoint(0)).Normalize();
                }
                else
                {
                    // Only a curve is taken here; its point and direction come from the Line
                    // branch below.
                    ductCurve = geomInstance.ExtractNearestLine(hangerPosition, revitLinkTransform, rotation)?.CreateTransformed(instanceTransform);
                }
            }
            else if (mep is FlexDuct)
            {
                ductCurve = (mep.Location as LocationCurve).Curve.CreateTransformed(revitLinkTransform);
                var projectionResult = ductCurve.Project(hangerPosition);
                pointOnCurve = projectionResult.XYZPoint;
                var param = projectionResult.Parameter;

                // Flex ducts use the tangent at the hanger's projection, which follows the bend
                // under the hanger.
                dir = ductCurve.ComputeDerivatives(param, false).BasisX.Normalize();
            }

            if (ductCurve == null)
                return hangerTransform;

            // For any non-elbow whose curve is a Line, including a P-trap piece, this replaces the
            // point and direction set above. DEFAULT projects the hanger onto the line, and other
            // rotations use the line center.
            if (ductCurve is Line ductLine && !mep.IsElbow())
            {
                pointOnCurve = rotation == HangerFittingRotation.DEFAULT ? GeometryUtils.ProjectOntoLine(hangerPosition, ductLine) : GeometryUtils.GetCenter(ductLine);
                dir = ductLine.Direction;
            }

            if (pointOnCurve == null)
                return hangerTransform;

            // A point more than SNAPPING_E off the curve is replaced by the nearer end point of
            // the curve.
            if (ductCurve.Distance(pointOnCurve) > Constants.Geometry.SNAPPING_E)
            {
                var (st, en) = (ductCurve.GetEndPoint(0), ductCurve.GetEndPoint(1));
                pointOnCurve = pointOnCurve.DistanceTo(st) < pointOnCurve.DistanceTo(en) ? st : en;
            }

            var oTrf = Transform.CreateTranslation(pointOnCurve);
            // Only the horizontal part of dir counts. Example: (1, 1, 1) becomes (0.707, 0.707,
            // 0), while a vertical (0, 0, 1) becomes zero and leaves the transform null.
            var normalDir = new XYZ(dir.X, dir.Y, 0).Normalize();
            if (!normalDir.IsAlmostEqualTo(XYZ.Zero, Constants.Geometry.E))
            {
                hangerTransform = oTrf.Multiply(GeometryUtils.GetRotationTransformByTwoVectors(XYZ.BasisY, normalDir));
            }

            return hangerTransform;
        }

        /// <summary>
        /// Center line of a rectangular elbow with exactly two end connectors, or null otherwise.
        /// The connector axes are intersected as unbounded lines to find the corner point, and
        /// meetingDir is the negated bisector of the two connector directions. Both the line and
        /// the direction are returned in host coordinates.
        /// </summary>
        public static Autodesk.Revit.DB.Line GetSquareDuctElbowCenterLine(Element mep, HangerFittingRotation rotation, bool includeInsulation, Transform revitLinkTransform, out XYZ direction)
        {
            direction = null;
            var connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();
            if (connectors.Count != 2)
                return null;
            var directions = connectors.Select(c => c.CoordinateSystem.BasisZ.Normalize()).ToList();
            var points = connectors.Select(c => c.Origin).ToList();
            var meetingPoint = GeometryUtils.IntersectUnboundedLines(points[0], directions[0], points[1], directions[1]);
            if (meetingPoint == null)
                return null;

            XYZ meetingDir = (directions[0] + directions[1]).Normalize().Negate();

            // Width falls back to 1 when the size is unknown. Example: width 2 gives a factor of
            // 1.414.
            var width = mep.GetOuterMepSize(includeInsulation, considerOrientation: true)?.Width ?? 1;
            var centerTiltFactor = System.Math.Sqrt(2) * width * 0.5;

            // INVERTED turns meetingDir 90° about the normal of the plane holding the two
            // connector directions.
            if (rotation == HangerFittingRotation.INVERTED)
                meetingDir = Transform.CreateRotation(directions[0].CrossProduct(directions[1]), System.Math.PI / 2).OfVector(meetingDir);

            // DEFAULT gives a line from the corner outward by the factor; the other rotations give
            // a line centered on the corner that extends the factor to each side.
            var startPoint = rotation == HangerFittingRotation.DEFAULT
                                 ? meetingPoint
                                 : meetingPoint - (meetingDir.Multiply(centerTiltFactor));

            var endPoint = meetingPoint + (meetingDir.Multiply(centerTiltFactor));
            var boundedLine = Line.CreateBound(startPoint, endPoint);

            direction = revitLinkTransform.OfVector(meetingDir);
            return boundedLine.CreateTransformed(revitLinkTransform) as Line;
        }

        /// <summary>
        /// Two modes. With isEvaluation, the whole elbow path is measured and the point is taken at
        /// the fraction elbowEvaluation of its length; the geometry curve nearest that point is
        /// then returned. Otherwise the hanger is projected onto the nearest curve, falling back to
        /// the chord direction and the evaluated point when the projection is null.
        /// </summary>
        public static Curve GetAngledElbowCenterLine(Element mep, Transform revitLinkTransform, XYZ placementPoint, double elbowEvaluation, bool isEvaluation, out XYZ direction, out XYZ pointOnCurve)
        {
            direction = null;
            pointOnCurve = null;
            var geomInstance = mep.ExtractGeometryInstance();
            if (geomInstance == null)
                return null;

            var instanceTransform = revitLinkTransform.Multiply(geomInstance.Transform);
            if (isEvaluation)
            {
                var curves =
                    geomInstance.ExtractGeometry<Curve>()
                                .Where(c => c != null)
                                .Select(c => c.CreateTransformed(instanceTransform))
                                .ToList();

                // All curves are in host coordinates here, so the end points chain correctly
                // within this call.
                curves = GetLongestConnectedPath(curves);
                if (curves == null || !curves.Any())
                    return null;
                EvaluateAlongPath(curves, elbowEvaluation, out direction, out pointOnCurve);

                // The search point goes back into link space, the same mapping used for
                // placementPoint below.
                var elbowCurve = geomInstance.ExtractNearestCurve(revitLinkTransform.Inverse.OfPoint(pointOnCurve))?.CreateTransformed(instanceTransform);
                return elbowCurve;
            }

            var nearestCurve = geomInstance.ExtractNearestCurve(revitLinkTransform.Inverse.OfPoint(placementPoint));
            if (nearestCurve == null)
                return null;
            var nearest = nearestCurve.CreateTransformed(instanceTransform);
            var projection = nearest.Project(placementPoint);

            if (projection != null)
            {
                direction = nearest.ComputeDerivatives(projection.Parameter, false).BasisX.Normalize();
                pointOnCurve = projection.XYZPoint;
            }
            else
            {
                direction = (nearest.GetEndPoint(1) - nearest.GetEndPoint(0)).Normalize();
                pointOnCurve = nearest.Evaluate(elbowEvaluation, true);
            }

            return nearest;
        }

        /// <summary>
        /// Tries every curve as a start and keeps the chain with the greatest total approximate
        /// length; on a tie the earlier start wins. An empty input gives an empty list, which the
        /// caller treats as no curve.
        /// </summary>
        private static List<Curve> GetLongestConnectedPath(List<Curve> curves)
        {
            if (curves == null || !curves.Any())
                return new List<Curve>();

            List<Curve> best = new List<Curve>();
            for (int i = 0; i < curves.Count; i++)
            {
                var path = BuildConnectedPath(curves, i);
                if (path.Sum(c => c.ApproximateLength) > best.Sum(c => c.ApproximateLength))
                    best = path;
            }
            return best;
        }

        /// <summary>
        /// Extends forward only from the tail of the last curve, taking the first unused curve that
        /// touches it within Constants.Geometry.E. A curve that touches by its end is reversed so
        /// the path stays head to tail. Because the chain never grows backward from its start, the
        /// caller tries every start index.
        /// </summary>
        private static List<Curve> BuildConnectedPath(List<Curve> curves, int startIndex)
        {
            var path = new List<Curve> { curves[startIndex] };
            var used = new HashSet<int> { startIndex };
            bool extended = true;

            while (extended)
            {
                extended = false;
                var tail = path.Last().GetEndPoint(1);
                for (int i = 0; i < curves.Count; i++)
                {
                    if (used.Contains(i)) continue;
                    if (curves[i].GetEndPoint(0).IsAlmostEqualTo(tail, Constants.Geometry.E))
                    {
                        path.Add(curves[i]); used.Add(i); extended = true; break;
                    }
                    if (curves[i].GetEndPoint(1).IsAlmostEqualTo(tail, Constants.Geometry.E))
                    {
                        path.Add(curves[i].CreateReversed()); used.Add(i); extended = true; break;
                    }
                }
            }
            return path;
        }

        /// <summary>
        /// Walks the path until the running length reaches total × normalizedParam and evaluates
        /// that curve at the normalized remainder. Example: lengths 2 and 6 with param 0.5 give
        /// target 4, then subParam (4 − 2) / 6 = 0.333 on the second curve.
        /// </summary>
        private static void EvaluateAlongPath(List<Curve> path, double normalizedParam, out XYZ direction, out XYZ pointOnCurve)
        {
            double total = path.Sum(c => c.ApproximateLength);
            double target = total * normalizedParam;
            double elapsed = 0;

            foreach (var curve in path)
            {
                double len = curve.ApproximateLength;
                if (elapsed + len >= target)
                {
                    double subParam = (target - elapsed) / len;
                    var t = curve.ComputeDerivatives(subParam, true);
                    direction = t.BasisX.Normalize();
                    pointOnCurve = t.Origin;
                    return;
                }
                elapsed += len;
            }
            // Reached only when target exceeds the summed lengths, for instance when
            // normalizedParam is above 1; the end of the last curve is then used.
            var last = path.Last().ComputeDerivatives(1.0, true);
            direction = last.BasisX.Normalize();
            pointOnCurve = last.Origin;
        }

        /// <summary>
        /// Arc-based elbow center line through the two end connector origins. The lines
        /// perpendicular to each connector within the elbow plane are intersected to get
        /// centerPoint. Returns null when the connector count isn't two, the lines don't meet, the
        /// meeting distance is under E, or the origins coincide.
        /// </summary>
        public static Arc GetAngledElbowCenterLineOld(Element mep, HangerFittingRotation rotation, bool includeInsulation, Transform revitLinkTransform, XYZ placementPoint, out XYZ direction)
        {
            direction = null;
            var connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();
            if (connectors.Count != 2)
                return null;
            var directions = connectors.Select(c => c.CoordinateSystem.BasisZ.Normalize()).ToList();
            var points = connectors.Select(c => c.Origin).ToList();
            var planeNormal = directions[0].CrossProduct(directions[1]).Normalize();

            var perpDirectionOffset1 = planeNormal.CrossProduct(directions[0]).Normalize();
            var perpDirectionOffset2 = planeNormal.CrossProduct(directions[1]).Normalize();
            var projPoint1 = points[0];
            var projPoint2 = points[1];
            var centerPoint = GeometryUtils.IntersectUnboundedLines(projPoint1, perpDirectionOffset1, projPoint2, perpDirectionOffset2);
            if (centerPoint == null)
                return null;

            var meetingDistance = centerPoint.DistanceTo(projPoint1);
            if (meetingDistance < Constants.Geometry.E)
                return null;
            var meetingDir = ((projPoint1 - centerPoint).Normalize() + (projPoint2 - centerPoint).Normalize()).Normalize();

            var center = centerPoint + (meetingDir.Multiply(meetingDistance));

            if (projPoint1.IsAlmostEqualTo(projPoint2, Constants.Geometry.E))
            {
                return null;
            }

            // Arc.Create takes two end points and a third point the arc passes through, so center
            // is used as that point.
            var ARC = Arc.Create(projPoint1, projPoint2, center);

            var placementDir = (placementPoint - centerPoint).Normalize();
            // The tangent at the placement point is the plane normal crossed with the direction
            // from centerPoint to the placement point.
            var dir = planeNormal.CrossProduct(placementDir).Normalize();

            direction = revitLinkTransform.OfVector(dir);
            return ARC.CreateTransformed(revitLinkTransform) as Arc;
        }

        internal static Transform GetRevitLinkTransform(this HangerSettings settings, Document document)
        {
            // Without link snapping, or when the linked instance no longer resolves, an identity
            // translation is returned, so callers can apply it unconditionally.
            if (!settings.IsLinkedModelSnapped) return Transform.CreateTranslation(XYZ.Zero);
            return (document.GetElement(settings.LinkedModel) as RevitLinkInstance)?.GetTransform() ?? Transform.CreateTranslation(XYZ.Zero);
        }

        private static XYZ CalculatePointOnElbowLine(Element elbow, Curve elbowLine, XYZ elboLineDirection, Transform revitLinkTransform)
        {
            XYZ pointOnCurve = null;

            // Counts as vertical when the line rises at least 10° from its XY projection. Example:
            // direction (1, 0, 0.2) is about 11.3°.
            bool isVertical = elboLineDirection.AngleTo(elboLineDirection.ProjectOntoXYPlane()).IsGreaterThanEqualTo(10.Radians(), 1e-6);
            if (isVertical)
            {
                // For a vertical elbow line, the point is the end connector whose host-space
                // direction is more than 45° from +Z, projected onto the line.
                pointOnCurve = elbow.GetConnectorsByType(ConnectorType.End).FirstOrDefault(c => revitLinkTransform.OfVector(c.CoordinateSystem.BasisZ).AngleTo(XYZ.BasisZ).IsGreaterThan(45.Radians(), 1e-6)).Origin;
                pointOnCurve = revitLinkTransform.OfPoint(pointOnCurve);
                pointOnCurve = elbowLine.Project(pointOnCurve)?.XYZPoint;
            }
            else
            {
                // Non-vertical elbow lines use their normalized midpoint.
                pointOnCurve = elbowLine?.Evaluate(0.5, true);
            }

            return pointOnCurve;
        }

        /// <summary>
        /// Reconciles DirectionData keys with MepIds, and only when the two sets differ. Stale keys
        /// are removed and missing ids are added; existing entries keep their values. The new value
        /// tells whether runDirection matches the element's location line, and an element without a
        /// line compares runDirection with itself.
        /// </summary>
        internal static void UpdateDirectionInformation(Document document, HangerSettings settings, Vector3 runDirection)
        {
            if (settings.SpacingAndOffsets.DirectionData.Keys.Any(mepId => !settings.MepIds.Contains(mepId))
            || settings.MepIds.Any(mepId => !settings.SpacingAndOffsets.DirectionData.Keys.Contains(mepId)))
            {
                foreach (var mepId in settings.SpacingAndOffsets.DirectionData.Keys.ToList())
                {
                    if (!settings.MepIds.Contains(mepId))
                    {
                        settings.SpacingAndOffsets.DirectionData.Remove(mepId);
                    }
                }

                foreach (var mepId in settings.MepIds)
                {
                    if (!settings.SpacingAndOffsets.DirectionData.ContainsKey(mepId))
                    {
                        var mepCurvDir = (document.GetElement(mepId).GetLocationCurveLine()?.Direction ?? runDirection.AsXYZ()).AsVector3();
                        settings.SpacingAndOffsets.DirectionData.Add(mepId, runDirection.IsAlmostEqualTo_Direction(mepCurvDir, Constants.Geometry.DEFAULT_ANGLE_TOLERANCE));
                    }
                }
            }
        }

        internal static IEnumerable<Element> GetTraverseByMep(this Element mep)
        {
            // A fresh list means nothing is reused between calls.
            return GetTraverseByMep(mep, new List<IEnumerable<Element>>(), _ => true);
        }

        internal static IEnumerable<Element> GetEntireTraverseByMep(Element mep)
        {
            return GetEntireTraverseByMep(mep, new List<IEnumerable<Element>>());
        }

        internal static IEnumerable<Element> GetTraverseByMep(this Element mep, List<IEnumerable<Element>> existenceTraverses, Func<Element, bool> filter)
        {
            IEnumerable<Element> mepSelectedTraverse = null;
            // A cached run is reused only if all its elements are still valid and it holds mep by
            // integer id. The filter is not part of the match, so a run cached under another
            // filter is returned as it is.
            mepSelectedTraverse = existenceTraverses.FirstOrDefault(t => t.All(m => m.IsValidObject) && t.Any(m => m.Id.GetValue_Integer() == mep.Id.GetValue_Integer()));
            if (mepSelectedTraverse == null)
            {
                var traverseAlongRun = mep.TraverseConnectedAlongRun(false, true, filter);
                // Almost-connected neighbours are searched with the already connected ids
                // excluded, then unioned and materialized before caching.
                var almostConnected = BradeLia.Traversal.Revit.Traversal.TraverseAlmostConnectedAlognRun(mep, new HashSet<ElementId>(traverseAlongRun.Select(cp => cp.Id)), filter);
                mepSelectedTraverse = traverseAlongRun.Union(almostConnected).ToList();
                existenceTraverses.Add(mepSelectedTraverse);
            }

            return mepSelectedTraverse;
        }

        internal static IEnumerable<Element> GetEntireTraverseByMep(Element mep, List<IEnumerable<Element>> existenceTraverses)
        {
            IEnumerable<Element> mepSelectedTraverse = null;
            /*Filters are not applied here*/
            mepSelectedTraverse = existenceTraverses.FirstOrDefault(t => t.Any(m => m.Id.GetValue_Integer() == mep.Id.GetValue_Integer()));
            if (mepSelectedTraverse == null)
            {
                // No validity check or filter here, unlike GetTraverseByMep.
                mepSelectedTraverse = mep.TraverseConnected();
                existenceTraverses.Add(mepSelectedTraverse);
            }

            return mepSelectedTraverse;
        }

        /// <summary>
        /// Returns a flex duct as soon as one is met. Otherwise the first element whose line scope
        /// contains the point is returned, and failing that the element with the smallest line
        /// distance. Elements without a curve are skipped unless byConnectors is set, and an empty
        /// input gives null.
        /// </summary>
        internal static Element GetNearestByLocationCurve(this IEnumerable<Element> galrinix, XYZ point, Transform revitLinkTransform, bool byConnectors = false)
        {
            Element nearest = null;
            double minDistance = double.MaxValue;
            foreach (var mep in galrinix)
            {
                var mepCurve = mep.GetTransformedLocationCurveLine(revitLinkTransform);
                if (mep is FlexDuct)
                {
                    return mep;
                }

                if (mepCurve == null & byConnectors)
                {
                    var geomInstance = mep.ExtractGeometryInstance();
                    if (mep.IsElbow())
                    {
                        var connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();
                        if (connectors.Count == 2)
                        {
                            // For elbows, the straight chord between the two end connectors stands
                            // in for the curve.
                            mepCurve = Line.CreateBound(revitLinkTransform.OfPoint(connectors[0].Origin), revitLinkTransform.OfPoint(connectors[1].Origin));
                        }
                    }
                    else
                    {
                        // Fittings with more than two end connectors are searched as INVERTED, the
                        // others as DEFAULT.
                        mepCurve = geomInstance.ExtractNearestLine(point, revitLinkTransform,
                                         mep.GetConnectorsByType(ConnectorType.End).ToList().Count > 2
                                             ? HangerFittingRotation.INVERTED
                                             : HangerFittingRotation.DEFAULT)?
                                     .CreateTransformed(geomInstance.Transform) as Line;
                    }
                }

                if (mepCurve != null)
                {
                    if (GeometryUtils.IsPointInsideLineScope(point, mepCurve))
                        return mep;
                    var distance = mepCurve.Distance(point);

                    if (distance < minDistance)
                    {
                        minDistance = distance;
                        nearest = mep;
                    }
                }
            }

            return nearest;
        }

        /// <summary>
        /// Returns the level name when every service shares one level id, an empty string when that
        /// level cannot be resolved, and Constants.MULTILEVEL otherwise, including for an empty
        /// input.
        /// </summary>
        internal static string GetLevelByGalrinix(IEnumerable<Element> galrinix)
        {
            var levelIds = galrinix.Select(mep => mep.LevelId.GetValue_Integer()).Distinct();
            var first = galrinix.FirstOrDefault();
            if (levelIds.Count() == 1)
            {
                return first.GetMepLevel()?.Name ?? string.Empty;
            }
            return Constants.MULTILEVEL;
        }

        /// <summary>
        /// Reads the current selection and replaces each assembly with its members that pass the
        /// ANY filter. The result is then checked against the hanger's shape type, and Cancelled is
        /// returned with a dialog if the selection is empty or any element fails.
        /// </summary>
        internal static Result TryGetGalrinix(UIDocument uIDoc, out IEnumerable<Element> parts, MepSystemShape type)
        {
            parts = null;
            var selIds = uIDoc.Selection.GetElementIds();
            if (!selIds.Any())
            {
                TaskDialog.Show("Error", "Please, select GalriNix first.", TaskDialogCommonButtons.Ok);
                return Result.Cancelled;
            }

            var elements = selIds.Select(id => uIDoc.Document.GetElement(id)).ToList();
            var assemblies = elements.Where(element => element is AssemblyInstance).Cast<AssemblyInstance>().SelectMany(assembly => assembly.GetMemberIds()).Select(id => uIDoc.Document.GetElement(id)).ToList();
            /* Removing assemblies from the final selection and adding their content */
            elements.RemoveAll(element => element is AssemblyInstance);
            elements.AddRange(assemblies.Where(ap => MepFilter.GetInstance(MepSystemShape.ANY).AllowElement(ap)));
            parts = elements;
            if (!parts.AreGalrinix(type))
            {
                TaskDialog.Show("Error", "Not all selected elements are GalriNix or GalriNix are not supported by this hanger.", TaskDialogCommonButtons.Ok);
                return Result.Cancelled;
            }
            return Result.Succeeded;
        }

        /// <summary>
        /// Keeps the order of galrinix1; each service stops at its first matching service in
        /// galrinix2.
        /// </summary>
        internal static List<Element> GetCrossedGalrinixOnRunsByConditions(IEnumerable<Element> galrinix1, IEnumerable<Element> galrinix2, List<HangerSettingsConditions> settingsConditions)
        {
            var existenceTraverses = new List<IEnumerable<Element>>();
            // Keeps the services in galrinix1 whose run, filtered to the category of some service in
            // galrinix2, reaches that service. Traverses are cached across the whole call.
            return galrinix1.Where(mep1 => galrinix2.Any(mep2 => mep1.GetTraverseByMep(existenceTraverses, e => e.Category?.BuiltInCategory == mep2.GetCategory()).Any(m => m.Id.GetValue_Integer() == mep2.Id.GetValue_Integer()))).ToList();
        }

        /// <summary>
        /// Uses the element's own location line without a link transform, so hangerOrigin must be
        /// in the same coordinates.
        /// </summary>
        public static bool isHangerInMEPScope(XYZ hangerOrigin, Element mep)
        {
            return GeometryUtils.IsPointInsideLineScope(hangerOrigin, mep.GetLocationCurveLine());
        }
    }
}
