/*
 * Provides Revit commands that attach hanger DirectShapes to a picked beam, attach or connect one
 * hanger to a trapeze hanger, and reset trapeze hangers when detaching them. Each public Run
 * method opens a TransactionGroup and drives user picks through the view controllers. It then
 * dispatches on the settings type returned by GetHangerProperties to a private routine. That
 * routine either moves elements in plan or changes rod length, strut and shift values, writing
 * them back with SetHangerProperties followed by HangerSettingsCache.ApplyCache. Helpers read rod
 * positions from GetRodsPointData and signal "not found" with XYZ.Zero or index -1, so callers
 * check for these before using any point or index.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Stateless static entry points. Every change is applied through
    /// TransactionUtils.WrapInTransaction inside the TransactionGroup opened by the calling Run
    /// method, so a rollback of the group undoes it.
    /// </summary>
    public static class HangerAttachDetachUtils
    {
        /// <summary>
        /// Picks happen in a fixed order: the hanger group first, then the beam. The first entry of
        /// SelectedGalrinix from the hanger pick serves as the reference pipe element for every
        /// selected hanger. Cancelling, an empty pick or an exception all leave the model
        /// unchanged, yet the method still returns Succeeded.
        /// </summary>
        public static Result RunAttachHangersToBeams(UIDocument uIDoc)
        {
            EditAssignmentViewController editAssignmentViewController = new EditAssignmentViewController(uIDoc);
            SingleSelectionViewController singleSelectionViewController = new SingleSelectionViewController(uIDoc);

            // The group wraps the per-hanger transactions so the whole batch becomes one undo step
            // named "Attach to Beam".
            using (TransactionGroup trg = new TransactionGroup(uIDoc.Document, "Attach to Beam"))
            {
                trg.Start();
                try
                {
                    // A cancelled hanger pick exits through RollBackTransactionGroup, which closes
                    // the started group before returning.
                    if (editAssignmentViewController.StartSelectHangersGroupViaTwoMods(false) is Result.Cancelled)
                        return RollBackTransactionGroup(trg);
                    // Ids that no longer resolve, or that resolve to something other than a
                    // DirectShape, become null and are filtered out. This keeps the loop below
                    // free of null checks.
                    var selected = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h is not null).ToList();

                    if (!selected.Any())
                        return RollBackTransactionGroup(trg);
                    // This element is passed as the pipe argument to every hanger below. Its
                    // location line is the reference for the projections and the clamp
                    // calculation.
                    var firstDirectShape = editAssignmentViewController.SelectedGalrinix.FirstOrDefault();
                    if (firstDirectShape is null)
                        return RollBackTransactionGroup(trg);
                    // The beam is picked after the hangers. Both the picked element and the
                    // clicked SelectedPoint are read later from this controller inside the attach
                    // routines.
                    if (singleSelectionViewController.SelectBeamElement() is Result.Cancelled)
                        return RollBackTransactionGroup(trg);

                    // Each hanger is handled on its own. A hanger whose routine returns early is
                    // simply left unchanged while the others continue.
                    foreach (var hanger in selected)
                    {
                        AttachHangerToBeam(uIDoc.Document, hanger, singleSelectionViewController, firstDirectShape);
                    }

                    // Assimilate merges all inner transactions into a single undo entry.
                    trg.Assimilate();
                }
                catch (Exception ex)
                {
                    // Any exception from one hanger rolls back the changes already made to earlier
                    // hangers in this batch.
                    Log.Instance.Error(ex);
                    trg.RollBack();
                }
            }

            return Result.Succeeded;
        }

        /// <summary>
        /// Runs the detach.
        /// </summary>
        public static Result RunDetachHangersFromBeams(UIDocument uIDoc)
        {
            // Detaching does not move anything. It only resets trapeze hanger settings to fixed
            // defaults through SetDefaultHangersProperties.
            EditAssignmentViewController editAssignmentViewController = new EditAssignmentViewController(uIDoc);

            // One group gives one undo step named "Detach from Beam".
            using (TransactionGroup trg = new TransactionGroup(uIDoc.Document, "Detach from Beam"))
            {
                trg.Start();

                try
                {
                    if (editAssignmentViewController.StartCustomSelectHangersGroupViaTwoSelectionMods(true, null) is Result.Cancelled)
                        return RollBackTransactionGroup(trg);

                    // Elements that are missing or are not DirectShapes are dropped before the
                    // settings are read.
                    var selected = editAssignmentViewController.SelectedHangersIds.Select(hId => uIDoc.Document.GetElement(hId) as DirectShape).Where(h => h is not null).ToList();
                    if (!selected.Any())
                        return RollBackTransactionGroup(trg);
                    // Dictionary.Add throws if the same hanger appears twice. The catch below then
                    // rolls back the whole group.
                    Dictionary<DirectShape, TrapezeHangerSettings> hangerSettingsPairs = [];
                    foreach (var selectedHanger in selected)
                    {
                        // Only trapeze settings are considered, and of those only hangers with top
                        // hardware on at least one end rod. Every other hanger is skipped
                        // silently.
                        if (HangerParametersUtils.GetHangerProperties(selectedHanger) is TrapezeHangerSettings trapsettings)
                            if (SetDefaultHangersProperties(trapsettings))
                            {
                                hangerSettingsPairs.Add(selectedHanger, trapsettings);
                            }
                    }
                    // All collected hangers are written in one transaction. If the dictionary is
                    // empty, that transaction still runs and only re-applies the cache.
                    UpdateHanger(uIDoc.Document, hangerSettingsPairs);
                    trg.Assimilate();
                }
                catch (Exception ex)
                {
                    trg.RollBack();
                    Log.Instance.Error(ex);
                }
            }

            return Result.Succeeded;
        }

        #region Attach hanger to hanger

        /// <summary>
        /// Repeats pick pairs until the user cancels, which is the only way out of the loop. Each
        /// completed pair is assimilated as its own undo step. A cancel rolls back only the pair in
        /// progress, so earlier pairs stay in the model.
        /// </summary>
        public static Result RunAttachHangerToHanger(UIDocument uIDoc)
        {
            SingleSelectionViewController singleSelectionViewController = new SingleSelectionViewController(uIDoc);
            // A single group object is reused across iterations and restarted for each pair.
            using (TransactionGroup trg = new TransactionGroup(uIDoc.Document, Transactions.AttachHangerToHanger))
            {
                // An exception inside an iteration is logged and rolled back, and the loop then
                // continues with a fresh pick.
                while (true)
                {
                    // After Assimilate or RollBack the status is no longer Started, so the group
                    // is started again before the next pair.
                    if (trg.GetStatus() is not TransactionStatus.Started)
                        trg.Start();

                    try
                    {
                        // The first hanger is the one that gets moved or adjusted. The second is
                        // the trapeze it attaches to.
                        if (singleSelectionViewController.SelectHanger(Static.Constants.UI.OptionBarMsg.SelectFirstHangerAttachHangerToHanger) is Result.Cancelled)
                            return RollBackTransactionGroup(trg);

                        var firstHanger = singleSelectionViewController.SelectedElement as DirectShape;

                        // The click made during this second pick becomes SelectedPoint, which
                        // later picks the relevant rod or tier position on the target hanger.
                        if (singleSelectionViewController.SelectHanger(Static.Constants.UI.OptionBarMsg.SelectSecondHangerAttachHangerToHanger, true) is Result.Cancelled)
                            return RollBackTransactionGroup(trg);

                        var secondHanger = singleSelectionViewController.SelectedElement as DirectShape;
                        // This is read right after the second pick so it refers to the click on
                        // the target hanger.
                        var selectPoint = singleSelectionViewController.SelectedPoint;

                        // A failed cast or a pick without a point ends the command instead of
                        // skipping to the next pair.
                        if (firstHanger is null || secondHanger is null || selectPoint is null)
                            return RollBackTransactionGroup(trg);
                        AttachHangerToHanger(uIDoc.Document, firstHanger, secondHanger, selectPoint);
                        // The pair's inner transactions are merged into one undo entry before the
                        // loop starts the group again.
                        trg.Assimilate();
                    }
                    catch (Exception ex)
                    {
                        trg.RollBack();
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        #endregion Attach hanger to hanger

        #region Connect rods to rods

        /// <summary>
        /// Same pick loop as RunAttachHangerToHanger, but it aligns rod bottoms with a rod of a
        /// target trapeze instead of aligning with its tier line.
        /// </summary>
        public static Result RunConnectRodsToRods(UIDocument uIDoc)
        {
            SingleSelectionViewController singleSelectionViewController = new SingleSelectionViewController(uIDoc);
            using (TransactionGroup trg = new TransactionGroup(uIDoc.Document, Transactions.ConnectRodsToRods))
            {
                // The loop ends only through a return on cancel or on a missing pick result.
                while (true)
                {
                    if (trg.GetStatus() is not TransactionStatus.Started)
                        trg.Start();

                    try
                    {
                        // The first pick selects the hanger to move. The second pick, below,
                        // selects the trapeze whose rod is the target.
                        if (singleSelectionViewController.SelectHanger(Static.Constants.UI.OptionBarMsg.SelectFirstHangerAttachRodsToRods) is Result.Cancelled)
                            return RollBackTransactionGroup(trg);

                        var firstHanger = singleSelectionViewController.SelectedElement as DirectShape;

                        // The point clicked here is used to choose the nearest rod on both
                        // hangers.
                        if (singleSelectionViewController.SelectHanger(Static.Constants.UI.OptionBarMsg.SelectSecondHangerAttachRodsToRods, true) is Result.Cancelled)
                            return RollBackTransactionGroup(trg);

                        var secondHanger = singleSelectionViewController.SelectedElement as DirectShape;
                        var selectPoint = singleSelectionViewController.SelectedPoint;

                        if (firstHanger is null || secondHanger is null || selectPoint is null)
                            return RollBackTransactionGroup(trg);
                        // Each pair is merged into its own undo entry, so undo removes one
                        // connection at a time.
                        ConnectRodsToRods(uIDoc.Document, firstHanger, secondHanger, selectPoint);
                        trg.Assimilate();
                    }
                    catch (Exception ex)
                    {
                        trg.RollBack();
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        #endregion Connect rods to rods

        #region Aux methods

        /// <summary>
        /// Rolls back and still returns Succeeded, so a user cancel is not reported to Revit as a
        /// failure.
        /// </summary>
        private static Result RollBackTransactionGroup(TransactionGroup transactionGroup)
        {
            transactionGroup.RollBack();
            return Result.Succeeded;
        }

        /// <summary>
        /// Acts only when the target hanger is a trapeze; any other target returns with no change.
        /// The first hanger's settings type chooses which connect routine runs.
        /// </summary>
        private static void ConnectRodsToRods(Document doc, DirectShape firtsHanger, DirectShape secondHanger, XYZ selectedPoint)
        {
            var firstHangerProperties = HangerParametersUtils.GetHangerProperties(firtsHanger);
            var secondHangerProperties = HangerParametersUtils.GetHangerProperties(secondHanger);
            if (firstHangerProperties is null || secondHangerProperties is null)
                return;

            if (secondHangerProperties is TrapezeHangerSettings secondHangerTrapSettings)
            {
                // The two-rod check stands apart from the mono/trapeze if-else chain below.
                if (firstHangerProperties is TwoRodsSinglePipeHangerSettings firstHangerTwoRodsSettings)
                    ConnectRwoRodsMonoPipeHangerHagerToRod(doc, firtsHanger, secondHanger, firstHangerTwoRodsSettings, secondHangerTrapSettings, selectedPoint);

                if (firstHangerProperties is MonoHangerSettings firstHangerMonoSettings)
                    ConnectMonoRodHangerHagerToRod(doc, firtsHanger, secondHanger, firstHangerMonoSettings, secondHangerTrapSettings, selectedPoint);
                else if (firstHangerProperties is TrapezeHangerSettings firstHangerTraSettings)
                    ConnectTrapezeHangerToRod(doc, firtsHanger, secondHanger, firstHangerTraSettings, secondHangerTrapSettings, selectedPoint);
            }
        }

        /// <summary>
        /// Connects the mono rod hanger hager to rod.
        /// </summary>
        private static void ConnectMonoRodHangerHagerToRod(Document doc, DirectShape monoHanger, DirectShape trapezeHanger, MonoHangerSettings hangerSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            List<XYZ> coordinates = [];

            // The target is the bottom end of the trapeze rod nearest the clicked point, found by
            // subtracting that rod's length from its stored point.
            var targetRodPoint = GetNearestTrapezeRodPoint(trapezeHanger, trapezeSettings, selectedPoint);
            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            // The mono rod bottom must not lie above the target rod bottom. If targetRodPoint.Z is
            // below monoHangerPoint.Z, nothing is moved.
            var monoHangerPoint = GetMonoHangerPoint(monoHanger, hangerSettings.Rod.Length);
            if (monoHangerPoint.IsAlmostEqualTo(XYZ.Zero) || targetRodPoint.Z < monoHangerPoint.Z)
                return;

            // This pipe is the first element listed in the hanger's MepIds and may come from a
            // linked document.
            var mep = GetFirstHangerMep(doc, hangerSettings);
            if (mep is null)
                return;

            var hangerLine = mep.GetLocationCurveLine();
            if (hangerLine is null)
                return;

            // Line.Project on a bound line returns the nearest point on the segment. An endpoint
            // match therefore means the target lies past either end of the pipe, and the
            // connection is refused.
            var pointOnMep = hangerLine.Project(targetRodPoint).XYZPoint;
            if (pointOnMep.IsAlmostEqualTo(hangerLine.GetEndPoint(0)) || pointOnMep.IsAlmostEqualTo(hangerLine.GetEndPoint(1)))
                return;

            // This is the sideways plan offset that brings the pipe axis under the target rod.
            var pipeTranslation = (targetRodPoint - pointOnMep).ProjectOntoXYPlane();
            var mepLineYProj = Line.CreateBound(hangerLine.GetEndPoint(0).ProjectOntoXYPlane(), hangerLine.GetEndPoint(1).ProjectOntoXYPlane());
            // The code continues only when that plan offset is perpendicular to the pipe's plan
            // direction, so the pipe slides sideways without running along its own axis.
            if (!pipeTranslation.IsPerpendicularTo(mepLineYProj.Direction))
                return;
            // The pipe's sideways shift is subtracted, so this vector covers only the remainder.
            // Example: mono rod at (0,0), target at (3,1), pipe along X at y=0 gives pointOnMep
            // (3,0), pipeTranslation (0,1) and hangerTranslation (3,0).
            var hangerTranslation = targetRodPoint.ProjectOntoXYPlane() - (monoHangerPoint + pipeTranslation).ProjectOntoXYPlane();

            // Both moves share one transaction, so they are undone together.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, mep.Id, pipeTranslation);
                ElementTransformUtils.MoveElement(doc, monoHanger.Id, hangerTranslation);
            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Connects the trapeze hanger to rod.
        /// </summary>
        private static void ConnectTrapezeHangerToRod(Document doc, DirectShape firstHanger, DirectShape targetTrapezeHanger, TrapezeHangerSettings hangerSettings, TrapezeHangerSettings targetTrapezeSettings, XYZ selectedPoint)
        {
            // Unlike the mono and two-rod variants, this routine slides the whole trapeze along
            // its pipe and then lengthens or shortens one rod's strut to reach the target rod.
            var mep = GetFirstHangerMep(doc, hangerSettings);
            if (mep is null)
                return;
            var targetLine = mep.GetLocationCurveLine();

            if (targetLine is null)
                return;

            // This is the bottom of the target trapeze rod nearest the clicked point.
            var targetRodPoint = GetNearestTrapezeRodPoint(targetTrapezeHanger, targetTrapezeSettings, selectedPoint);
            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            // A projection landing on an endpoint means the target is beyond the pipe's extent.
            var pointOnMep = targetLine.Project(targetRodPoint).XYZPoint;
            if (pointOnMep.IsAlmostEqualTo(targetLine.GetEndPoint(0)) || pointOnMep.IsAlmostEqualTo(targetLine.GetEndPoint(1)))
                return;

            // The hanger origin is projected onto the pipe line. The plan difference of the two
            // projections then slides the hanger along the pipe to the target's station.
            var firstHangerOrigin = firstHanger.ExtractHangerTransform().Origin;
            var projectedFirstHangerOrigin = targetLine.Project(firstHangerOrigin).XYZPoint;
            var pipeTranslation = pointOnMep.ProjectOntoXYPlane() - projectedFirstHangerOrigin.ProjectOntoXYPlane();
            var translation = pipeTranslation.Normalize().Multiply(pipeTranslation.GetLength());

            var rodPoint = XYZ.Zero;
            var isSameDirection = false;
            // Picks the rod of the moved hanger closest in plan to the target, after the
            // translation is applied. It also reports whether the target lies outboard of that
            // rod, that is, on the same side as seen from the other rod.
            var result = GetTargetRodIndexConnectTrapezeHangerToRod(firstHanger, targetRodPoint, translation, out rodPoint, out isSameDirection);
            if (result == -1)
                return;
            rodPoint -= new XYZ(0, 0, hangerSettings.Rods[result].Length);
            rodPoint -= new XYZ(0, 0, hangerSettings.Rods[result].Length);

            if (result == -1 || targetRodPoint.Z < rodPoint.Z)
                return;

            // This is the plan gap between the target rod and the chosen rod after the move.
            var length = targetRodPoint.ProjectOntoXYPlane().DistanceTo(rodPoint.ProjectOntoXYPlane());

            // When the target is outboard, the strut grows by the gap; when it lies between the
            // rods, the strut shrinks. Example: strut 0.5 with a gap of 0.2 inboard gives 0.3.
            length = isSameDirection ? length : -length;
            // A strut that would become negative cannot reach the target, so nothing is changed.
            if (hangerSettings.Rods[result].Strut + length < 0)
                return;

            var prevStrut = hangerSettings.Rods[result].Strut;
            hangerSettings.Rods[result].Strut += length;
            // Whatever delta was applied to the chosen rod's strut is added to RightRod.Shift as
            // well. For example, a strut going from 0.5 to 0.7 adds 0.2 to the shift.
            hangerSettings.RightRod.Shift += (hangerSettings.Rods[result].Strut - prevStrut);

            // The move and the settings write are issued from one wrapper call.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
                UpdateHanger(doc, hangerSettings, firstHanger);
            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Connects the two rods mono pipe hanger to the nearest trapeze rod.
        /// </summary>
        private static void ConnectRwoRodsMonoPipeHangerHagerToRod(Document doc, DirectShape firstHanger, DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings hangerSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            // The target is the bottom of the trapeze rod nearest the click.
            var targetRodPoint = GetNearestTrapezeRodPoint(trapezeHanger, trapezeSettings, selectedPoint);
            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            // This is the bottom of whichever of the two hanger rods is nearer the click. The
            // first rod uses Rod.Length and the last uses SecondRod.Length.
            var rodPoint = GetNearestRodPoint(firstHanger, hangerSettings, selectedPoint);
            if (rodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            var mep = GetFirstHangerMep(doc, hangerSettings);
            if (mep is null)
                return;

            // The pipe line is shifted in 3D so that it passes through the chosen rod bottom. This
            // copy is used only for computation; the pipe itself is moved later.
            var hangerLine = mep.GetLocationCurveLine();
            var pointOnMep = hangerLine.Project(rodPoint).XYZPoint;
            var translation = rodPoint - pointOnMep;
            hangerLine = Line.CreateBound(hangerLine.GetEndPoint(0) + translation, hangerLine.GetEndPoint(1) + translation);

            // Projecting the target onto the shifted line finds the station along the pipe that
            // faces the target. An endpoint result means the target is beyond the pipe.
            var otherRodPointOnMep = hangerLine.Project(targetRodPoint).XYZPoint;
            if (otherRodPointOnMep.IsAlmostEqualTo(hangerLine.GetEndPoint(0)) || otherRodPointOnMep.IsAlmostEqualTo(hangerLine.GetEndPoint(1)))
                return;

            // From here on, the steps match the mono variant: the pipe takes the perpendicular
            // plan offset and the hanger takes the rest.
            var pipeTranslation = (targetRodPoint - otherRodPointOnMep).ProjectOntoXYPlane();
            var mepLineYProj = Line.CreateBound(hangerLine.GetEndPoint(0).ProjectOntoXYPlane(), hangerLine.GetEndPoint(1).ProjectOntoXYPlane());
            if (!pipeTranslation.IsPerpendicularTo(mepLineYProj.Direction))
                return;
            // Example: rod bottom at (0,0), target at (2,1), pipe along X gives pipeTranslation
            // (0,1) and hangerTranslation (2,0).
            var hangerTranslation = targetRodPoint.ProjectOntoXYPlane() - (rodPoint + pipeTranslation).ProjectOntoXYPlane();

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, mep.Id, pipeTranslation);
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, hangerTranslation);
            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Attaches the hanger to hanger.
        /// </summary>
        private static void AttachHangerToHanger(Document doc, DirectShape firtsHanger, DirectShape secondHanger, XYZ selectedPoint)
        {
            // The first hanger is adjusted to sit on the second hanger's tier. The second must be
            // a trapeze, otherwise nothing happens.
            var firstHangerProperties = HangerParametersUtils.GetHangerProperties(firtsHanger);
            var secondHangerProperties = HangerParametersUtils.GetHangerProperties(secondHanger);

            if (firstHangerProperties is null || secondHangerProperties is null)
                return;

            // The mono variant does not use the clicked point; it works only from the intersection
            // of the pipe with the target tier.
            if (secondHangerProperties is TrapezeHangerSettings secondHangerTrapSettings)
            {
                if (firstHangerProperties is TwoRodsSinglePipeHangerSettings firstHangerTwoRodsSettings)
                    AttachTwoRodsMonoPipeHangerToHanger(doc, firtsHanger, secondHanger, firstHangerTwoRodsSettings, secondHangerTrapSettings, selectedPoint);
                else if (firstHangerProperties is MonoHangerSettings firstHangerMonoSettings)
                    AttachMonoHangerToHanger(doc, firtsHanger, secondHanger, firstHangerMonoSettings, secondHangerTrapSettings);
                else if (firstHangerProperties is TrapezeHangerSettings firstHangerTraSettings)
                    AttachTrapezeHangerToHanger(doc, firtsHanger, secondHanger, firstHangerTraSettings, secondHangerTrapSettings, selectedPoint);
            }
        }

        /// <summary>
        /// Moves the mono hanger in plan to the point where its pipe crosses the target trapeze's
        /// first tier line. Neither the pipe nor any settings are changed.
        /// </summary>
        private static void AttachMonoHangerToHanger(Document doc, DirectShape monoHanger, DirectShape trapezeHanger, MonoHangerSettings monoSettings, TrapezeHangerSettings trapezeSettings)
        {
            // Despite its name, this variable holds the mono hanger's rod bottom, which is its
            // stored rod point lowered by the rod length.
            var trapezeHangerPoint = GetMonoHangerPoint(monoHanger, monoSettings.Rod.Length);
            if (trapezeHangerPoint.IsAlmostEqualTo(XYZ.Zero))
                return;
            var mep = GetFirstHangerMep(doc, monoSettings);

            if (mep is null)
                return;
            // Only the first tier of the target trapeze is considered.
            var model = trapezeSettings.Trapezes.FirstOrDefault();
            if (model is null)
                return;

            // The tier line is built in a frame shifted down by the tier's total channel height in
            // the trapeze's local axes, then placed with the trapeze transform.
            Line line = TrapezeHangerTierUtils.GetTierLine(model, model.Offset, trapezeSettings, trapezeHanger.ExtractHangerTransform().Multiply(Transform.CreateTranslation(new XYZ(0, 0, -model.GetTotalChannelHeight()))));
            // Two intersection modes are tried with the rod bottom as reference point. The result
            // with the true flag takes priority whenever it has an intersection.
            var intersection = line.FindIntersection(mep.GetLocationCurveLine(), trapezeHangerPoint, true);
            var intersection2 = line.FindIntersection(mep.GetLocationCurveLine(), trapezeHangerPoint, false);

            if (!intersection.hasIntersection && !intersection2.hasIntersection)
                return;

            var intersectionPoint = !intersection.hasIntersection ? intersection2.result : intersection.result;
            // Only the plan difference is used, so the hanger moves horizontally and keeps its
            // elevation.
            var translation3d = intersectionPoint.ProjectOntoXYPlane() - trapezeHangerPoint.ProjectOntoXYPlane();
            var translation = translation3d.Normalize().Multiply(translation3d.GetLength());

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, monoHanger.Id, translation);
            }, Transactions.MoveHangerByAttachToHanger);
        }

        /// <summary>
        /// Attaches a trapeze to the target trapeze's first tier in one of three ways. It can
        /// change one rod's strut to reach the tier, move the whole hanger to the intersection, or
        /// move the hanger along its pipe under the clicked tier point and then extend a strut.
        /// </summary>
        private static void AttachTrapezeHangerToHanger(Document doc, DirectShape firstHanger, DirectShape secondHanger, TrapezeHangerSettings firstSettings, TrapezeHangerSettings secondSettings, XYZ selectedPoint)
        {
            int index = -1;
            XYZ rodPoint = XYZ.Zero;

            var model = secondSettings.Trapezes.FirstOrDefault();
            Line line = TrapezeHangerTierUtils.GetTierLine(model, model.Offset, secondSettings, secondHanger.ExtractHangerTransform().Multiply(Transform.CreateTranslation(new XYZ(0, 0, -model.GetTotalChannelHeight()))));
            // Passing true keeps rods whose projection falls on a tier line end. rodPoint comes
            // back as that rod's bottom point.
            index = GetTargetRodIndexAttachTrapezeHangerToHanger(firstHanger, firstSettings, line, out rodPoint, true);

            var mep = GetFirstHangerMep(doc, firstSettings);
            if (mep is null)
                return;

            // The pipe line is intersected with the tier line in the two modes, using the chosen
            // rod bottom as reference.
            var intersection = line.FindIntersection(mep.GetLocationCurveLine(), rodPoint, true);
            var intersection2 = line.FindIntersection(mep.GetLocationCurveLine(), rodPoint, false);

            // A -1 index or a missing intersection both become XYZ.Zero, which is the sentinel the
            // branches below test against.
            var intersectionPoint = index is -1 || !intersection.hasIntersection ? XYZ.Zero : intersection.result;

            var intersectionPointPVP = index is -1 || !intersection2.hasIntersection ? XYZ.Zero : intersection2.result;
            // First branch: the tier crosses the pipe in the first mode, so only the chosen rod's
            // strut changes.
            if (!intersectionPoint.IsAlmostEqualTo(XYZ.Zero))
            {
                // Aligned means the intersection lies from the rod toward the other end rod.
                // Example: rod at x=0, other rod at x=4 and intersection at x=1 is aligned, so the
                // strut drops by 1. An intersection at x=-1 is not aligned, so the strut grows by
                // 1.
                var areDirectionsAligned = AreDirectionsAligned(firstHanger, index, intersectionPoint, firstHanger.ExtractHangerTransform().IsInSouthEastDirection());
                var prevStrut = firstSettings.Rods[index].Strut;
                var length = intersectionPoint.ProjectOntoXYPlane().DistanceTo(rodPoint.ProjectOntoXYPlane());
                firstSettings.Rods[index].Strut += (areDirectionsAligned ? -length : length);
                // The strut delta is mirrored into RightRod.Shift, as in the other strut edits in
                // this class.
                firstSettings.RightRod.Shift += (firstSettings.Rods[index].Strut - prevStrut);
                UpdateHanger(doc, firstSettings, firstHanger);
            }
            else if (!intersectionPointPVP.IsAlmostEqualTo(XYZ.Zero))
            {
                // Second branch: only the second mode intersects, so the whole hanger moves in
                // plan so that the chosen rod bottom lands on that intersection, and the settings
                // are left unchanged.
                var translation3d = intersectionPointPVP.ProjectOntoXYPlane() - rodPoint.ProjectOntoXYPlane();
                var translation = translation3d.Normalize().Multiply(translation3d.GetLength());

                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
                }, Transactions.MoveHangerByAttachToHanger);
            }
            else
            {
                // Fallback branch: the clicked point on the second hanger is projected onto its
                // tier line. A projection on a line end means the click lies beyond the tier.
                var pointOnBeam = line.Project(selectedPoint).XYZPoint;
                if (pointOnBeam.IsAlmostEqualTo(line.GetEndPoint(0)) || pointOnBeam.IsAlmostEqualTo(line.GetEndPoint(1)))
                    return;
                // MepIds holds strings, and this entry is resolved directly in the host document
                // rather than through GetFirstHangerMep.
                var targetMepId = firstSettings.MepIds.FirstOrDefault();
                if (targetMepId is null)
                    return;
                var targetMep = doc.GetElement(targetMepId);

                var targetMepLine = targetMep.GetLocationCurveLine();
                if (targetMepLine is null)
                    return;

                // This finds the station on the hanger's pipe that lies opposite the clicked tier
                // point. A station at a pipe end refuses the move.
                var projectionPoint = targetMepLine.Project(pointOnBeam).XYZPoint;

                if (projectionPoint.IsAlmostEqualTo(targetMepLine.GetEndPoint(0)) || projectionPoint.IsAlmostEqualTo(targetMepLine.GetEndPoint(1)))
                    return;
                // The translation slides the hanger origin's projection on the pipe to that
                // station, so the hanger moves along its pipe.
                var hangerPoint = firstHanger.ExtractHangerTransform().Origin;
                var projectedHangerPoint = mep.GetLocationCurveLine().Project(hangerPoint).XYZPoint;
                var translation3d = projectionPoint.ProjectOntoXYPlane() - projectedHangerPoint.ProjectOntoXYPlane();
                var translation = translation3d.Normalize().Multiply(translation3d.GetLength());

                // This is where the chosen rod ends up after the move. The strut then grows by its
                // plan distance to the tier point; this branch only ever adds.
                var rodPointMoved = rodPoint + translation;
                var prevStrut = firstSettings.Rods[index].Strut;
                firstSettings.Rods[index].Strut += rodPointMoved.ProjectOntoXYPlane().DistanceTo(pointOnBeam.ProjectOntoXYPlane());
                firstSettings.RightRod.Shift += (firstSettings.Rods[index].Strut - prevStrut);

                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
                    // The settings are written straight to the element and the cache is re-applied
                    // in the same transaction as the move, so they are undone together.
                    HangerParametersUtils.SetHangerProperties(firstHanger, firstSettings);
                    HangerSettingsCache.Instance(doc).ApplyCache();
                }, Transactions.MoveHangerByAttachToHanger);
            }
        }

        /// <summary>
        /// Attaches the mono pipe two rod point to rod.
        /// </summary>
        private static void AttachTwoRodsMonoPipeHangerToHanger(Document doc, DirectShape firstHanger, DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings firstSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            // Moves the two-rod hanger in plan so that its first rod point, taken without
            // subtracting any rod length, lands where the pipe crosses the target trapeze's first
            // tier.
            List<PointData> pointData = HangerParametersUtils.GetRodsPointData(firstHanger);
            if (!pointData.Any())
                return;
            // This is the stored point of the first rod entry, not its bottom. Only its plan
            // position matters for the move below.
            XYZ rodPoint = pointData.FirstOrDefault().Point.AsXYZ();

            var mep = GetFirstHangerMep(doc, firstSettings);
            if (mep is null)
                return;

            var model = trapezeSettings.Trapezes.FirstOrDefault();
            if (model is null)
                return;
            // This tier line is built the same way as in the mono and trapeze attach routines.
            Line line = TrapezeHangerTierUtils.GetTierLine(model, model.Offset, trapezeSettings, trapezeHanger.ExtractHangerTransform().Multiply(Transform.CreateTranslation(new XYZ(0, 0, -model.GetTotalChannelHeight()))));
            var intersection = line.FindIntersection(mep.GetLocationCurveLine(), rodPoint, true);
            var intersection2 = line.FindIntersection(mep.GetLocationCurveLine(), rodPoint, false);

            if (!intersection.hasIntersection && !intersection2.hasIntersection)
                return;

            // The first-mode result is preferred, and the second-mode result is used only when the
            // first finds nothing.
            var intersectionPoint = !intersection.hasIntersection ? intersection2.result : intersection.result;
            var translation3d = intersectionPoint.ProjectOntoXYPlane() - rodPoint.ProjectOntoXYPlane();
            var translation = translation3d.Normalize().Multiply(translation3d.GetLength());

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
            }, Transactions.MoveHangerByAttachToHanger);
        }

        /// <summary>
        /// Gets the mono hanger point.
        /// </summary>
        private static XYZ GetMonoHangerPoint(DirectShape hanger, double rodLength)
        {
            // Returns the first rod's stored point lowered by rodLength, or XYZ.Zero when the
            // hanger has no rod point data. Example: point (2,3,10) with length 4 gives (2,3,6).
            List<PointData> pointData = HangerParametersUtils.GetRodsPointData(hanger);
            if (!pointData.Any())
                return XYZ.Zero;
            return pointData.FirstOrDefault().Point.AsXYZ() - new XYZ(0, 0, rodLength);
        }

        /// <summary>
        /// Sets the default hangers properties.
        /// </summary>
        private static bool SetDefaultHangersProperties(TrapezeHangerSettings settings)
        {
            // If neither end rod has top hardware, the hanger is left alone and false keeps it out
            // of the update batch.
            if (settings.LeftRod.RodTopHardware is RodTopHardware.None && settings.RightRod.RodTopHardware is RodTopHardware.None)
                return false;
            // The fixed values below overwrite strut, clamp offsets, rod struts and rod lengths on
            // both end rods. SnappingRequireUpdate is set to true.
            settings.Strut = 0.05d;
            settings.LeftRod.ClampZOffset = settings.RightRod.ClampZOffset = 0;
            settings.LeftRod.Strut = settings.RightRod.Strut = 0.166667;
            settings.LeftRod.Length = settings.RightRod.Length = 1d;
            settings.SnappingRequireUpdate = true;
            return true;
        }

        /// <summary>
        /// Attaches the hanger to beam.
        /// </summary>
        private static void AttachHangerToBeam(Document doc, DirectShape hanger, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            // Dispatches on the settings type. Any type not listed returns without changes.
            var hangerSettings = hanger.GetHangerProperties();
            var documentInfo = hanger.GetDocumentInfo(hangerSettings);
            if (hangerSettings is null)
                return;

            // The two-rod check comes before the mono check in this else-if chain.
            if (hangerSettings is TwoRodsSinglePipeHangerSettings twoRodsHangerSettings)
                AttachTwoRodsMonoPipeHangerToBeam(doc, hanger, twoRodsHangerSettings, singleSelectionViewController, pipe);
            else if (hangerSettings is MonoHangerSettings monoHangerSettings)
                AttachSingleRodHangerToBeam(doc, hanger, monoHangerSettings, singleSelectionViewController, pipe);
            else if (hangerSettings is TrapezeHangerSettings traHangerSettings)
                AttachTrapezeHangerToBeam(doc, hanger, traHangerSettings, pipe.GetTransformedLocationCurveLine(documentInfo.GetRevitLinkTransform()), singleSelectionViewController);
            else if (hangerSettings is DuctStrapHangerSettings ductHangerSettings)
            {
                // Strap hangers take the pipe element itself. Only the trapeze branch above
                // receives a pipe line already moved into the hanger document's coordinates
                // through its link transform.
                AttachDuctStrapHangerToBeam(doc, hanger, ductHangerSettings, singleSelectionViewController, pipe);
            }
            else if (hangerSettings is RoundStrapHangerSettings roundHangerSettings)
            {
                AttachRoundStrapHangerToBeam(doc, hanger, roundHangerSettings, singleSelectionViewController, pipe);
            }
        }

        /// <summary>
        /// The round strap rod point is first pulled onto the pipe axis. The clamp calculation then
        /// decides whether the hanger moves along the beam or the pipe moves.
        /// </summary>
        private static void AttachRoundStrapHangerToBeam(Document doc, DirectShape hanger, RoundStrapHangerSettings settings, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            // Global settings are read fresh on each call. The same object is later changed and
            // saved by UpdateManualAttachFunctionalityParameter.
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var automatedBeamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;

            var rodsPointData = HangerParametersUtils.GetRodsPointData(hanger);
            var hangerTransform = hanger.ExtractHangerTransform();
            if (!rodsPointData.Any())
                return;

            var rodPoint = rodsPointData.FirstOrDefault().Point.AsXYZ();
            // Projecting onto the transformed pipe line puts the reference point on the pipe axis.
            rodPoint = doc.GetTransformedLocationLine(pipe).Project(rodPoint).XYZPoint;

            // The clicked beam and click point both come from the controller's last pick.
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rodPoint, singleSelectionViewController.SelectedElement, automatedBeamDetectionSettings.TopOfBeam, hangerTransform, true, doc.GetTransformedLocationLine(pipe), singleSelectionViewController.SelectedPoint); ;

            // The clamp builder is looked up by the description of the configured side beam
            // attachment. If it is not an IHangerClampBuilder, nothing happens.
            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;
            if (attachmentBuilder is not null)
            {
                // The along-move case uses a fixed offset; otherwise the builder's width shift is
                // used. Both values are negated.
                var offset = -(result.IsAlongMove ? 0.0625 : attachmentBuilder.GetWidthShift());

                UpdateManualAttachFunctionalityParameter(globalSettings, true);

                // IsAlongMove decides which element moves: the hanger when true, the pipe when
                // false.
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, result.IsAlongMove ? hanger : pipe, result, rodPoint, offset);

                UpdateManualAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Picks the strap side, left or right, nearest the click and attaches that side's bottom
        /// point to the beam.
        /// </summary>
        private static void AttachDuctStrapHangerToBeam(Document doc, DirectShape hanger, DuctStrapHangerSettings settings, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var automatedBeamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;

            var hangerTransform = hanger.ExtractHangerTransform();

            // In the hanger's local frame, the reference lies half the duct height below the
            // origin.
            XYZ localOffset = XYZ.Zero - (XYZ.BasisZ.Multiply(settings.MepHeight * 0.5));

            // Each side sits half the width plus one gauge thickness from the centre. Example:
            // width 2, thickness 0.1 and height 1 give local points (-1.1,0,-0.5) and
            // (1.1,0,-0.5).
            double shift = (0.5 * settings.Width + settings.MetalGaugeThickness);
            XYZ leftPoint = localOffset - (XYZ.BasisX.Multiply(shift));
            XYZ rightPoint = localOffset + (XYZ.BasisX.Multiply(shift));

            // Both side points are transformed to model coordinates before being compared with the
            // click.
            leftPoint = hangerTransform.OfPoint(leftPoint);
            rightPoint = hangerTransform.OfPoint(rightPoint);
            // When both distances are equal, the right side is used.
            bool isLeft = leftPoint.DistanceTo(singleSelectionViewController.SelectedPoint) < rightPoint.DistanceTo(singleSelectionViewController.SelectedPoint);
            XYZ selectedPoint = isLeft ? leftPoint : rightPoint;

            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, selectedPoint, singleSelectionViewController.SelectedElement, automatedBeamDetectionSettings.TopOfBeam, hangerTransform, true, doc.GetTransformedLocationLine(pipe), singleSelectionViewController.SelectedPoint); ;

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.LeftUpperAttachmentSettings.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder is not null)
            {
                // The base offset is the negated width shift of the clamp builder.
                var offset = -attachmentBuilder.GetWidthShift();

                // With a close result on the left side, one more gauge thickness is subtracted.
                if (result.IsClose)
                {
                    if (isLeft || (!result.IsClose))
                        offset -= settings.MetalGaugeThickness;
                }
                // An along move replaces any offset computed above.
                if (result.IsAlongMove)
                    offset = -0.0625;

                // The manual attach flag is saved as true before the move and saved back to false
                // right after it.
                UpdateManualAttachFunctionalityParameter(globalSettings, true);
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, result.IsAlongMove ? hanger : pipe, result, selectedPoint, offset);

                UpdateManualAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Attaches the trapeze hanger to beam.
        /// </summary>
        private static void AttachTrapezeHangerToBeam(Document doc, DirectShape hanger, TrapezeHangerSettings trapezeInfo, Line pipeLine, SingleSelectionViewController singleSelectionViewController)
        {
            // Either rewrites one rod's clamp length and strut or, for an along move, moves the
            // whole hanger. Several results end with no change: a missing beam, no usable rod, an
            // invalid calculation, an I-type beam, or a clamp already within tolerance.
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();

            var element = singleSelectionViewController.SelectedElement;
            int floorOrRoofIndex = -1;
            XYZ rodPoint = XYZ.Zero;
            if (element is null)
                return;

            // The chosen rod index is in the order used by trapezeInfo.Rods, and rodPoint is that
            // rod's bottom.
            floorOrRoofIndex = GetTargetRodIndexAttachTrapezeHangerToBeam(doc, hanger, trapezeInfo, element, out rodPoint);
            if (floorOrRoofIndex is -1)
                return;
            var automatedBeamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var hangerTransform = hanger.ExtractHangerTransform();

            var firstHangerMep = GetFirstHangerMep(doc, trapezeInfo);
            if (firstHangerMep is null)
                return;

            // The false argument differs from the strap and mono calls, which pass true.
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rodPoint, element, automatedBeamDetectionSettings.TopOfBeam, hangerTransform, false, pipeLine, singleSelectionViewController.SelectedPoint);
            if (!result.IsValid)
                return;

            var hangerRod = trapezeInfo.Rods[floorOrRoofIndex];
            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(hangerRod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;
            // When no clamp builder is found, the minimum tolerance falls back to 0.
            var minTolerance = attachmentBuilder?.GetMinTolerance(hangerRod.Diameter) ?? 0;
            // Tells whether the clamp point lies from the chosen rod toward the other end rod.
            // GetAdditionalStrut uses it to decide the sign of the extra strut.
            var areDirectionsAligned = AreDirectionsAligned(hanger, floorOrRoofIndex, result.ClampAttachmentPoint, hanger.ExtractHangerTransform().IsInSouthEastDirection());

            // I-type beams are rejected only after the calculation has run.
            if (result.BeamType is BeamTypes.IType)
                return;

            result.AdditionalStrut = BeamsLogicManager.GetInstance().GetAdditionalStrut(result, minTolerance, areDirectionsAligned);

            // For a rod that already has a clamp, a plan distance below the builder's maximum
            // tolerance means it is close enough, and nothing changes. A null tolerance makes the
            // comparison false, so the code continues.
            if (hangerRod.RodTopHardware is RodTopHardware.Clamp)
            {
                var rodProjectedPointer2 = (result.ClampAttachmentPoint.ProjectOntoXYPlane()).DistanceTo(rodPoint.ProjectOntoXYPlane());
                var maxTolerance = attachmentBuilder?.GetMaxTolerance(hangerRod.Diameter);
                if (rodProjectedPointer2 < maxTolerance && maxTolerance is not null)

                    return;
            }
            // On a three-rod trapeze, the middle rod is adjusted through Shift instead of Strut.
            var isCenterRod = trapezeInfo.Rods.Count == 3 && floorOrRoofIndex == 1;
            UpdateManualAttachFunctionalityParameter(globalSettings, true);
            if (!result.IsAlongMove)
            {
                // The attach elevation is the clamp Z minus the adjusted distance plus the rod
                // extension. Example: clamp Z 20, adjusted distance 1, extension 0.25 and rod
                // bottom Z 10 give attach 19.25, length 9.25 and ClampZOffset 0.75.
                SetNewHangerParameters(trapezeInfo, floorOrRoofIndex, result.ClampAttachmentPoint.Z - result.AdjustedDistance + automatedBeamDetectionSettings.BeamClampRodExtension, rodPoint.Z, result.AdjustedDistance - automatedBeamDetectionSettings.BeamClampRodExtension, result.AdditionalStrut, result.ClampAngle, automatedBeamDetectionSettings.TopOfBeam, result.CloseClampAttachment, isCenterRod);
                UpdateHanger(doc, trapezeInfo, hanger);
            }
            else
            {
                // In the along-move case the rod settings are kept and the hanger is moved, with
                // minTolerance as the offset.
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, hanger, result, rodPoint, minTolerance);
            }
            UpdateManualAttachFunctionalityParameter(globalSettings, false);
        }

        /// <summary>
        /// Attaches the single rod hanger to beam.
        /// </summary>
        private static void AttachSingleRodHangerToBeam(Document doc, DirectShape hanger, MonoHangerSettings hangerSettings, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            // Attaches the mono rod bottom to the beam, moving either the hanger or the pipe.
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var automatedBeamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var hangerTransform = hanger.ExtractHangerTransform();

            // XYZ.Zero here means the hanger has no rod data.
            var rodPoint = GetMonoHangerPoint(hanger, hangerSettings.Rod.Length);

            if (rodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rodPoint, singleSelectionViewController.SelectedElement, automatedBeamDetectionSettings.TopOfBeam, hangerTransform, true, doc.GetTransformedLocationLine(pipe), singleSelectionViewController.SelectedPoint);
            if (!result.IsValid)
                return;

            // Without a matching clamp builder, nothing is moved and the flag is not touched.
            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(hangerSettings.Rod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;
            if (attachmentBuilder is not null)
            {
                var minTolerance = attachmentBuilder.GetMinTolerance(hangerSettings.Rod.Diameter);
                UpdateManualAttachFunctionalityParameter(globalSettings, true);
                // IsAlongMove picks the element to move; the rod bottom and minTolerance are
                // handed to the move helper.
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, result.IsAlongMove ? hanger : pipe, result, rodPoint, minTolerance);

                UpdateManualAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Attaches the mono pipe two rod point to beam.
        /// </summary>
        private static void AttachTwoRodsMonoPipeHangerToBeam(Document doc, DirectShape hanger, TwoRodsSinglePipeHangerSettings hangerSettings, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            // Chooses whichever of the two rods is nearer the beam and attaches that rod's stored
            // point.
            XYZ rodPoint = XYZ.Zero;
            var globalSettings = new GlobalHangerSettingStoringUtils(false).GetSettings();
            var automatedBeamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var element = singleSelectionViewController.SelectedElement;
            if (element is null)
                return;

            // Hangers that do not have exactly two rod points return -1 and are left unchanged.
            if (GetTargetRodIndex(doc, hanger, element, out rodPoint) is -1)
                return;

            // Unlike the trapeze path, result.IsValid is not checked here.
            var result = BeamsLogicManager.GetInstance().GetClampCalculationInfo(doc, rodPoint, element, automatedBeamDetectionSettings.TopOfBeam, hanger.ExtractHangerTransform(), true, doc.GetTransformedLocationLine(pipe), singleSelectionViewController.SelectedPoint);
            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(hangerSettings.Rod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder is not null)
            {
                var minTolerance = attachmentBuilder.GetMinTolerance(hangerSettings.Rod.Diameter);
                UpdateManualAttachFunctionalityParameter(globalSettings, true);
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, result.IsAlongMove ? hanger : pipe, result, rodPoint, minTolerance);

                UpdateManualAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Updates the hanger.
        /// </summary>
        private static void UpdateHanger(Document doc, TrapezeHangerSettings trapezeInfo, DirectShape hanger)
        {

            // Writes one trapeze's settings and re-applies the cache in a single transaction.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                hanger.SetHangerProperties(trapezeInfo);
                HangerSettingsCache.Instance(doc).ApplyCache();
            }, Transactions.UpdateHangerProperties);
        }
        private static void UpdateHanger(Document doc, Dictionary<DirectShape, TrapezeHangerSettings> pairs)
        {

            // Writes every pair and then applies the cache once, all in one transaction.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                foreach (var pair in pairs)
                {
                    pair.Key.SetHangerProperties(pair.Value);
                }
                HangerSettingsCache.Instance(doc).ApplyCache();
            }, Transactions.UpdateHangerProperties);
        }

        /// <summary>
        /// Gets the target rod index.
        /// </summary>
        private static int GetTargetRodIndex(Document doc, DirectShape hanger, Element beam, out XYZ basePoint)
        {
            // Returns 0 or 1 for a hanger with exactly two rod points, or -1 otherwise. basePoint
            // is the chosen rod's stored point, with no length subtracted.
            basePoint = XYZ.Zero;
            int index = -1;
            List<PointData> pointData = HangerParametersUtils.GetRodsPointData(hanger);
            if (!pointData.Any() || pointData.Count != 2)
                return index;
            // For a beam without a location line, the middle of its bounding box diagonal stands
            // in as the reference.
            var curve = doc.GetTransformedLocationLine(beam);
            if (curve is null)
            {
                var diagonal = doc.GetBBoxDiagonal(beam);
                if (diagonal is not null)
                {
                    // The diagonal midpoint is the box centre, which is compared by plan distance
                    // in FindClosestPointIndexToPoint.
                    var beamOrigin = (diagonal.GetEndPoint(0) + diagonal.GetEndPoint(1)) * 0.5;
                    return FindClosestPointIndexToPoint(pointData, beamOrigin, hanger.ExtractHangerTransform().IsInSouthEastDirection(), out basePoint);
                }
                else
                    return index;
            }
            // First and last here follow list order, not the Id-based orientation used by the Find
            // helpers.
            var firstRodPoint = pointData.First().Point.AsXYZ();
            var lastRodPoint = pointData.Last().Point.AsXYZ();
            var firstRodPointProj = firstRodPoint.ProjectOntoXYPlane();
            var lastRodPointProj = lastRodPoint.ProjectOntoXYPlane();
            // Both rod points and their feet on the beam line are flattened to the XY plane, so
            // elevation does not affect the choice.
            var firstRodOnCurveProj = curve.Project(firstRodPointProj).XYZPoint.ProjectOntoXYPlane();
            var lastRodOnCurveProj = curve.Project(lastRodPointProj).XYZPoint.ProjectOntoXYPlane();

            var firstDistance = firstRodPointProj.DistanceTo(firstRodOnCurveProj);
            var secondDistance = lastRodPointProj.DistanceTo(lastRodOnCurveProj);
            // The rod with the smaller plan distance to the beam wins, and a tie goes to the
            // second rod.
            if (firstDistance < secondDistance)
            {
                basePoint = firstRodPoint;
                index = 0;
            }
            else
            {
                basePoint = lastRodPoint;
                index = 1;
            }
            return index;
        }

        /// <summary>
        /// Gets the target rod index.
        /// </summary>
        private static int GetTargetRodIndexAttachTrapezeHangerToBeam(Document doc, DirectShape hanger, TrapezeHangerSettings trapezeInfo, Element beam, out XYZ basePoint)
        {
            // Returns the trapeze rod index to clamp, or -1, along with that rod's bottom point.
            int selectedRod = -1;
            basePoint = XYZ.Zero;
            List<PointData> pointsData = HangerParametersUtils.GetRodsPointData(hanger);
            if (!pointsData.Any())
                return selectedRod;
            // A beam with a location line uses strut feasibility in FindClosestPointIndexToLine;
            // otherwise the bounding box centre is compared by plan distance only.
            var curve = doc.GetTransformedLocationLine(beam);
            if (curve is null)
            {
                var diagonal = doc.GetBBoxDiagonal(beam);
                if (diagonal is not null)
                {
                    var beamOrigin = (diagonal.GetEndPoint(0) + diagonal.GetEndPoint(1)) * 0.5;
                    selectedRod = FindClosestPointIndexToPoint(pointsData, beamOrigin, hanger.ExtractHangerTransform().IsInSouthEastDirection(), out basePoint);
                }
                else
                    selectedRod = -1;
            }
            else
            {
                selectedRod = FindClosestPointIndexToLine(trapezeInfo.Rods, curve, pointsData, hanger.ExtractHangerTransform().IsInSouthEastDirection(), out basePoint);
                if (selectedRod is -1)
                    return selectedRod;
                // A rod bottom projecting onto a beam end lies beyond the beam, so the rod is
                // rejected.
                var intersection = curve.Project(basePoint);
                if (curve.GetEndPoint(0).IsAlmostEqualTo(intersection.XYZPoint) || curve.GetEndPoint(1).IsAlmostEqualTo(intersection.XYZPoint))
                    selectedRod = -1;
            }
            return selectedRod;
        }

        /// <summary>
        /// Gets the target rod index.
        /// </summary>
        private static int GetTargetRodIndexAttachTrapezeHangerToHanger(DirectShape hanger, TrapezeHangerSettings trapezeInfo, Line beamCurve, out XYZ basePoint, bool ignoreLineEdges = false)
        {
            // Same as the beam variant but against a tier line. ignoreLineEdges keeps rods whose
            // projection falls on a line end.
            int selectedRod = -1;
            basePoint = XYZ.Zero;
            List<PointData> pointsData = HangerParametersUtils.GetRodsPointData(hanger);
            if (!pointsData.Any())
                return -1;

            // Returns -1 when no rod's strut or shift can absorb its signed plan distance to the
            // line.
            selectedRod = FindClosestPointIndexToLine(trapezeInfo.Rods, beamCurve, pointsData, hanger.ExtractHangerTransform().IsInSouthEastDirection(), out basePoint);
            if (selectedRod is -1)
                return selectedRod;
            var intersection = beamCurve.Project(basePoint);
            if (!ignoreLineEdges)
                if (beamCurve.GetEndPoint(0).IsAlmostEqualTo(intersection.XYZPoint) || beamCurve.GetEndPoint(1).IsAlmostEqualTo(intersection.XYZPoint))
                    selectedRod = -1;

            return selectedRod;
        }

        private static int GetTargetRodIndexConnectTrapezeHangerToRod(DirectShape dh, XYZ targetPoint, XYZ translation, out XYZ basePoint, out bool isSameDirection)
        {
            // Works entirely in plan. The returned basePoint is the chosen rod point after
            // translation, with Z set to zero.
            int selectedRod = -1;
            basePoint = XYZ.Zero;
            isSameDirection = false;

            List<PointData> pointsData = HangerParametersUtils.GetRodsPointData(dh);
            if (!pointsData.Any())
                return selectedRod;

            // The target and all rod points are flattened to Z=0, and the translation is applied
            // before comparing.
            targetPoint = targetPoint.ProjectOntoXYPlane();
            var pointsYProj = pointsData.Select(a => (a.Point.AsXYZ() + translation).ProjectOntoXYPlane()).ToList();

            int indexClosest = -1;
            double distanceMin = double.MaxValue;

            // Strict less-than keeps the first rod on ties.
            for (int i = 0; i < pointsYProj.Count; i++)
            {
                XYZ point = pointsYProj[i];
                double distance = targetPoint.DistanceTo(point);
                if (distance < distanceMin)
                {
                    distanceMin = distance;
                    basePoint = point;
                    indexClosest = i;
                }
            }

            // The other rod is always an end rod. With two rods it is the opposite one; otherwise
            // 0 pairs with 2, and 1 pairs with 0.
            int indexOtherRod;
            if (pointsData.Count == 2)
            {
                indexOtherRod = 1 - indexClosest;
            }
            else
            {
                indexOtherRod = indexClosest == 0 ? 2 : 0;
            }

            // Two unit vectors point from each of the two rods toward the target.
            var direction = (targetPoint - pointsYProj[indexClosest]).Normalize();
            var otherDirection = (targetPoint - pointsYProj[indexOtherRod]).Normalize();

            // True when both vectors match, meaning the target is outboard of the closest rod.
            // Example: rods at x=0 and x=4 with the target at x=-1 gives true; the target at x=1
            // gives false.
            isSameDirection = Math.Abs(direction.DotProduct(otherDirection) - 1.0) < 1e-6;

            selectedRod = indexClosest;

            // A south-east orientation reverses the index: 0 and 1 swap for two rods, and 0 and 2
            // swap for three while 1 stays.
            if (dh.ExtractHangerTransform().IsInSouthEastDirection())
            {
                if (pointsData.Count == 2)
                {
                    selectedRod = 1 - selectedRod;
                }
                else if (pointsData.Count == 3)
                {
                    selectedRod = selectedRod == 1 ? 1 : 2 - selectedRod;
                }
            }

            return selectedRod;
        }

        /// <summary>
        /// Gets the nearest trapeze rod point.
        /// </summary>
        private static XYZ GetNearestTrapezeRodPoint(DirectShape trapezeHanger, TrapezeHangerSettings trapezeSettings, XYZ targetPoint)
        {
            // Returns the bottom of the rod nearest targetPoint by 3D distance, or XYZ.Zero when
            // there is no point data. Point data order is matched with trapezeSettings.Rods by
            // index.
            List<XYZ> coordinates = [];
            XYZ ressult = XYZ.Zero;
            List<PointData> pointData = HangerParametersUtils.GetRodsPointData(trapezeHanger);

            if (!pointData.Any())
                return XYZ.Zero;

            coordinates = [.. pointData.Select(a => a.Point.AsXYZ())];

            var minLenth = double.MaxValue;

            for (int i = 0; i < coordinates.Count; i++)
            {
                // Each rod bottom is its stored point lowered by the length of the rod at the same
                // index.
                XYZ coordPoint = coordinates[i] - new XYZ(0, 0, trapezeSettings.Rods[i].Length);
                var length = coordPoint.DistanceTo(targetPoint);
                if (length < minLenth)
                {
                    minLenth = length;
                    ressult = coordPoint;
                }
            }
            return ressult;
        }

        /// <summary>
        /// Gets the nearest rod point.
        /// </summary>
        private static XYZ GetNearestRodPoint(DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings hangerSettings, XYZ targetPoint)
        {
            // Only the first and last point entries are compared. Their bottoms use Rod.Length and
            // SecondRod.Length respectively.
            List<XYZ> coordinates = [];
            XYZ ressult = XYZ.Zero;
            List<PointData> pointsData = HangerParametersUtils.GetRodsPointData(trapezeHanger);

            if (!pointsData.Any())
                return XYZ.Zero;

            coordinates = [.. pointsData.Select(a => a.Point.AsXYZ())];

            var firstPoint = coordinates.First() - new XYZ(0, 0, hangerSettings.Rod.Length);
            var lastPoint = coordinates.Last() - new XYZ(0, 0, hangerSettings.SecondRod.Length);

            var firstDistance = targetPoint.DistanceTo(firstPoint);
            var lastDistance = targetPoint.DistanceTo(lastPoint);

            // When both distances are equal, the last rod's bottom is returned.
            return firstDistance < lastDistance ? firstPoint : lastPoint;
        }

        /// <summary>
        /// Finds the closest point index to point.
        /// </summary>
        private static int FindClosestPointIndexToPoint(List<PointData> pointsData, XYZ beamOrigin, bool isInSouthEastDirection, out XYZ basePoint)
        {
            // pointData_ is the rod with Id 0, or the one with the highest Id when the hanger
            // faces south-east. pointData2_ is the opposite end, and index 0 always refers to
            // pointData_.
            var pointData_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            // With fewer than three points the middle becomes XYZ.Zero, which the checks below
            // read as "no middle rod".
            var pointData_mid = pointsData.Count == 3 ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var pointData2_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();
            var beamOriginProj = beamOrigin.ProjectOntoXYPlane();
            var pointDataProj = pointData_.ProjectOntoXYPlane();
            var pointDataProjMid = pointData_mid.ProjectOntoXYPlane();
            var pointData2Proj = pointData2_.ProjectOntoXYPlane();

            // All distances are measured in plan from the beam origin.
            var len = pointDataProj.DistanceTo(beamOriginProj);
            // The middle-rod distance uses the projected middle point, like the ends, so its Z
            // is not part of the distance.
            var lenMid = pointDataProjMid.IsAlmostEqualTo(XYZ.Zero) ? double.MaxValue : pointDataProjMid.DistanceTo(beamOriginProj);
            var len2 = pointData2Proj.DistanceTo(beamOriginProj);
            // True exactly when a middle rod point exists.
            bool isNotCentralPntTherefore2Rod = !pointData_mid.IsAlmostEqualTo(XYZ.Zero);
            // The nearer end is found first, and then it is compared with the middle rod. Example:
            // rods at x=0, 2 and 4 with origin x=1.5 give end distances 1.5 and 2.5 and a middle
            // distance of 0.5, so the result is index 1.
            if (len < len2)
            {
                if (isNotCentralPntTherefore2Rod)
                {
                    basePoint = len < lenMid ? pointData_ : pointData_mid;
                    return !basePoint.IsAlmostEqualTo(pointData_) ? 1 : 0;
                }
                basePoint = pointData_;
                return 0;
            }
            // The second end is nearer, or tied. Index Count-1 is returned unless the middle rod
            // is closer.
            if (isNotCentralPntTherefore2Rod)
            {
                basePoint = len2 < lenMid ? pointData2_ : pointData_mid;
                return !basePoint.IsAlmostEqualTo(pointData2_) ? 1 : (pointsData.Count - 1);
            }
            basePoint = pointData2_;
            return (pointsData.Count - 1);
        }

        /// <summary>
        /// Finds the closest point index to line.
        /// </summary>
        private static int FindClosestPointIndexToLine(List<TrapezeRodModel> rods, Curve curve, List<PointData> pointsData, bool isInSouthEastDirection, out XYZ basePoint)
        {
            // Chooses among the end rods and, for three rods, the middle rod. A candidate must be
            // able to reach the line with a positive strut, or a positive shift for a three-rod
            // middle. Among the candidates the smallest plan distance wins.
            int selectedRod = -1;
            basePoint = XYZ.Zero;

            // End points are ordered by Id and orientation exactly as in
            // FindClosestPointIndexToPoint.
            var pointData_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            var pointData_mid = pointsData.Count == 3 ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var pointData2_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();

            #region Handle first point

            // Gives the first end rod's plan point, its plan foot on the curve, the distance
            // between them, and the vector from the foot to the point.
            var pointDataWithGeo = HandlePtValue(pointData_);
            var pointDataProj = pointDataWithGeo.ptDataProj;
            var pointOnBeamProj = pointDataWithGeo.ptOnCurveProj;
            var distancePointProj = pointDataWithGeo.len;
            var adjacentProj = pointDataWithGeo.adj;
            #endregion Handle first point

            #region Handle second point

            // With fewer than three rods, the middle distance is set to double.MaxValue so it
            // never wins a comparison.
            var pointDataProjMid = pointsData.Count != 3 ? new XYZ() : HandlePtValue(pointData_mid).ptDataProj;
            var pointOnBeam2Proj = pointsData.Count != 3 ? new XYZ() : HandlePtValue(pointData_mid).ptOnCurveProj;
            var distancePoint2Proj = pointsData.Count != 3 ? double.MaxValue : HandlePtValue(pointData_mid).len;
            var adjacentMidProj = pointsData.Count != 3 ? new XYZ() : HandlePtValue(pointData_mid).adj;

            #endregion Handle second point

            #region Handle third point

            var pointData2WithGeo = HandlePtValue(pointData2_);
            var pointData2Proj = pointData2WithGeo.ptDataProj;
            var pointOnBeam3Proj = pointData2WithGeo.ptOnCurveProj;
            var distance3PointProj = pointData2WithGeo.len;
            var adjacent2Proj = pointData2WithGeo.adj;

            #endregion Handle third point

            // True when the vector from the line to the first end rod points away from the second
            // end rod, meaning the line lies inboard of that rod.
            var hasDirectionSameLength = (pointDataProj - pointData2Proj).Normalize().IsAlmostEqualTo(adjacentProj.Normalize());
            // The middle rod's sign compares the direction from the first end to the middle rod's
            // foot with the direction from the foot to the middle rod.
            var shift2 = pointsData.Count != 3 ? double.MaxValue : ((pointOnBeam2Proj - pointDataProj).Normalize().IsAlmostEqualTo(adjacentMidProj.Normalize()) ? -distancePoint2Proj : distancePoint2Proj);
            var shift3 = (pointData2Proj - pointDataProj).Normalize().IsAlmostEqualTo(adjacent2Proj.Normalize()) ? -distance3PointProj : distance3PointProj;
            // An inboard line turns the distance negative, so reaching it shortens the strut;
            // otherwise the strut lengthens by the distance.
            var shift1 = hasDirectionSameLength ? -distancePointProj : distancePointProj;

            // If the first end cannot reach, the choice falls to the last end or the middle rod,
            // and -1 is returned if neither can.
            if (!HasRodShift(0, shift1))
            {
                if (!HasRodShift(pointsData.Count - 1, shift3))
                {
                    if (pointsData.Count != 3 || !HasRodShift(1, shift2))
                        return selectedRod;
                }
                // The middle rod is chosen over the last end when it is nearer or when the last
                // end cannot reach.
                if (pointsData.Count == 3 && HasRodShift(1, shift2) && (distancePoint2Proj < distance3PointProj || !HasRodShift(pointsData.Count - 1, shift3)))
                    selectedRod = 1;
                else
                    selectedRod = pointsData.Count - 1;
            }
            else if (!HasRodShift(pointsData.Count - 1, shift3))
            {
                // Only the first end can reach unless a middle rod also can, in which case the
                // nearer of the two wins.
                if (pointsData.Count != 3 || !HasRodShift(1, shift2))
                    selectedRod = 0;
                else
                    selectedRod = distancePoint2Proj < distancePointProj ? 1 : 0;
            }
            else if (pointsData.Count != 3 || !HasRodShift(1, shift2))
            {
                // Both ends can reach and there is no usable middle rod, so the nearer end wins,
                // with ties going to the last.
                selectedRod = distancePointProj < distance3PointProj ? 0 : (pointsData.Count - 1);
            }
            else
            {
                // All three can reach, and the smallest of the three distances decides.
                selectedRod = distancePointProj < distancePoint2Proj ? distancePointProj < distance3PointProj ? 0 : (pointsData.Count - 1) : distancePoint2Proj < distance3PointProj ? 1 : pointsData.Count - 1;
            }

            // Index 1 maps to the middle point only on three-rod hangers; on two-rod hangers it
            // maps to the second end.
            basePoint = selectedRod switch
            {
                0 => pointData_,
                1 => pointsData.Count == 3 ? pointData_mid : pointData2_,
                var _ => pointData2_,
            };
            // The returned point is the rod bottom, lowered by the length of the rod at the chosen
            // index.
            basePoint = new XYZ(basePoint.X, basePoint.Y, basePoint.Z - rods[selectedRod].Length);
            return selectedRod;

            (XYZ ptDataProj, XYZ ptOnCurveProj, double len, XYZ adj) HandlePtValue(XYZ pointData)
            {
                // Both the point and its foot on the curve are flattened, so only plan distance
                // counts.
                var ptDataProj = pointData.ProjectOntoXYPlane();
                var ptOnCurveProj = curve.Project(ptDataProj).XYZPoint.ProjectOntoXYPlane();
                return (ptDataProj, ptOnCurveProj, ptDataProj.DistanceTo(ptOnCurveProj), ptDataProj - ptOnCurveProj);
            }

            // Example: strut 0.5 with shift -0.3 gives 0.2 > 0, so the rod qualifies; with shift
            // -0.6 it does not.
            bool HasRodShift(int i, double shift)
            {
                return (rods.Count == 3 && i == 1) ? rods[i].Shift + shift > 0 : rods[i].Strut + shift > 0;
            }
        }

        /// <summary>
        /// Determines whether [is same direction].
        /// </summary>
        private static bool AreDirectionsAligned(DirectShape hanger, int index, XYZ pointOnBeam, bool isInSouthEastDirection)
        {
            // Re-reads the rod points and tests whether pointOnBeam lies from the indexed rod
            // toward an end rod. The comparison uses plan vectors and a 0.001 tolerance.
            List<PointData> pointsData = HangerParametersUtils.GetRodsPointData(hanger);

            // End points are chosen by Id and orientation in the same way as the Find helpers, so
            // the indices agree with them.
            var pointData_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            var pointData_mid = pointsData.Count == 3 ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var pointData2_ = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();

            var basePoint = index switch
            {
                0 => pointData_,
                1 => pointsData.Count == 3 ? pointData_mid : pointData2_,
                var _ => pointData2_,
            };

            var basePoint_proj = basePoint.ProjectOntoXYPlane();
            // For index 0 the comparison uses the second end; for any other index, including the
            // middle rod, it uses the first end.
            var otherBasePoint = (index == 0) ? pointData2_ : pointData_;
            otherBasePoint = otherBasePoint.ProjectOntoXYPlane();
            var distance1 = basePoint_proj - otherBasePoint;
            var pointOnBeamProj = pointOnBeam.ProjectOntoXYPlane();
            var distance2 = basePoint_proj - pointOnBeamProj;
            // Both vectors run from the rod, so matching directions place the point on the side of
            // the other end rod.
            return distance1.Normalize().IsAlmostEqualTo(distance2.Normalize(), 0.001);
        }

        private static void SetNewHangerParameters(TrapezeHangerSettings settings, int rodIndex, double attachElevation, double elevation, double clampZOffset, double additionalStrut, double clampAngle, bool topOfBeam, SideTopClampAttachment closeClampAttachment, bool isCenterRod)
        {
            // Turns the rod into a clamped rod that reaches the beam. The rod length becomes the
            // attach elevation minus the rod bottom elevation.
            settings.Rods[rodIndex].RodTopHardware = RodTopHardware.Clamp;
            settings.Rods[rodIndex].Length = attachElevation - elevation;
            settings.Rods[rodIndex].ClampZOffset = clampZOffset;
            settings.Rods[rodIndex].ClampAngle = clampAngle;
            // A three-rod middle rod absorbs the extra strut through its Shift only, and RightRod
            // is not touched.
            if (isCenterRod)
            {
                settings.Rods[rodIndex].Shift += additionalStrut;
            }
            else
            {
                // For end rods the strut delta is mirrored into RightRod.Shift, matching the other
                // strut edits in this class.
                var prev = settings.Rods[rodIndex].Strut;
                settings.Rods[rodIndex].Strut += additionalStrut;
                settings.RightRod.Shift += (settings.Rods[rodIndex].Strut - prev);
            }
            settings.Rods[rodIndex].ClampTopOfBeam = topOfBeam;
            settings.Rods[rodIndex].CloseClampAttachment = closeClampAttachment;
        }

        private static void UpdateManualAttachFunctionalityParameter(GlobalHangerSettings globalSettings, bool value)
        {
            // The caller's settings object is changed in place and persisted through a fresh
            // storing helper, so the saved flag always reflects this call.
            var util = new GlobalHangerSettingStoringUtils(false);
            globalSettings.AutomatedBeamDetectionSettings.ManualAttachFunctionality = value;
            util.SaveSettings(globalSettings);
        }

        /// <summary>
        /// Gets the first mep of the hanger.
        /// </summary>
        private static Element? GetFirstHangerMep(Document document, HangerSettings settings)
        {
            // Returns the first listed pipe element of the hanger, or null when the list is empty,
            // the first id is empty, or the id does not resolve.
            List<string> mepIds = settings.MepIds;
            // The lookup below runs in documentInfo.MepDocument rather than the passed document,
            // so the element can come from another document.
            var documentInfo = HangerUtils.GetDocumentInfo(document, settings);

            if (mepIds.IsNullOrEmpty())
                return null;
            var singleMepId = mepIds.FirstOrDefault();
            if (string.IsNullOrEmpty(singleMepId))
                return null;

            // MepIds holds strings, so the element is looked up through the GetElement string
            // overload.
            var me = documentInfo.MepDocument.GetElement(singleMepId);
            if (me is null)
                return null;

            return me;
        }

        #endregion Aux methods
    }
}
