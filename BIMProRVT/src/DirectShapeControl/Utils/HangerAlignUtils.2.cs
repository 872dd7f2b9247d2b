/*
 * Commands and helpers for attaching Galrinix elements to hanger DirectShapes and for lining those
 * hangers up along a pipe. The two assignment commands run the view controller's two selection
 * stages, then dissociate or assign the picked Galrinix on each selected hanger. Both run inside
 * one transaction group, which is kept or rolled back according to the last reassignment result.
 * RunAlignSingleHangers collects the pipes to align, their hangers and a set of reference hangers.
 * AlignSingleHangers then snaps hangers onto the reference positions and spaces the rest by the
 * reference step. The remaining helpers build hanger transforms on straight runs, elbows, P-traps
 * and flex ducts, keep per-MEP direction flags in sync, cache connected-run traversals and find
 * the Galrinix nearest a point.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using DirectShapeControl.Geometry.Hangers;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Rules;
using DirectShapeControl.Static;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using Galrinix.Revit;
using Galrinix.Revit.Filters;
using BradeLia.Maths.Units;
using BradeLia.Maths.Vectors;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using BradeLia.Traversal.Revit;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace DirectShapeControl.Utils
{
    public static partial class HangerAlignUtils
    {
        #region Methods

        /// <summary>
        /// Removes the Galrinix picked in the second stage from each hanger picked in the first. A
        /// cancelled or failed selection returns early, but finally still runs with reassignResult
        /// at Success, so the group is assimilated. Only a failed Dissociate rolls the group back.
        /// </summary>
        public static Result StartRemovingGalrinixBySelectedHangers(UIDocument uIDoc)
        {
            // The controller holds the selection state (SelectedHangersIds, GalrinixToReassign)
            // that both stages fill and that the edit below reads.
            var editAssignmentViewController = new EditAssignmentViewController(uIDoc);
            // Every edit of the command sits in this group so that finally can keep or undo all of
            // it at once.
            using (var transactionGroup = new TransactionGroup(uIDoc.Document, Constants.Transactions.ELEMENT_ALIGNMENT))
            {
                transactionGroup.Start();
                var reassignResult = ReassignResult.Success;
                try
                {
                    //Start stage to select hangers first
                    var selectedHangersResult = editAssignmentViewController.StartSelectHangersGroup(false);
                    if (selectedHangersResult != Result.Succeeded)
                    {
                        return selectedHangersResult;
                    }

                    //Start state to move on Galrinix to remove them from hangers
                    var selectGalrinixResult = editAssignmentViewController.StartSelectGalrinixToRemoveFromHangers();
                    if (selectGalrinixResult != Result.Succeeded)
                    {
                        return selectGalrinixResult;
                    }

                    // This is a deferred query, enumerated inside the transaction below. Ids that
                    // no longer resolve to a DirectShape are dropped.
                    var hangers = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null);
                    TransactionUtils.WrapInTransaction(uIDoc.Document, () =>
                       {
                           foreach (var hanger in hangers)
                           {
                               // A new controller is built per hanger. The Galrinix list passed to
                               // it is the same for every hanger.
                               ReassignGalrinixController reassignController = new ReassignGalrinixController(hanger);
                               reassignResult = reassignController.Dissociate(editAssignmentViewController.GalrinixToReassign);
                               if (reassignResult != ReassignResult.Success)
                               {
                                   // reassignResult is captured by the lambda. Returning here only
                                   // leaves the lambda, so the loop stops at the first failed
                                   // hanger. The finally block then rolls back the whole group,
                                   // including hangers already changed.
                                   return;
                               }
                           }
                       }, Constants.Transactions.DIRECT_SHAPE_HANGER_UNASSIGNMENT);

                    // Runs after the loop, whether or not a hanger failed.
                    ReassignGalrinixController.ShowLastErrors();
                }
                finally
                {
                    // Cleared on every exit path, including early returns and exceptions, so later
                    // reads of hanger settings in this document are not served stale values.
                    HangerSettingsCache.Instance(uIDoc.Document).ClearCache();

                    if (reassignResult == ReassignResult.Success)
                    {
                        transactionGroup.Assimilate();
                    }
                    else
                    {
                        transactionGroup.RollBack();
                    }
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Assignment counterpart of the removal command. It uses StartSelectHangers(true) instead
        /// of the group selection, Assign instead of Dissociate, and the assignment transaction
        /// name. The keep-or-rollback rule is the same: an early return keeps the group, and a
        /// failed Assign rolls it back.
        /// </summary>
        public static Result StartAddingGalrinixBySelectedHangers(UIDocument uIDoc)
        {
            var editAssignmentViewController = new EditAssignmentViewController(uIDoc);
            using (var transactionGroup = new TransactionGroup(uIDoc.Document, Constants.Transactions.ELEMENT_ALIGNMENT))
            {
                transactionGroup.Start();
                var reassignResult = ReassignResult.Success;
                try
                {
                    //Start stage to select hangers first
                    var selectedHangersResult = editAssignmentViewController.StartSelectHangers(true);
                    if (selectedHangersResult != Result.Succeeded)
                    {
                        return selectedHangersResult;
                    }

                    //Start state to move on Galrinix to add them to hangers
                    var selectGalrinixResult = editAssignmentViewController.StartSelectGalrinixToAddToHangers();
                    if (selectGalrinixResult != Result.Succeeded)
                    {
                        return selectGalrinixResult;
                    }

                    // Deferred query over the hanger ids from the first stage. Unresolvable ids
                    // and non-DirectShape elements are skipped.
                    var hangers = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null);

                    TransactionUtils.WrapInTransaction(uIDoc.Document, () =>
                      {
                          foreach (var hanger in hangers)
                          {
                              ReassignGalrinixController reassignController = new ReassignGalrinixController(hanger);
                              reassignResult = reassignController.Assign(editAssignmentViewController.GalrinixToReassign);
                              if (reassignResult != ReassignResult.Success)
                              {
                                  // Leaves only the lambda; the loop stops and finally rolls back
                                  // the group because reassignResult is no longer Success.
                                  return;
                              }
                          }
                      }, Constants.Transactions.DIRECT_SHAPE_HANGER_ASSIGNMENT);

                    ReassignGalrinixController.ShowLastErrors();
                }
                finally
                {
                    HangerSettingsCache.Instance(uIDoc.Document).ClearCache();

                    if (reassignResult == ReassignResult.Success)
                    {
                        transactionGroup.Assimilate();
                    }
                    else
                    {
                        transactionGroup.RollBack();
                    }
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Two-step alignment command. Step one picks pipes carrying single hangers; step two picks
        /// reference pipes whose hangers define the target positions. Cancelling either step rolls
        /// back and returns Cancelled. Fewer than two reference hangers, or an empty second-step
        /// Galrinix selection, returns Failed. Any exception is logged, rolls back and returns
        /// Failed.
        /// </summary>
        public static Result RunAlignSingleHangers(UIDocument uIDoc)
        {
            var editAssignmentViewController = new EditAssignmentViewController(uIDoc);
            using (var transactionGroup = new TransactionGroup(uIDoc.Document, Constants.Transactions.ALIGN_HANGERS))
            {
                transactionGroup.Start();

                try
                {
                    //Step #1 select pipes with hanger
                    if (editAssignmentViewController.StartCustomSelectAlignmentFirstStep(
                        false,
                        Constants.UI.OptionBarMsg.SELECT_PIPES_WITH_HANGERS,
                        true,
                        true,
                        HangerAssignmentTypes.SINGLE) == Result.Cancelled)
                    {
                        transactionGroup.RollBack();
                        return Result.Cancelled;
                    }

                    // Get Pipes with applied SingleHangers
                    var selectedGalrinix = editAssignmentViewController.SelectedGalrinix.ToList();
                    // Copied to a list now because SelectedHangersIds is replaced by the second
                    // step's selection.
                    var alreadyAssignedHangers = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null).ToList();

                    //Step #2 select reference pipes with hangers
                    if (editAssignmentViewController.StartCustomSelectAlignmentSecondStep(selectedGalrinix.Select(e => e.Id).ToList(), true, Constants.UI.OptionBarMsg.SELECT_REFERENCE_PIPE_WITH_HANGERS, false, HangerAssignmentTypes.SINGLE) == Result.Cancelled)
                    {
                        transactionGroup.RollBack();
                        return Result.Cancelled;
                    }

                    // Read after the second step, so these are the hangers of the reference pipes,
                    // not of the pipes being aligned.
                    var referenceHangers = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h != null).ToList();

                    // Check we selected leas 2 reference pipes
                    if (referenceHangers.Count < 2 || editAssignmentViewController.SelectedGalrinix.IsNullOrEmpty())
                    {
                        transactionGroup.RollBack();
                        return Result.Failed;
                    }

                    // Maps each pipe to align to the already assigned hangers that will be moved
                    // on it.
                    Dictionary<Element, List<DirectShape>> referenceHangersByDistinctSelectedPipes = [];

                    //We align hangers by selected Pipe selecting only hangers has that pipe in MepId(afected galrinix list of the hanger)
                    foreach (Element pipe in selectedGalrinix)
                    {
                        // Only pipes from the first step that are not also picked as reference
                        // GalriNix in the second step get aligned. A pipe chosen in both steps is
                        // skipped.
                        if (!editAssignmentViewController.SelectedGalrinix.Any(x => x.Id == pipe.Id))
                        {
                            // A hanger is taken for a pipe only when the first entry of its MepIds
                            // equals the pipe's UniqueId. A hanger that lists this pipe later in
                            // MepIds, or has no MepIds, is left alone.
                            var hangersBelongingToThatPipe = alreadyAssignedHangers.Where(h =>
                            {
                                var mepIds = HangerParametersUtils.GetHangerProperties(h).MepIds.ToList();
                                return mepIds.Any() && mepIds.FirstOrDefault() == pipe.UniqueId;
                            }).ToList();
                            referenceHangersByDistinctSelectedPipes.Add(pipe, hangersBelongingToThatPipe);
                        }
                    }

                    foreach (var pipeReferenceHangers in referenceHangersByDistinctSelectedPipes)
                    {
                        // Every pipe is aligned against the same reference hanger list; the moves
                        // happen in their own transactions inside the group.
                        AlignSingleHangers(uIDoc.Document, pipeReferenceHangers.Key, pipeReferenceHangers.Value, referenceHangers);
                    }

                    // Merges the move transactions into a single undoable step.
                    transactionGroup.Assimilate();
                }
                catch (Exception exc)
                {
                    transactionGroup.RollBack();
                    BradeLia.Logging.Log.Instance.Error(exc);
                    return Result.Failed;
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// This Aligment works only by the centrical pipe and the referenced Hangers written in the Tag
        /// </summary>
        /// <param name="doc">Document</param>
        /// <param name="pipe">Pipe associated to Hangers for alightment</param>
        /// <param name="hangersForAligment">Hangers of the pipe that will be aligned</param>
        /// <param name="referenceHangers">Hangers that should have the MepIds(belongs to a MEP). We should get the spacing For aligment process</param>
        private static void AlignSingleHangers(Document doc, Element pipe, List<DirectShape> hangersForAligment, List<DirectShape> referenceHangers)
        {
            // Guard repeated here because the step below indexes the first two reference hangers.
            if (referenceHangers.Count < 2) return;

            var reference = referenceHangers.FirstOrDefault()?.GetHangerProperties();
            if (reference == null) return;

            // The pipe line is taken in the coordinate space given by the first reference hanger's
            // document info, so hangers snapped to a linked model compare against the transformed
            // pipe.
            var data = HangerUtils.GetDocumentInfo(doc, reference);
            var pipeLine = pipe.GetTransformedLocationCurveLine(data.GetRevitLinkTransform());
            // A pipe without a straight location line cannot be aligned, so nothing moves.
            if (pipeLine == null) return;

            // Sorting both lists by parameter along the pipe makes referenceHangers[0] and [1] the
            // two lowest on the line. It also makes the greedy matching in AlignPosibleHangers run
            // from one end.
            referenceHangers = referenceHangers.OrderBy(e => pipeLine.Project(e.ExtractHangerTransform().Origin).Parameter).ToList();
            hangersForAligment = hangersForAligment.OrderBy(e => pipeLine.Project(e.ExtractHangerTransform().Origin).Parameter).ToList();

            // The spacing is the straight 3D distance between the two lowest reference hangers;
            // for example, origins at (0,0,0) and (4,3,0) give step 5. Further references do not
            // affect it.
            double step = referenceHangers[0].ExtractHangerTransform().Origin.DistanceTo(referenceHangers[1].ExtractHangerTransform().Origin);

            // Align posible hangers and get the excedent that should be removed
            var alignedPoints = new List<XYZ>();
            var movedHangers = new HashSet<DirectShape>();
            // Fills movedHangers with the hangers snapped onto reference positions and
            // alignedPoints with those positions, in reference order.
            AlignPosibleHangers(doc, referenceHangers, pipeLine, hangersForAligment, movedHangers, alignedPoints);

            // Hangers that received no reference position; these are the ones spread out by step
            // below.
            var remaining = hangersForAligment.Where(e => !movedHangers.Contains(e)).ToList();
            // Move excedents in the tube
            XYZ last = XYZ.Zero, first = XYZ.Zero, direction = XYZ.Zero;
            // last takes the first aligned point (lowest parameter) and first takes the final one,
            // so direction points from the highest toward the lowest aligned point. For example,
            // points at x=2 and x=8 on a pipe along +X give (-1,0,0). With no aligned point the
            // method returns and the remaining hangers stay put.
            if (alignedPoints.Count >= 2)
            {
                last = alignedPoints.First();
                first = alignedPoints.Last();
                direction = (last - first).Normalize();
            }
            else if (alignedPoints.Count == 1)
            {
                var point = alignedPoints[0];
                var start = pipeLine.GetEndPoint(0);
                var end = pipeLine.GetEndPoint(1);
                last = first = point;
                // With a single aligned point, direction points toward the farther pipe end. For a
                // point at x=3 on a pipe from 0 to 10, that is +X.
                direction = (point.DistanceTo(start) < point.DistanceTo(end) ? end - point : start - point).Normalize();
            }
            else return;

            // The caller's first fills the callee's last parameter and vice versa. Traced through,
            // nextFirst steps past the lowest aligned point and nextLast past the highest, so the
            // run grows at both ends.
            MoveHangersByOffset(doc, remaining, movedHangers, pipeLine, direction, step, ref first, ref last);
        }

        /// <summary>
        /// Rewrites the settings of each given hanger against the single pipe in one transaction
        /// and re-snaps it. RemovedHangers is set to the same count on every hanger.
        /// </summary>
        private static void UpdateHangersProps(Document doc, Element pipe, HashSet<DirectShape> hangers, int removedHangers)
        {
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                foreach (var but in hangers)
                {
                    var hangerSettings = but.GetHangerProperties();
                    hangerSettings.RemovedHangers = removedHangers;

                    var mepIds = new List<Element> { pipe };
                    // Conditions are refreshed against only this pipe, not against every nearby
                    // Galrinix.
                    hangerSettings = HangerUtils.RefreshConditionsSettings(but, hangerSettings, mepIds);
                    //Since we are Updating all the hangers by Pipe. there is no point to verify all the galrinix that are closed to that hanger. we will use only that pipe

                    var manager = new HangerBuilderManager(doc, but, hangerSettings);
                    XYZ origin = but.ExtractHangerTransform().Origin;
                    // Snapping is refreshed at the hanger's current origin, so the aligned
                    // transform below starts from where the hanger already stands.
                    manager.RefreshSnappingProperties(origin, mepIds);

                    // Settings are written back, and the shape updated, only when the refresh left
                    // at least one MEP id; otherwise the hanger is not touched.
                    if (hangerSettings.MepIds.Any())
                    {
                        var hangerTransform = manager.GetNewAlignedDirectShapeTransform(origin);

                        but.SetHangerProperties(hangerSettings);
                        // A null transform leaves the geometry as it is while the new settings are
                        // still stored.
                        if(hangerTransform != null)
                            but.UpdateHanger(hangerTransform);
                    }
                }
            }, "Update hannger props by Aligment");
        }

        /// <summary>
        /// Greedy matching: each reference hanger, taken in the caller's order, claims the nearest
        /// not yet moved hanger, which is moved onto the reference's projection on the pipe. When
        /// there are more references than hangers, later references find no subject and add no
        /// point.
        /// </summary>
        private static void AlignPosibleHangers(Document doc, List<DirectShape> referenceElements, Line pipeLine, List<DirectShape> elementsToMove, HashSet<DirectShape> moved, List<XYZ> alignedPoints)
        {
            foreach (var e in referenceElements)
            {
                // Projecting onto the bound pipe line places the target on the pipe axis at the
                // reference's position along it. A reference beyond the pipe ends projects onto an
                // endpoint.
                var closest = pipeLine.Project(e.ExtractHangerTransform().Origin).XYZPoint;
                //excluding referencce hagners in the limit lines
                if (!closest.IsAlmostEqualTo(pipeLine.GetEndPoint(0)) &&
                    !closest.IsAlmostEqualTo(pipeLine.GetEndPoint(1)))
                {
                    DirectShape subject = null;
                    double minorDist = double.MaxValue;
                    foreach (var but in elementsToMove)
                    {
                        if (!moved.Contains(but))
                        {
                            // Distance is measured from the hanger origin to the target point in
                            // 3D, not along the pipe.
                            var otherDist = but.ExtractHangerTransform().Origin.DistanceTo(closest);
                            if (otherDist < minorDist)
                            {
                                minorDist = otherDist;
                                subject = but;
                            }
                        }
                    }

                    if (subject != null)
                    {
                        // The offset moves the hanger origin exactly onto the target, e.g. origin
                        // (3,1,0) and target (3,0,0) give (0,-1,0).
                        var offset = closest - subject.ExtractHangerTransform().Origin;
                        MoveHanger(doc, subject, offset);
                        moved.Add(subject);
                        alignedPoints.Add(closest);
                    }
                }
            }
        }

        /// <summary>
        /// Places each remaining hanger, in list order, one step beyond whichever end of the
        /// aligned run is closer to it, then advances that end. A hanger is not moved, and is
        /// counted in the returned value, when the closer candidate projects onto a pipe endpoint
        /// or both candidates are equally far.
        /// </summary>
        private static int MoveHangersByOffset(Document doc, List<DirectShape> remaining, HashSet<DirectShape> movedHangers, Line pipeLine,
            XYZ direction, double step, ref XYZ last, ref XYZ first)
        {
            var start = pipeLine.GetEndPoint(0);
            var end = pipeLine.GetEndPoint(1);
            int counter = 0;

            foreach (var e in remaining)
            {
                // Both candidates are recomputed on each pass from the current ends, so successive
                // hangers land at step spacing: with step 3 and an end at x=8 going +X, the next
                // ones go to 11, 14 and so on.
                var nextFirst = first + direction * step;
                var nextLast = last + (-direction) * step;
                var orig = e.ExtractHangerTransform().Origin;
                var nextLastProj = pipeLine.Project(nextLast).XYZPoint;
                // Projecting onto the bound line clamps candidates past the pipe onto an endpoint,
                // which is how the checks below detect that a candidate leaves the pipe. For
                // example, on a pipe from 0 to 10, x=11 projects to 10.
                var nextFirstProj = pipeLine.Project(nextFirst).XYZPoint;

                // The choice uses the real candidate points, which lie on the line through the
                // aligned run, not their projections.
                if (orig.DistanceTo(nextLast) < orig.DistanceTo(nextFirst) &&
                    !nextLastProj.IsAlmostEqualTo(start) &&
                    !nextLastProj.IsAlmostEqualTo(end))
                {
                    var offset = nextLast - orig;
                    MoveHanger(doc, e, offset);
                    movedHangers.Add(e);
                    last = nextLast;
                }
                else if (orig.DistanceTo(nextLast) > orig.DistanceTo(nextFirst) &&
                    !nextFirstProj.IsAlmostEqualTo(start) &&
                    !nextFirstProj.IsAlmostEqualTo(end))
                {
                    var offset = nextFirst - orig;
                    MoveHanger(doc, e, offset);
                    movedHangers.Add(e);
                    first = nextFirst;
                }
                else
                {
                    counter++;
                }
            }

            return counter;
        }

        /// <summary>
        /// Creates extra hangers one step apart from last along direction until the next point
        /// projects onto a pipe endpoint. Each one is a clone of lastHangerSettings, re-keyed so
        /// that its direction data refers to the given pipe.
        /// </summary>
        private static List<DirectShape> CreateNewHangerForAligment(Document doc, XYZ last, XYZ direction, Line pipeLine,
            HangerSettings lastHangerSettings, double step, Element pipe, int removedHangers)
        {
            var result = new List<DirectShape>();

            while (true)
            {
                var newPoint = last + direction * step;
                var newLocated = pipeLine.Project(newPoint).XYZPoint;
                // This is the only exit of the loop: it relies on the projection eventually
                // reaching an endpoint as last advances.
                if (newLocated.IsAlmostEqualTo(pipeLine.GetEndPoint(0)) ||
                    newLocated.IsAlmostEqualTo(pipeLine.GetEndPoint(1)))
                {
                    break;
                }

                var hangerSettings = lastHangerSettings.Clone();
                // The first DirectionData entry supplies the reference MEP (its key) and whether
                // the hanger faces along it (its value).
                var direction1 = hangerSettings.SpacingAndOffsets.DirectionData.FirstOrDefault();
                var manager = new HangerBuilderManager(doc, null, hangerSettings);

                var mepIds = hangerSettings.MepIds.Select(mepId => doc.GetElement(mepId));
                manager.RefreshSnappingProperties(newLocated, mepIds);

                // A null key falls back to the aligned pipe. Vector3.One is used when no location
                // line is found, and a false flag flips the direction.
                var hangerPipe = (direction1.Key == null ? pipe : doc.GetElement(direction1.Key)).GetLocationCurveLine();
                Vector3 hangerDirection = hangerPipe?.Direction.AsVector3() ?? Vector3.One;
                if (!direction1.Value) hangerDirection = hangerDirection.Negate();

                // The pipe's own line direction is the run direction; without it the hanger
                // direction is reused, so the flag added below becomes true.
                var runDirection = pipe.GetLocationCurveLine()?.Direction.AsVector3() ?? hangerDirection;
                // The keys are copied with ToList so entries can be removed while iterating. The
                // pipe key is added at most once.
                foreach (var mepId in hangerSettings.SpacingAndOffsets.DirectionData.Keys.ToList())
                {
                    if (!hangerSettings.MepIds.Contains(mepId))
                    {
                        hangerSettings.SpacingAndOffsets.DirectionData.Remove(mepId);

                        // Keys for GalriNix the hanger no longer carries are swapped for the aligned
                        // pipe, so the new hanger keeps one direction flag for it.
                        if (!hangerSettings.SpacingAndOffsets.DirectionData.ContainsKey(pipe.UniqueId))
                        {
                            hangerSettings.SpacingAndOffsets.DirectionData.Add(pipe.UniqueId, hangerDirection.IsAlmostEqualTo_Direction(runDirection));
                        }
                    }
                }

                // Marks the clone as an extra hanger before its direction data is finally
                // reconciled with MepIds.
                hangerSettings.IsExtraHanger = true;
                UpdateDirectionInformation(doc, hangerSettings, hangerDirection);

                var newTransform = manager.GetNewAlignedDirectShapeTransform(newLocated);
                var newHanger = HangerUtils.CreateHanger(doc, hangerSettings, newTransform, ElementUtils.GetCategory(pipe), false);
                result.Add(newHanger);
                // The next point is measured from the projected location, so each step starts on
                // the pipe axis.
                last = newLocated;
            }

            return result;
        }

        private static void MoveHanger(Document doc, DirectShape dh, XYZ offset)
        {
            // Each move is its own transaction. Under RunAlignSingleHangers they are merged by the
            // enclosing group when it is assimilated.
            TransactionUtils.WrapInTransaction(doc, () => dh.Location.Move(offset), "Move Hanger by Aligment");
        }

        private static void RemoveHanger(Document doc, DirectShape e)
        {
            TransactionUtils.WrapInTransaction(doc, () => doc.Delete(e.Id), "Remove Hanger by Aligment");
        }

        /// <summary>
        /// Horizontal distance from position to the axis that runs through the group's Center along
        /// the first Galrinix's direction. The projection keeps position's Z, so height differences
        /// are ignored. For example, a center at the origin, an X direction and a position of
        /// (0.5,4,5) give (0.5,0,5) and a distance of 4.
        /// </summary>
        internal static double DistanceToCenter(RuleGroup galrinixGroup, XYZ position)
        {
            var line = galrinixGroup.AllGalrinix.First().GetLocationCurveLine();
            var start = galrinixGroup.Center;
            var vector = line.Direction.Normalize();
            var mepLine = Line.CreateBound(start, start + vector);
            var projection = position.ProjectOnto(mepLine);
            var newPosition = new XYZ(projection.X, projection.Y, position.Z);
            return position.DistanceTo(newPosition);
        }

        internal static void UpdateSplittedAssignment(Document document, XYZ hangerOrigin, HangerSettings settings, Transform revitLinkTransform)
        {
            // Convenience overload that supplies a newly created value for the final argument.
            UpdateSplittedAssignment(document, hangerOrigin, settings, revitLinkTransform, new());
        }

        /// <summary>
        /// Returns the hanger transform on an MEP element: a translation to a point on the
        /// element's axis combined with a rotation taking world Y to the horizontal run direction.
        /// Elements with a location line are handled as straight runs; otherwise elbows, P-traps
        /// and other fittings are resolved from geometry, and flex ducts from their location curve.
        /// Null is returned when no line, point or horizontal direction can be found.
        /// </summary>
        internal static Transform GetAlignedTransform(this Element mep, XYZ hangerPosition, HangerFittingRotation rotation, Transform revitLinkTransform, bool includeInsulation)
        {
            XYZ direction = null;
            Transform transform = null;
            Curve line = mep?.GetTransformedLocationCurveLine(revitLinkTransform);
            XYZ point = null;
            //Located by geometry in case location curve wasn't provided
            var geometryInstance = line == null ? mep.ExtractGeometryInstance() : null;
            if (geometryInstance != null)
            {
                var geometryTransform = revitLinkTransform.Multiply(geometryInstance.Transform);
                if (mep.IsElbow())
                {
                    if (mep.IsRectMepSystem(true))
                    {
                        line = GetSquareDuctElbowCenterLine(mep, rotation, includeInsulation, revitLinkTransform, out direction);
                        // DEFAULT projects the hanger onto the center line; other rotations use
                        // the midpoint, since Evaluate with normalized 0.5 is halfway along the
                        // curve.
                        point = rotation == HangerFittingRotation.DEFAULT ? line.Project(hangerPosition)?.XYZPoint : line?.Evaluate(0.5, true);
                    }
                    else
                    {
                        line = geometryInstance.ExtractFirstGeometry<Curve>()?.CreateTransformed(geometryTransform);
                        // The direction is the chord between the curve ends, not the tangent at
                        // the point.
                        direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
                        point = CalculatePointOnElbowLine(mep, line, direction, revitLinkTransform);
                    }
                }
                else if (mep.IsPTrap())
                {
                    // The nearest curve is searched with the hanger position moved into the linked
                    // element's own coordinates, then the result is transformed back out.
                    line = geometryInstance.ExtractNearestCurve(revitLinkTransform.Inverse.OfPoint(hangerPosition))?.CreateTransformed(geometryTransform);
                    point = line.Project(hangerPosition)?.XYZPoint;
                    direction = (line.GetEndPoint(1) - line.GetEndPoint(0)).Normalize();
                }
                else
                {
                    // Only the line is found here; point and direction are set by the
                    // straight-line block below, provided the result is a Line.
                    line = geometryInstance.ExtractNearestLine(hangerPosition, revitLinkTransform, rotation)?.CreateTransformed(geometryTransform);
                }
            }
            //Located by curve
            else if (mep is FlexDuct)
            {
                line = (mep.Location as LocationCurve).Curve.CreateTransformed(revitLinkTransform);
                var projection = line.Project(hangerPosition);
                point = projection.XYZPoint;
                var param = projection.Parameter;
                // For a flex duct the direction is the unit tangent at the hanger's projection, so
                // it follows the curve at that spot.
                direction = line.ComputeDerivatives(param, false).BasisX.Normalize();
            }
            if (line == null) return transform;

            // Direction calculated based on mep geometry
            if (line is Line straight && !mep.IsElbow())
            {
                // DEFAULT keeps the hanger's position along the run; other rotations center the
                // hanger on the segment. Elbows are excluded so their point and direction from
                // above are kept.
                point = rotation == HangerFittingRotation.DEFAULT ?
                        // Align to mep location curve (not side)
                        GeometryUtils.ProjectOntoLine(hangerPosition, straight) :
                        // Aligned to center with hanger mep rotation
                        straight.GetCenter();
                direction = straight.Direction;
            }
            if (point == null) return transform;

            // A point farther from the line than the snapping tolerance is replaced by the nearer
            // endpoint.
            if (line.Distance(point) > Constants.Geometry.SNAPPING_E)
            {
                var p1 = line.GetEndPoint(0);
                var p2 = line.GetEndPoint(1);
                point = point.DistanceTo(p1) < point.DistanceTo(p2) ? p1 : p2;
            }

            var translation = Transform.CreateTranslation(point);
            // Only the horizontal part of the direction sets the rotation, so sloped runs still
            // give an upright hanger. A vertical run leaves a near-zero vector, and null is
            // returned.
            var projectionDirection = new XYZ(direction.X, direction.Y, 0).Normalize();
            if (!projectionDirection.IsAlmostEqualTo(XYZ.Zero, Constants.Geometry.E))
            {
                transform = translation.Multiply(GeometryUtils.GetRotationTransformByTwoVectors(XYZ.BasisY, projectionDirection));
            }

            return transform;
        }

        /// <summary>
        /// Builds the center line of a rectangular elbow from its two end connectors: the connector
        /// axes are intersected, and a segment is laid along the bisector of the axes. It returns
        /// null, with direction null, unless there are exactly two end connectors and their axes
        /// intersect.
        /// </summary>
        public static Line GetSquareDuctElbowCenterLine(Element mep, HangerFittingRotation rotation, bool includeInsulation, Transform revitLinkTransform, out XYZ direction)
        {
            direction = null;
            IList<Connector> connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();
            if (connectors.Count != 2) return null;

            //Finding axises point of intersection
            IList<XYZ> axises = connectors.Select(c => c.CoordinateSystem.BasisZ.Normalize()).ToList();
            IList<XYZ> origins = connectors.Select(c => c.Origin).ToList();
            var intersection = GeometryUtils.IntersectUnboundedLines(origins[0], axises[0], origins[1], axises[1]);
            if (intersection == null) return null;

            //Calculating middle line
            XYZ bisector = (axises[0] + axises[1]).Normalize().Negate();
            var width = mep.GetOuterMepSize(includeInsulation)?.Width ?? 1;
            // Half the width times √2, e.g. width 2 gives about 1.414.
            double size = Math.Sqrt(2) * width * 0.5;
            // INVERTED turns the bisector a quarter turn about the normal of the elbow plane,
            // giving the crosswise center line.
            if (rotation == HangerFittingRotation.INVERTED)
            {
                bisector = Transform.CreateRotation(axises[0].CrossProduct(axises[1]), Math.PI / 2).OfVector(bisector);
            }
            // DEFAULT starts at the axes' intersection and runs one size along the bisector; other
            // rotations span one size on each side of the intersection.
            XYZ start = rotation == HangerFittingRotation.DEFAULT ? intersection : intersection - bisector.Multiply(size);
            XYZ end = intersection + bisector.Multiply(size);
            var line = Line.CreateBound(start, end);
            // The line and the direction are both moved through the link transform, so callers get
            // host coordinates.
            direction = revitLinkTransform.OfVector(bisector);
            return line.CreateTransformed(revitLinkTransform) as Line;
        }

        /// <summary>
        /// Identity (zero translation) unless the settings are snapped to a linked model whose
        /// instance still exists in the document.
        /// </summary>
        internal static Transform GetRevitLinkTransform(this HangerSettings settings, Document document)
        {
            if (!settings.IsLinkedModelSnapped) return Transform.CreateTranslation(XYZ.Zero);

            var elementImport = (document.GetElement(settings.LinkedModel) as RevitLinkInstance);
            return elementImport?.GetTransform() ?? Transform.CreateTranslation(XYZ.Zero);
        }

        /// <summary>
        /// Picks the hanger point on a round elbow. For a chord inclined at least π/18 from
        /// horizontal, it uses the first end connector whose axis, in host coordinates, is more
        /// than π/4 from world Z, projected onto the chord. Flatter chords use the curve's
        /// midpoint.
        /// </summary>
        private static XYZ CalculatePointOnElbowLine(Element elbow, Curve elbowLine, XYZ elboLineDirection, Transform revitLinkTransform)
        {
            XYZ point = null;
            if (BradeLia.Maths.ScalarMath.IsGreaterThanEqualTo(elboLineDirection.AngleTo(elboLineDirection.ProjectOntoXYPlane()), Math.PI / 18, 1e-6))
            {
                point = elbow.GetConnectorsByType(ConnectorType.End).FirstOrDefault(c => BradeLia.Maths.ScalarMath.IsGreaterThan(revitLinkTransform.OfVector(c.CoordinateSystem.BasisZ).AngleTo(XYZ.BasisZ), Math.PI / 4, 1e-6))?.Origin;
                point = revitLinkTransform.OfPoint(point);
                point = elbowLine.Project(point)?.XYZPoint;
            }
            else
            {
                point = elbowLine?.Evaluate(0.5, true);
            }

            return point;
        }

        /// <summary>
        /// Brings the direction-flag map in line with MepIds, and only when the two key sets
        /// differ. Stale keys are removed; each missing MEP gets a flag saying whether runDirection
        /// matches its line direction, and an MEP with no line is compared with runDirection
        /// itself, so its flag is true.
        /// </summary>
        internal static void UpdateDirectionInformation(Document document, HangerSettings settings, Vector3 runDirection)
        {
            if (settings.SpacingAndOffsets.DirectionData.Keys.Any(mepId => !settings.MepIds.Contains(mepId)) ||
                settings.MepIds.Any(mepId => !settings.SpacingAndOffsets.DirectionData.Keys.Contains(mepId)))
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
                        var mep = document.GetElement(mepId);
                        Line line = mep.GetLocationCurveLine() as Line;
                        var mepDirection = line?.Direction.AsVector3() ?? runDirection;
                        settings.SpacingAndOffsets.DirectionData.Add(mepId, runDirection.IsAlmostEqualTo_Direction(mepDirection));
                    }
                }
            }
        }

        /// <summary>
        /// Each of these overloads passes a fresh cache, so nothing is reused between calls; the
        /// filter here accepts every element.
        /// </summary>
        internal static IEnumerable<Element> GetTraverseByMep(Element mep) => GetTraverseByMep(mep, new(), t => true);
        internal static IEnumerable<Element> GetEntireTraverseByMep(Element mep) => GetEntireTraverseByMep(mep, new());

        /// <summary>
        /// Returns the cached traversal containing mep when one exists and all its elements are
        /// still valid; otherwise it traverses the run, adds the almost-connected elements not
        /// already in it, and stores the union in existenceTraverses. Callers sharing one list
        /// avoid traversing the same run twice.
        /// </summary>
        internal static IEnumerable<Element> GetTraverseByMep(Element mep, List<IEnumerable<Element>> existenceTraverses, Func<Element, bool> filter)
        {
            IEnumerable<Element> cachedTraverse = null;
            cachedTraverse = existenceTraverses.FirstOrDefault(t => t.All(m => m.IsValidObject) && t.Any(m => m.Id.GetValue_Integer() == mep.Id.GetValue_Integer()));
            if (cachedTraverse == null)
            {
                var primeTraverse = mep.TraverseConnectedAlongRun(false, true, filter);
                var otherTraverse = mep.TraverseAlmostConnectedAlognRun(
                    new HashSet<ElementId>(primeTraverse.Select(cp => cp.Id)), filter);
                cachedTraverse = primeTraverse.Union(otherTraverse).ToList();
                existenceTraverses.Add(cachedTraverse);
            }
            return cachedTraverse;
        }


        /// <summary>
        /// Same caching as GetTraverseByMep, but over everything connected and without checking
        /// that cached elements are still valid.
        /// </summary>
        internal static IEnumerable<Element> GetEntireTraverseByMep(Element mep, List<IEnumerable<Element>> existenceTraverses)
        {
            IEnumerable<Element> cachedTraverse = null;
            cachedTraverse = existenceTraverses.FirstOrDefault(t => t.Any(m => m.Id.GetValue_Integer() == mep.Id.GetValue_Integer()));
            if (cachedTraverse == null)
            {
                cachedTraverse = mep.TraverseConnected();
                existenceTraverses.Add(cachedTraverse);
            }
            return cachedTraverse;
        }

        /// <summary>
        /// Finds the Galrinix whose axis best matches point. In iteration order, a FlexDuct is
        /// returned at once, and an element whose line contains the point is returned at once;
        /// otherwise the element nearest by distance to its line wins. Elements with no line are
        /// skipped unless byConnectors is set, and null is returned when none qualifies.
        /// </summary>
        internal static Element GetNearestByLocationCurve(this IEnumerable<Element> galrinix, XYZ point,
            Transform revitLinkTransform, bool byConnectors = false)
        {
            Element subject = null;
            double minorDist = double.MaxValue;

            foreach (var mep in galrinix)
            {
                Line line = mep.GetTransformedLocationCurveLine(revitLinkTransform);

                if (mep is FlexDuct)
                {
                    return mep;
                }
                else if (line == null && byConnectors)
                {
                    var geometryInstance = mep.ExtractGeometryInstance();

                    if (mep.IsElbow())
                    {
                        var connectors = mep.GetConnectorsByType(ConnectorType.End).ToList();

                        if (connectors.Count == 2)
                        {
                            // For elbows the chord between the two end connectors stands in for
                            // the centerline. Connector origins are put through the link
                            // transform here.
                            line = Line.CreateBound(revitLinkTransform.OfPoint(connectors[0].Origin), revitLinkTransform.OfPoint(connectors[1].Origin));
                        }
                    }
                    else
                    {
                        // Fittings with more than two end connectors search with INVERTED, the
                        // others with DEFAULT.
                        line = geometryInstance.ExtractNearestLine(point, revitLinkTransform, mep.GetConnectorsByType(ConnectorType.End).Count() > 2 ? HangerFittingRotation.INVERTED : HangerFittingRotation.DEFAULT)?.CreateTransformed(geometryInstance.Transform) as Line;
                    }
                }

                if (line != null)
                {
                    if (point.IsPointInsideLineScope(line)) return mep;

                    var distance = line.Distance(point);
                    if (distance < minorDist)
                    {
                        minorDist = distance;
                        subject = mep;
                    }
                }
            }

            return subject;
        }

        /// <summary>
        /// Returns the level name when every element shares one level id, or an empty string when
        /// that level cannot be resolved. Mixed levels, or an empty input (distinct count 0),
        /// return MULTILEVEL.
        /// </summary>
        internal static string GetLevelByGalrinix(IEnumerable<Element> galrinix)
        {
            var levelMepIds = galrinix.Select(mep => mep.LevelId.GetValue_Integer()).Distinct();
            var firstMep = galrinix.FirstOrDefault();

            if (levelMepIds.Count() == 1)
            {
                return firstMep.GetMepLevel()?.Name ?? string.Empty;
            }

            return Constants.MULTILEVEL;
        }

        /// <summary>
        /// Reads the current selection, replaces each assembly with its members that pass the MEP
        /// filter, and checks that the result are Galrinix of the requested type. An empty
        /// selection leaves parts null; a failed type check still sets parts but returns Cancelled
        /// after the dialog.
        /// </summary>
        internal static Result TryGetGalrinix(UIDocument uIDoc, out IEnumerable<Element> parts, global::Galrinix.MepSystemShape type)
        {
            parts = null;
            var selection = uIDoc.Selection.GetElementIds();
            if (!selection.Any())
            {
                TaskDialog.Show("Error", "Please, select GalriNix first.", TaskDialogCommonButtons.Ok);
                return Result.Cancelled;
            }

            var galrinix = selection.Select(id => uIDoc.Document.GetElement(id)).ToList();
            // The assembly members are collected before the assemblies are removed from the list.
            var privateMembers = galrinix.Where(element => element is AssemblyInstance).Cast<AssemblyInstance>()
                                .SelectMany(assembly => assembly.GetMemberIds())
                                .Select(id => uIDoc.Document.GetElement(id)).ToList();
            galrinix.RemoveAll(element => element is AssemblyInstance);
            galrinix.AddRange(privateMembers.Where(ap => MepFilter.GetInstance(global::Galrinix.MepSystemShape.ANY).AllowElement(ap)));
            parts = galrinix;
            if (!parts.AreGalrinix(type))
            {
                TaskDialog.Show("Error", "Not all selected elements are GalriNix or GalriNix are not supported by this hanger.", TaskDialogCommonButtons.Ok);
                return Result.Cancelled;
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// True when the hanger origin lies within the span of the element's location line.
        /// </summary>
        public static bool isHangerInMEPScope(XYZ hangerOrigin, Element mep)
        {
            return hangerOrigin.IsPointInsideLineScope(mep.GetLocationCurveLine());
        }

        #region DefaultVariables
        /// <summary>
        /// Fallback placement rule. The constructor takes three lengths in fractional
        /// feet-and-inches units (10, 1, 10), a zero angle in radians, a zero value and
        /// even-group-size splitting of parallel runs.
        /// </summary>
        internal static readonly DirectHangerPlacementRuleModel DefaultRule = new DirectHangerPlacementRuleModel
            (new Length(10, LengthUnits.FractionalFootInches), new Length(1, LengthUnits.FractionalFootInches), new Length(10, LengthUnits.FractionalFootInches), new Angle(0, AngleUnits.Radians), 0, BradeLia.Common.Enumerations.ParallelRunGrouping_SplitType.EvenGroupSize);

        #endregion
        #endregion
    }
}
