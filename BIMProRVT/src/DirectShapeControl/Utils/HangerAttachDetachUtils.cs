/*
 * Provides Revit commands that attach hangers (DirectShape elements that carry hanger settings) to
 * a picked beam, reset trapeze hangers to default rod settings, and attach a hanger or its rods to
 * another trapeze hanger. The public Run methods handle picking through view controllers inside a
 * TransactionGroup, then dispatch on the hanger's settings type to private routines. Those
 * routines find the relevant rod by projecting rod points onto beam, tier or pipe lines in the XY
 * plane. They then either move the hanger or its MEP element, or rewrite rod Strut, Shift and
 * Length values and write the settings back with UpdateHanger, which also applies
 * HangerSettingsCache. The helpers signal "nothing found" with XYZ.Zero for points and -1 for rod
 * indexes, and the beam routines switch the global ManualAttachFunctionality flag on before a move
 * and off after it.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using DirectShapeControl.Geometry.HangerClamps;
using DirectShapeControl.Geometry.HangerClamps.Management;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Hangers.Settings;
using DirectShapeControl.Model.Support;
using static DirectShapeControl.Static.Constants;
using DirectShapeControl.Utils.Cache;
using DirectShapeControl.Utils.Controllers;
using DirectShapeModel;
using DirectShapeModel.Enums;
using DirectShapeModel.Hangers.Settings;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.VectorMath;
using System.Collections.Generic;
using System.Linq;
using UI = DirectShapeControl.Static.Constants.UI;
using DirectShapeControl.Geometry.BeamsLogic.BeamsManagement;
using BradeLia.Logging;
using System;

namespace DirectShapeControl.Utils
{
    /// <summary>
    /// Holds no fields. State passes between methods only through settings objects, which are
    /// changed in place before being written back, and through out parameters such as basePoint.
    /// </summary>
    public static class HangerAttachDetachUtils
    {
        /// <summary>
        /// Lets the user select a group of hangers, takes the first selected MEP element as the
        /// pipe, lets the user pick a beam, then attaches every selected hanger to that beam. Any
        /// transactions run in between are collected in one group, so the whole command is a single
        /// undo entry. Every exit path returns Succeeded, including cancel and error.
        /// </summary>
        public static Result RunAttachHangersToBeams(UIDocument uIDoc)
        {
            // editView drives the hanger and MEP selection and colouring. dsView drives the beam
            // pick and supplies SelectedElement and SelectedPoint to the attach routines. Both are
            // disposed in finally.
            var editView = new EditAssignmentViewController(uIDoc);
            var dsView = new SingleSelectionViewController(uIDoc);

            using TransactionGroup transactionGroup = new(uIDoc.Document, "Attach to Beam");
            // Transactions committed after this point, by the controllers or by the attach
            // routines, are gathered by the group and can be undone together by a rollback.
            transactionGroup.Start();

            try
            {
                // Start the selection of the hangers
                if (editView.StartSelectHangersGroupViaTwoMods() == Result.Cancelled)
                    return RollBackTransactionGroup(transactionGroup);

                // Ids that do not resolve to a DirectShape become null through the `as` cast and
                // are filtered out, so only real hanger elements reach the attach loop.
                var hangers = editView.SelectedHangersIds
                    .Select(hId => uIDoc.Document.GetElement(hId) as DirectShape)
                    .Where(h => h != null)
                    .ToList();

                // Ensure we have any hangers to work on
                if (!hangers.Any())
                    return RollBackTransactionGroup(transactionGroup);

                // Only this first MEP element is used. Every hanger's pipe line is derived from it
                // in GetPipeLine, even when the selection held several MEP elements.
                var firstMep = editView.SelectedGalrinix.FirstOrDefault();

                if (firstMep is null)
                    return RollBackTransactionGroup(transactionGroup);

                // Start selection of beam
                if (dsView.SelectBeamElement() == Result.Cancelled)
                    return RollBackTransactionGroup(transactionGroup);

                // Colours applied during selection are reset inside the open group, so a later
                // rollback undoes this reset together with the attach changes.
                editView.ResetAllColors();

                // Attach hangers to the beam
                foreach (var hanger in hangers)
                    AttachHangerToBeam(uIDoc.Document, hanger, dsView, firstMep);

                // Assimilate merges the inner transactions into a single undo entry that carries
                // the group's name.
                transactionGroup.Assimilate();
                return Result.Succeeded;
            }
            catch (Exception exc)
            {
                // A failure in any hanger rolls back the whole group, including hangers that were
                // already attached. The error is only logged and the command still reports
                // Succeeded.
                Log.Instance.Error(exc);
                transactionGroup.RollBack();
                return Result.Succeeded;
            }
            finally
            {
                // Runs on every exit, including the early rollback returns inside try.
                editView.Dispose();
                dsView.Dispose();
            }
        }

        /// <summary>
        /// Lets the user select hangers, resets every trapeze hanger whose rod top hardware is not
        /// APE on both rods to fixed default rod values, and writes all changes in one transaction
        /// inside a group. Other hanger types are skipped because of the cast below. The method
        /// returns Succeeded whether it commits, cancels or fails.
        /// </summary>
        public static Result RunDetachHangersFromBeams(UIDocument uIDoc)
        {
            // Disposed in the finally block, after the group has been either assimilated or rolled
            // back.
            var editView = new EditAssignmentViewController(uIDoc);

            using (TransactionGroup transactionGroup = new(uIDoc.Document, "Detach from Beam"))
            {
                // Started before selection so that everything the custom selection commits is
                // rolled back on cancel or on an empty selection.
                transactionGroup.Start();

                try
                {
                    // Start the selection of the hangers
                    if (editView.StartCustomSelectHangersGroupViaTwoSelectionMods(true, null, true, HangerAssignmentTypes.MUlTIPLE, true, HangerAssignmentTypes.MUlTIPLE, true) == Result.Cancelled)
                        return RollBackTransactionGroup(transactionGroup);

                    // Same filtering as in the attach command: ids that do not resolve to a
                    // DirectShape are dropped.
                    var hangers = editView.SelectedHangersIds
                        .Select(hId => uIDoc.Document.GetElement(hId) as DirectShape)
                        .Where(h => h != null)
                        .ToList();

                    // Ensure we have any hangers to work on
                    if (!hangers.Any())
                        return RollBackTransactionGroup(transactionGroup);

                    // Collects only hangers whose settings were actually changed, so unchanged
                    // hangers are not written again.
                    var dictionaryHangers = new Dictionary<DirectShape, TrapezeHangerSettings>();

                    // Updating properties to match default setup
                    foreach (var hanger in hangers)
                    {
                        // Settings that are not a TrapezeHangerSettings cast to null, and that
                        // hanger is left untouched.
                        var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger) as TrapezeHangerSettings;

                        // SetDefaultHangersProperties changes the settings object in place and
                        // returns false when both rods already use APE hardware. Such hangers
                        // never enter the dictionary.
                        if (hangerSettings is not null && SetDefaultHangersProperties(hangerSettings))
                            dictionaryHangers.Add(hanger, hangerSettings);
                    }

                    // Writes all collected hangers and applies the cache once. With an empty
                    // dictionary only the cache application runs.
                    UpdateHanger(uIDoc.Document, dictionaryHangers);

                    transactionGroup.Assimilate();
                }
                catch (Exception exc)
                {
                    // The rollback comes before logging, so the group is closed even if logging
                    // fails.
                    transactionGroup.RollBack();
                    Log.Instance.Error(exc);
                }
                finally
                {
                    editView.Dispose();
                }
            }

            // Reached after commit, after error, and after the early returns have left the using
            // block. The caller cannot tell these outcomes apart.
            return Result.Succeeded;
        }

        /// <summary>
        /// Runs an endless pick loop: the user picks a first hanger, then a second hanger with a
        /// point, and the first is attached to the second. Each successful round is assimilated as
        /// its own undo entry. The loop ends only through a return, when a pick is cancelled or
        /// yields no hanger or point. An exception rolls back the current round and the loop
        /// continues.
        /// </summary>
        public static Result RunAttachHangerToHanger(UIDocument uIDoc)
        {
            using SingleSelectionViewController svm = new(uIDoc);
            // Start Transaction
            using TransactionGroup transactionGroup = new(uIDoc.Document, Transactions.AttachHangerToHanger);

            // The same group object is reused for every round. It is restarted whenever the
            // previous round closed it.
            while (true)
            {
                // After Assimilate or RollBack the group is no longer Started, so it must be
                // started again before the next round. The first pass starts it here as well.
                if (transactionGroup.GetStatus() != TransactionStatus.Started)
                    transactionGroup.Start();

                try
                {
                    // Start selection of first hanger
                    if (svm.SelectHanger(UI.OptionBarMsg.SelectFirstHangerAttachHangerToHanger) == Result.Cancelled)
                        return RollBackTransactionGroup(transactionGroup);

                    // Read right away, because the second SelectHanger call replaces
                    // SelectedElement.
                    var firstHanger = svm.SelectedElement as DirectShape;

                    // Start selection of second hanger
                    if (svm.SelectHanger(UI.OptionBarMsg.SelectSecondHangerAttachHangerToHanger, true) == Result.Cancelled)
                        return RollBackTransactionGroup(transactionGroup);

                    var secondHanger = svm.SelectedElement as DirectShape;
                    // The point is read after the second pick, so it belongs to the second hanger.
                    // The attach routines use it to choose the nearest rod or tier position.
                    var point = svm.SelectedPoint;

                    // Ensure both hangers and the point are set
                    if (firstHanger is null || secondHanger is null || point is null)
                        return RollBackTransactionGroup(transactionGroup);

                    // Any geometry condition that fails inside the attach routines just returns,
                    // so the round still assimilates, possibly with no changes.
                    AttachHangerToHanger(uIDoc.Document, firstHanger, secondHanger, point);

                    // Closes this round as one undo entry. The next iteration reopens the group at
                    // its top.
                    transactionGroup.Assimilate();
                }
                catch (Exception exc)
                {
                    transactionGroup.RollBack();
                    // Errors are logged and the loop continues with a new pick instead of ending
                    // the command.
                    Log.Instance.Error(exc);
                }
            }
        }

        /// <summary>
        /// Same pick loop as RunAttachHangerToHanger, but each round connects the first hanger's
        /// rods to the nearest rod of the second hanger through ConnectRodsToRods.
        /// </summary>
        public static Result RunConnectRodsToRods(UIDocument uIDoc)
        {
            using SingleSelectionViewController svm = new(uIDoc);
            // Start Transaction
            using TransactionGroup transactionGroup = new(uIDoc.Document, Transactions.ConnectRodsToRods);

            while (true)
            {
                // Restarts the group closed by the previous round's Assimilate or RollBack.
                if (transactionGroup.GetStatus() != TransactionStatus.Started)
                    transactionGroup.Start();

                try
                {
                    // Start selection of first hanger
                    if (svm.SelectHanger(UI.OptionBarMsg.SelectFirstHangerAttachRodsToRods) == Result.Cancelled)
                        return RollBackTransactionGroup(transactionGroup);

                    // Captured before the second pick overwrites SelectedElement.
                    var firstHanger = svm.SelectedElement as DirectShape;

                    // Start selection of second hanger
                    if (svm.SelectHanger(UI.OptionBarMsg.SelectSecondHangerAttachRodsToRods, true) == Result.Cancelled)
                        return RollBackTransactionGroup(transactionGroup);

                    var secondHanger = svm.SelectedElement as DirectShape;
                    // The pick point of the second selection. It chooses which of the target
                    // trapeze rods is nearest.
                    var point = svm.SelectedPoint;

                    // Ensure both hangers and the point are set
                    if (firstHanger is null || secondHanger is null || point is null)
                        return RollBackTransactionGroup(transactionGroup);

                    ConnectRodsToRods(uIDoc.Document, firstHanger, secondHanger, point);

                    // Each completed connection becomes a separate undo entry.
                    transactionGroup.Assimilate();
                }
                catch (Exception exc)
                {
                    transactionGroup.RollBack();
                    Log.Instance.Error(exc);
                }
            }
        }

        /// <summary>
        /// Shared exit for cancel and empty selections. Reporting Succeeded instead of Cancelled
        /// keeps these paths from surfacing as a failed command.
        /// </summary>
        private static Result RollBackTransactionGroup(TransactionGroup transactionGroup)
        {
            transactionGroup.RollBack();
            return Result.Succeeded;
        }

        /// <summary>
        /// Only acts when the second hanger is a trapeze hanger. The first hanger's settings type
        /// then picks the connect routine: two-rod single pipe, mono, or trapeze.
        /// </summary>
        private static void ConnectRodsToRods(Document doc, DirectShape firtsHanger, DirectShape secondHanger, XYZ selectedPoint)
        {
            // Returns quietly when either element carries no readable hanger settings.
            var settings = HangerParametersUtils.GetHangerProperties(firtsHanger);
            var targetSettings = HangerParametersUtils.GetHangerProperties(secondHanger);

            if (settings is null || targetSettings is null)
                return;

            if (targetSettings is TrapezeHangerSettings targetTrapezeSettings)
            {

                if (settings is TwoRodsSinglePipeHangerSettings twoRodsSinglePipe)
                    ConnectRwoRodsMonoPipeHangerHagerToRod(doc, firtsHanger, secondHanger, twoRodsSinglePipe, targetTrapezeSettings, selectedPoint);

                if (settings is MonoHangerSettings monoRodSinglePipe)
                    ConnectMonoRodHangerHagerToRod(doc, firtsHanger, secondHanger, monoRodSinglePipe, targetTrapezeSettings, selectedPoint);

                else if (settings is TrapezeHangerSettings firstTrapezeSettings)
                    ConnectTrapezeHangerToRod(doc, firtsHanger, secondHanger, firstTrapezeSettings, targetTrapezeSettings, selectedPoint);
            }
        }

        /// <summary>
        /// Connects a mono hanger's rod under the nearest rod of a trapeze hanger. The pipe is
        /// moved sideways in plan until it passes under the target rod, and the hanger gets a plan
        /// move so the two moves together add up to the plan offset from the mono rod point to the
        /// target rod point. Example: target (10,5), its projection on the pipe (10,3), mono point
        /// (8,3): pipeTranslation is (0,2) and hangerTranslation is (10,5)-(8,5) = (2,0), summing
        /// to (2,2).
        /// </summary>
        private static void ConnectMonoRodHangerHagerToRod(Document doc, DirectShape monoHanger, DirectShape trapezeHanger, MonoHangerSettings hangerSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            // Nearest rod of the trapeze hanger to the pick point, lowered by that rod's length.
            // XYZ.Zero means the trapeze hanger has no rod points.
            var targetRodPoint = GetNearestTrapezeRodPoint(trapezeHanger, trapezeSettings, selectedPoint);

            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            // Only proceeds when the target point sits at or above the mono rod point; a target
            // lower than the mono rod aborts.
            var monoRodPoint = GetMonoHangerPoint(monoHanger, hangerSettings.Rod.Length);

            if (monoRodPoint.IsAlmostEqualTo(XYZ.Zero) || targetRodPoint.Z < monoRodPoint.Z)
                return;

            // The pipe comes from the hanger's own MEP document, which may be a linked model
            // rather than doc.
            var mep = GetFirstHangerMep(doc, hangerSettings);

            if (mep is null)
                return;

            // Pipes without a straight location line are not handled.
            var mepLine = mep.GetLocationCurveLine();

            if (mepLine is null)
                return;

            // Closest point position on the pipe relative to target rod position
            var rodProjectionPoint = mepLine.Project(targetRodPoint).XYZPoint;

            // Early aborted, rods out of pipe line
            if (rodProjectionPoint.IsAlmostEqualTo(mepLine.GetEndPoint(0)) || rodProjectionPoint.IsAlmostEqualTo(mepLine.GetEndPoint(1)))
                return;

            // Adjusting diff in XY plane, current pipe position - new pipe
            var pipeTranslation = (targetRodPoint - rodProjectionPoint).ProjectOntoXYPlane();

            // The XY gap must be perpendicular to the pipe's plan direction within a 0.01
            // tolerance. On a sloped pipe, the 3D projection can leave an XY gap with a component
            // along the pipe, and such cases are skipped.
            if (!pipeTranslation.IsPerpendicularTo(Line.CreateBound(mepLine.GetEndPoint(0).ProjectOntoXYPlane(), mepLine.GetEndPoint(1).ProjectOntoXYPlane()).Direction, 0.01))
                return;

            // Adjusting hanger position in XY plane, diff between target rod - mono rod relative to ne pipe position
            var hangerTranslation = (targetRodPoint.ProjectOntoXYPlane()) - ((monoRodPoint + pipeTranslation).ProjectOntoXYPlane());

            // Both moves share one transaction, so the pipe and the hanger never end up moved
            // apart from each other.
            TransactionUtils.WrapInTransaction(doc, () =>
            {

                ElementTransformUtils.MoveElement(doc, mep.Id, pipeTranslation);
                ElementTransformUtils.MoveElement(doc, monoHanger.Id, hangerTranslation);

            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Connects a trapeze hanger to a rod of another trapeze hanger. The hanger slides along
        /// its pipe in plan until its origin's pipe projection meets the target rod's pipe
        /// projection. The strut of the rod nearest the target then changes by the remaining plan
        /// distance, and RightRod.Shift follows by the same amount. The slide and the new settings
        /// are written together under one transaction name.
        /// </summary>
        private static void ConnectTrapezeHangerToRod(Document doc, DirectShape firstHanger, DirectShape targetTrapezeHanger, TrapezeHangerSettings hangerSettings, TrapezeHangerSettings targetTrapezeSettings, XYZ selectedPoint)
        {
            // Pipe of the first hanger. Both the target projection and the hanger's current
            // position are measured along this line.
            var mep = GetFirstHangerMep(doc, hangerSettings);

            if (mep is null)
                return;

            var mepLine = mep.GetLocationCurveLine();

            if (mepLine == null)
                return;

            // Nearest target rod to the pick point, lowered by that rod's length. XYZ.Zero means
            // the target hanger has no rod points.
            var targetRodPoint = GetNearestTrapezeRodPoint(targetTrapezeHanger, targetTrapezeSettings, selectedPoint);

            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;


            // Closest point position on the pipe relative to target rod position
            var rodProjectionPoint = mepLine.Project(targetRodPoint).XYZPoint;

            // Early aborted, rods out of pipe line
            if (rodProjectionPoint.IsAlmostEqualTo(mepLine.GetEndPoint(0)) || rodProjectionPoint.IsAlmostEqualTo(mepLine.GetEndPoint(1)))
                return;

            // The hanger transform origin is the reference that is slid along the pipe.
            var currentPipeRodReference = HangerUtils.ExtractHangerTransform(firstHanger).Origin;
            var iPointPiv = mepLine.Project(currentPipeRodReference).XYZPoint;

            // Both points lie on the pipe line, so this plan vector runs along the pipe's plan
            // direction. It is the slide that brings the hanger level with the target rod.
            var pipeTranslationVectorPiv = (rodProjectionPoint.ProjectOntoXYPlane() - iPointPiv.ProjectOntoXYPlane());
            var pipeTranslationPiv = pipeTranslationVectorPiv.Normalize().Multiply(pipeTranslationVectorPiv.GetLength());

            XYZ currentRodTargetPoint = XYZ.Zero;
            bool isSameDirectionPiv = false;

            // Evaluates the rods as if already slid by pipeTranslationPiv. It returns the nearest
            // rod's index (mirrored for south-east hangers), that rod's slid plan position, and
            // whether the target lies beyond that rod on the side away from the opposite rod.
            var targetRodIndex = GetTargetRodIndexConnectTrapezeHangerToRod(firstHanger, targetRodPoint, pipeTranslationPiv, out currentRodTargetPoint, out isSameDirectionPiv);

            currentRodTargetPoint -= new XYZ(0, 0, hangerSettings.Rods[targetRodIndex].Length);
            currentRodTargetPoint -= new XYZ(0, 0, hangerSettings.Rods[targetRodIndex].Length);

            // Aborted if invalid index
            if (targetRodIndex == -1 || targetRodPoint.Z < currentRodTargetPoint.Z)
                return;

            // Plan distance still left between the slid rod and the target rod. It is positive
            // when the strut must grow outward, negative when the target lies inside the rod span.
            var strutShift = currentRodTargetPoint.ProjectOntoXYPlane().DistanceTo(targetRodPoint.ProjectOntoXYPlane());
            strutShift = isSameDirectionPiv ? strutShift : -strutShift;

            // A strut cannot become negative, so a target that lies further inside the span than
            // the current strut length aborts the connection.
            if (hangerSettings.Rods[targetRodIndex].Strut + strutShift < 0)
                return;

            var startStrut = hangerSettings.Rods[targetRodIndex].Strut;

            // Example: strut 0.5 and shift 0.25 give a strut of 0.75; RightRod.Shift then rises by
            // the same 0.25 delta computed below.
            hangerSettings.Rods[targetRodIndex].Strut += strutShift;
            hangerSettings.RightRod.Shift += (hangerSettings.Rods[targetRodIndex].Strut - startStrut);

            // The slide and the settings write share one transaction name and are undone together.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, pipeTranslationPiv);
                UpdateHanger(doc, hangerSettings, firstHanger);
            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Same as the mono connection, but for a two-rod single-pipe hanger. The rod nearest the
        /// pick point is used, and the pipe line is first shifted so it runs through that rod
        /// point. The plan gap to the target is therefore measured from the hanger's rod rather
        /// than from the pipe axis.
        /// </summary>
        private static void ConnectRwoRodsMonoPipeHangerHagerToRod(Document doc, DirectShape firstHanger, DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings hangerSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            var targetRodPoint = GetNearestTrapezeRodPoint(trapezeHanger, trapezeSettings, selectedPoint);

            if (targetRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            // First-hanger rod nearest the pick point, lowered by its own rod length. XYZ.Zero
            // means the hanger has no rod points.
            var firtsRodPoint = GetNearestRodPoint(firstHanger, hangerSettings, selectedPoint);

            if (firtsRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            var mep = GetFirstHangerMep(doc, hangerSettings);

            if (mep is null)
                return;

            var mepLine = mep.GetLocationCurveLine();

            // Offset from the pipe axis to the chosen rod point. Adding it to both ends gives a
            // parallel line through the rod.
            var vector = firtsRodPoint - mepLine.Project(firtsRodPoint).XYZPoint;
            mepLine = Line.CreateBound(mepLine.GetEndPoint(0) + vector, mepLine.GetEndPoint(1) + vector);

            // Closest point position on the pipe relative to target rod position
            var targetMepProjectionIpoint = mepLine.Project(targetRodPoint).XYZPoint;

            // Early aborted, rods out of pipe line
            if (targetMepProjectionIpoint.IsAlmostEqualTo(mepLine.GetEndPoint(0)) || targetMepProjectionIpoint.IsAlmostEqualTo(mepLine.GetEndPoint(1)))
                return;

            // Adjusting diff in XY plane, current pipe position - new pipe
            var pipeTranslation = (targetRodPoint - targetMepProjectionIpoint).ProjectOntoXYPlane();

            // Same perpendicularity rule as the mono case: the XY gap must lie across the pipe
            // within 0.01, otherwise nothing moves.
            if (!pipeTranslation.IsPerpendicularTo(Line.CreateBound(mepLine.GetEndPoint(0).ProjectOntoXYPlane(), mepLine.GetEndPoint(1).ProjectOntoXYPlane()).Direction, 0.01))
                return;

            // Adjusting hanger position in XY plane, diff between target rod - mono rod relative to ne pipe position
            var hangerTranslation = targetRodPoint.ProjectOntoXYPlane() - (firtsRodPoint + pipeTranslation).ProjectOntoXYPlane();

            // The pipe and the hanger move in one transaction. Their plan offsets add up to the
            // target point minus the first rod point.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, mep.Id, pipeTranslation);
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, hangerTranslation);
            }, Transactions.ConnectRodsToRods);
        }

        /// <summary>
        /// Dispatches on the first hanger's settings type, and only when the second hanger is a
        /// trapeze. The checks are else-chained in order: two-rod single pipe, mono, trapeze. The
        /// first match wins, so the order matters for any settings type that matches more than one.
        /// </summary>
        private static void AttachHangerToHanger(Document doc, DirectShape firtsHanger, DirectShape secondHanger, XYZ selectedPoint)
        {
            var settings = HangerParametersUtils.GetHangerProperties(firtsHanger);
            var targetSettings = HangerParametersUtils.GetHangerProperties(secondHanger);

            if (settings is null || targetSettings is null)
                return;

            if (targetSettings is TrapezeHangerSettings targetTrapezeSettings)
            {
                if (settings is TwoRodsSinglePipeHangerSettings twoRodsSinglePipe)
                    AttachTwoRodsMonoPipeHangerToHanger(doc, firtsHanger, secondHanger, twoRodsSinglePipe, targetTrapezeSettings, selectedPoint);

                else if (settings is MonoHangerSettings monoRodSinglePipe)
                    AttachMonoHangerToHanger(doc, firtsHanger, secondHanger, monoRodSinglePipe, targetTrapezeSettings);

                else if (settings is TrapezeHangerSettings firstTrapezeSettings)
                    AttachTrapezeHangerToHanger(doc, firtsHanger, secondHanger, firstTrapezeSettings, targetTrapezeSettings, selectedPoint);
            }
        }

        /// <summary>
        /// Moves a mono hanger in plan onto the tier line of the target trapeze. The tier line
        /// comes from the target's first trapeze model, placed below the target transform by the
        /// model's total channel height. Its meeting point with the pipe, found relative to the
        /// mono rod point, is the destination. The normal search result is preferred; the reversed
        /// search (flag false) is used only when the normal one is not a candidate.
        /// </summary>
        private static void AttachMonoHangerToHanger(Document doc, DirectShape monoHanger, DirectShape trapezeHanger, MonoHangerSettings monoSettings, TrapezeHangerSettings trapezeSettings)
        {
            // Mono rod point lowered by the rod length. XYZ.Zero means the hanger has no rod
            // points.
            var monoRodPoint = GetMonoHangerPoint(monoHanger, monoSettings.Rod.Length);

            if (monoRodPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            var mep = GetFirstHangerMep(doc, monoSettings);

            if (mep is null)
                return;

            var trapezeModel = trapezeSettings.Trapezes.FirstOrDefault();

            if (trapezeModel is null)
                return;

            // The translation is composed on the right of the hanger transform, so it is applied
            // first. The drop by GetTotalChannelHeight therefore runs along the hanger's local Z
            // axis.
            var transformed = HangerUtils.ExtractHangerTransform(trapezeHanger).Multiply(Transform.CreateTranslation(new XYZ(0, 0, -trapezeModel.GetTotalChannelHeight())));
            var line = TrapezeHangerTierUtils.GetTierLine(trapezeModel, trapezeModel.Offset, trapezeSettings, transformed);

            var intersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), monoRodPoint);
            var reversedIntersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), monoRodPoint, false);

            // With no candidate intersection in either direction, the hanger stays where it is.
            if (!intersection.isIntersectionPointCandidate && !reversedIntersection.isIntersectionPointCandidate)
                return;

            // Only the plan offset is kept, so the hanger's elevation never changes here.
            var translation = (!intersection.isIntersectionPointCandidate ? reversedIntersection.intersectionPoint : intersection.intersectionPoint).ProjectOntoXYPlane() - monoRodPoint.ProjectOntoXYPlane();

            // Normalize translation
            translation = translation.Normalize().Multiply(translation.GetLength());

            // A single move of the hanger. The pipe is left in place, unlike in the rod-connection
            // routines.
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, monoHanger.Id, translation);
            }, Transactions.MoveHangerByAttachToHanger);
        }

        /// <summary>
        /// Attaches a trapeze hanger to the tier line of another trapeze hanger in one of three
        /// ways. If the normal intersection exists, the nearest rod's strut is adjusted. If only
        /// the reversed one exists, the whole hanger is moved. Otherwise the hanger slides along
        /// its pipe toward the tier point under the pick and the rod strut grows to reach it.
        /// </summary>
        private static void AttachTrapezeHangerToHanger(Document doc, DirectShape firstHanger, DirectShape secondHanger, TrapezeHangerSettings firstSettings, TrapezeHangerSettings secondSettings, XYZ selectedPoint)
        {
            int targetRodIndex = -1;
            XYZ targetPoint = XYZ.Zero;

            var secondModel = secondSettings.Trapezes.FirstOrDefault();

            var transformed = HangerUtils.ExtractHangerTransform(secondHanger).Multiply(Transform.CreateTranslation(new XYZ(0, 0, -secondModel.GetTotalChannelHeight())));
            // Tier line of the target's first trapeze model, dropped by its total channel height
            // along the target's local Z axis.
            var line = TrapezeHangerTierUtils.GetTierLine(secondModel, secondModel.Offset, secondSettings, transformed);

            // ignoreLineEdges is true, so a rod whose projection lands on an end of the tier line
            // is still accepted. targetPoint is the chosen rod point lowered by its rod length.
            targetRodIndex = GetTargetRodIndexAttachTrapezeHangerToHanger(firstHanger, firstSettings, line, out targetPoint, true);

            var mep = GetFirstHangerMep(doc, firstSettings);

            if (mep is null)
                return;

            var intersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), targetPoint);
            var reversedIntersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), targetPoint, false);

            // An index of -1, or a search result that is not a candidate, is mapped to XYZ.Zero.
            // The branches below read XYZ.Zero as "no intersection".
            XYZ intersectionPoint = targetRodIndex == -1 || !intersection.isIntersectionPointCandidate ? XYZ.Zero : intersection.intersectionPoint;
            XYZ reversedIntersectionPoint = targetRodIndex == -1 || !reversedIntersection.isIntersectionPointCandidate ? XYZ.Zero : reversedIntersection.intersectionPoint;

            if (!intersectionPoint.IsAlmostEqualTo(XYZ.Zero))
            {
                // Aligned means the intersection lies on the inner side of the rod, toward the
                // opposite rod, so the strut shrinks. Example: a plan distance of 0.2 with a strut
                // of 0.6 gives a strut of 0.4 and a RightRod.Shift lowered by 0.2.
                var sameDirection = AreDirectionsAligned(firstHanger, targetRodIndex, intersectionPoint, HangerUtils.ExtractHangerTransform(firstHanger).IsInSouthEastDirection());

                var startStrut = firstSettings.Rods[targetRodIndex].Strut;
                var translationDist = intersectionPoint.ProjectOntoXYPlane().DistanceTo(targetPoint.ProjectOntoXYPlane());

                firstSettings.Rods[targetRodIndex].Strut += sameDirection ? -translationDist : translationDist;
                firstSettings.RightRod.Shift += (firstSettings.Rods[targetRodIndex].Strut - startStrut);

                // Writes the changed strut and shift in their own transaction. The hanger itself
                // is not moved in this branch.
                UpdateHanger(doc, firstSettings, firstHanger);
            }
            else if (!reversedIntersectionPoint.IsAlmostEqualTo(XYZ.Zero))
            {
                // Plan offset from the rod point to the reversed intersection. The whole hanger
                // moves by it, and its strut values stay unchanged.
                var translation = (reversedIntersectionPoint.ProjectOntoXYPlane() - targetPoint.ProjectOntoXYPlane());

                // Normalize translation
                translation = translation.Normalize().Multiply(translation.GetLength());

                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
                }, Transactions.MoveHangerByAttachToHanger);
            }
            else
            {
                // Point of the tier line nearest the pick point. If it clamps to either end, the
                // pick lies outside the tier and the method stops.
                var mepCurve = line.Project(selectedPoint).XYZPoint;

                if (mepCurve.IsAlmostEqualTo(line.GetEndPoint(0)) || mepCurve.IsAlmostEqualTo(line.GetEndPoint(1)))
                    return;

                var mepUniqueId = firstSettings.MepIds.FirstOrDefault();

                if (mepUniqueId is null)
                    return;

                // Looked up in doc, whereas mep above comes from the hanger's MEP document.
                var mepElement = doc.GetElement(mepUniqueId);

                var originCurve = mepElement.GetLocationCurveLine();

                if (originCurve is null)
                    return;

                // Where the tier point falls on the pipe. A clamped endpoint means the tier point
                // lies beyond the pipe's ends.
                var originCurveProjection = originCurve.Project(mepCurve).XYZPoint;

                if (originCurveProjection.IsAlmostEqualTo(originCurve.GetEndPoint(0)) || originCurveProjection.IsAlmostEqualTo(originCurve.GetEndPoint(1)))
                    return;

                // Current position of the hanger origin projected onto the pipe. The plan
                // difference to originCurveProjection is the slide along the pipe.
                var firstHangerDisplacedMepProjection = mep.GetLocationCurveLine().Project(HangerUtils.ExtractHangerTransform(firstHanger).Origin).XYZPoint;

                var diff = (originCurveProjection.ProjectOntoXYPlane() - firstHangerDisplacedMepProjection.ProjectOntoXYPlane());
                var translation = diff.Normalize().Multiply(diff.GetLength());

                // Rod point as it will be after the slide. The strut then grows by its plan
                // distance to the tier point.
                var firstHangerDisplacedPoint = targetPoint + translation;

                var startStrut = firstSettings.Rods[targetRodIndex].Strut;
                firstSettings.Rods[targetRodIndex].Strut += firstHangerDisplacedPoint.ProjectOntoXYPlane().DistanceTo(mepCurve.ProjectOntoXYPlane());
                firstSettings.RightRod.Shift += (firstSettings.Rods[targetRodIndex].Strut - startStrut);

                // The move, the settings write and the cache application share one transaction, so
                // the slide and the longer strut are undone together.
                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
                    HangerParametersUtils.SetHangerProperties(firstHanger, firstSettings);
                    HangerSettingsCache.Instance(doc).ApplyCache();
                }, Transactions.MoveHangerByAttachToHanger);
            }
        }

        /// <summary>
        /// Moves a two-rod single-pipe hanger in plan onto the target trapeze's tier line, using
        /// the same normal-then-reversed intersection choice as the mono case. The first rod point
        /// is used as it is, without lowering it by a rod length.
        /// </summary>
        private static void AttachTwoRodsMonoPipeHangerToHanger(Document doc, DirectShape firstHanger, DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings firstSettings, TrapezeHangerSettings trapezeSettings, XYZ selectedPoint)
        {
            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(firstHanger);

            if (!hangerRodsPoints.Any())
                return;

            // Only the first rod point guides the search. The second rod moves with the hanger.
            var firstRodPoint = hangerRodsPoints.FirstOrDefault().Point.AsXYZ();

            var mep = GetFirstHangerMep(doc, firstSettings);

            if (mep is null)
                return;

            var trapezeModel = trapezeSettings.Trapezes.FirstOrDefault();

            if (trapezeModel is null)
                return;

            var transformed = HangerUtils.ExtractHangerTransform(trapezeHanger).Multiply(Transform.CreateTranslation(new XYZ(0, 0, -trapezeModel.GetTotalChannelHeight())));
            var line = TrapezeHangerTierUtils.GetTierLine(trapezeModel, trapezeModel.Offset, trapezeSettings, transformed);

            var intersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), firstRodPoint);
            var reversedIntersection = TopClampUtils.FindIntersection(line, mep.GetLocationCurveLine(), firstRodPoint, false);

            // Nothing moves when neither search yields a candidate.
            if (!intersection.isIntersectionPointCandidate && !reversedIntersection.isIntersectionPointCandidate)
                return;

            var translation = (!intersection.isIntersectionPointCandidate ? reversedIntersection.intersectionPoint : intersection.intersectionPoint).ProjectOntoXYPlane() - firstRodPoint.ProjectOntoXYPlane();

            // Normalize translation
            translation = translation.Normalize().Multiply(translation.GetLength());

            TransactionUtils.WrapInTransaction(doc, () =>
            {
                ElementTransformUtils.MoveElement(doc, firstHanger.Id, translation);
            }, Transactions.MoveHangerByAttachToHanger);
        }

        /// <summary>
        /// Returns the first rod point lowered by rodLength, or XYZ.Zero when the hanger has no rod
        /// points. Callers compare the result with XYZ.Zero to detect that case.
        /// </summary>
        private static XYZ GetMonoHangerPoint(DirectShape hanger, double rodLength)
        {
            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(hanger);

            if (!hangerRodsPoints.Any())
                return XYZ.Zero;

            return hangerRodsPoints.FirstOrDefault().Point.AsXYZ() - new XYZ(0, 0, rodLength);
        }

        /// <summary>
        /// Resets a trapeze hanger to fixed rod values in Revit's internal feet: strut 0.05, rod
        /// struts 0.166667 (two inches), clamp offsets 0, rod lengths 1. It also marks snapping for
        /// update. Returns true when it changed something, so the caller knows to write the
        /// settings.
        /// </summary>
        private static bool SetDefaultHangersProperties(TrapezeHangerSettings settings)
        {
            // Already correct properties -> nothing to update
            if (settings.LeftRod.RodTopHardware == RodTopHardware.APE && settings.RightRod.RodTopHardware == RodTopHardware.APE)
                return false;

            settings.Strut = 0.05;
            settings.LeftRod.ClampZOffset = settings.RightRod.ClampZOffset = 0;
            settings.LeftRod.Strut = settings.RightRod.Strut = 0.166667;
            settings.LeftRod.Length = settings.RightRod.Length = 1;

            // Flags the settings so the write path knows snapping must be recalculated for the new
            // geometry.
            settings.SnappingRequireUpdate = true;

            return true;
        }

        /// <summary>
        /// Attaches the hanger to the selected beam.
        /// </summary>
        private static void AttachHangerToBeam(Document doc, DirectShape hanger, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            // Hangers without readable settings are skipped without error.
            var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);

            if (hangerSettings is null)
                return;

            // Document info carries the link transform, so the pipe line is built in the same
            // coordinates as the hanger even when the pipe lives in a linked model.
            var hangerDocumentInfo = HangerUtils.GetDocumentInfo(hanger, hangerSettings);
            var pipeLine = GetPipeLine(pipe, hangerDocumentInfo);

            // The first matching type pattern wins, so the case order decides the routine for any
            // settings type that matches several cases. Unlisted types do nothing.
            switch (hangerSettings)
            {
                case TwoRodsSinglePipeHangerSettings twoRodsSinglePipeHangerSettings:
                    AttachTwoRodsMonoPipeHangerToBeam(doc, hanger, twoRodsSinglePipeHangerSettings, pipeLine, singleSelectionViewController, pipe);
                    break;
                case MonoHangerSettings monoHangerSettings:
                    AttachSingleRodHangerToBeam(doc, hanger, monoHangerSettings, pipeLine, singleSelectionViewController, pipe);
                    break;
                case TrapezeHangerSettings trapezeHangerSettings:
                    AttachTrapezeHangerToBeam(doc, hanger, trapezeHangerSettings, pipeLine, singleSelectionViewController);
                    break;
                case DuctStrapHangerSettings ductStrapHangerSettings:
                    AttachDuctStrapHangerToBeam(doc, hanger, ductStrapHangerSettings, pipeLine, singleSelectionViewController, pipe);
                    break;
                case RoundStrapHangerSettings roundStrapHangerSettings:
                    AttachRoundStrapHangerToBeam(doc, hanger, roundStrapHangerSettings, pipeLine, singleSelectionViewController, pipe);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Attaches a round strap hanger to the picked beam. The first rod point is projected onto
        /// the pipe axis, and clamp geometry is computed from that point. Then either the hanger or
        /// the pipe is moved, depending on IsAlongMove. Nothing happens when no clamp builder
        /// matches the upper side attachment's description.
        /// </summary>
        private static void AttachRoundStrapHangerToBeam(Document doc, DirectShape hanger, RoundStrapHangerSettings settings, Line pipeLine, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var beamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            // Read before the empty check below; returns early when the hanger has no rod points.
            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(hanger);
            var hangerTransform = HangerUtils.ExtractHangerTransform(hanger);

            if (!hangerRodsPoints.Any())
                return;

            var firstPoint = hangerRodsPoints.FirstOrDefault().Point.AsXYZ();

            // Projecting onto the pipe puts the clamp reference on the pipe axis rather than at
            // the rod point.
            firstPoint = doc.GetTransformedLocationLine(pipe).Project(firstPoint).XYZPoint;

            var clampCalculationInfo = BeamsLogicManager.GetInstance()
                .GetClampCalculationInfo(doc, firstPoint, singleSelectionViewController.SelectedElement, beamDetectionSettings.TopOfBeam, hangerTransform, true,
                                         pipeLine, singleSelectionViewController.SelectedPoint);

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.UpperAttachmentSettings.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder != null)
            {
                // The shift is negated. An along move uses half of 0.125, which gives -0.0625;
                // otherwise the builder's width shift is used.
                var xyShift = -(clampCalculationInfo.IsAlongMove ? 0.125 / 2 : attachmentBuilder.GetWidthShift());

                // The flag is saved as true before the move and set back to false after the
                // settings write, so code reading saved settings during this attach sees
                // manual-attach mode.
                UpdateManulAttachFunctionalityParameter(globalSettings, true);
                // IsAlongMove moves the hanger itself. Otherwise the pipe is moved toward the
                // beam.
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, clampCalculationInfo.IsAlongMove ? hanger : pipe, clampCalculationInfo, firstPoint, xyShift);
                settings.RodAttachmentSettings.ResetToNearestStructure();
                UpdateHanger(doc, settings, hanger);
                UpdateManulAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Attaches a duct strap hanger to the picked beam, from whichever strap side lies nearer
        /// the pick point. Each side point sits half the MEP height below the hanger origin and
        /// half the width plus the gauge thickness to the side, in hanger coordinates. Example:
        /// width 1, gauge 0.01, height 0.5 give local points (-0.51,0,-0.25) and (0.51,0,-0.25).
        /// </summary>
        private static void AttachDuctStrapHangerToBeam(Document doc, DirectShape hanger, DuctStrapHangerSettings settings, Line pipeLine, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var beamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var transformInfo = HangerUtils.ExtractHangerTransform(hanger);
            var up = -XYZ.BasisZ.Multiply(settings.MepHeight / 2);
            var dist = settings.Width / 2 + settings.MetalGaugeThickness;
            var leftPoint = up - XYZ.BasisX.Multiply(dist);
            var rightPoint = up + XYZ.BasisX.Multiply(dist);

            // Converts both local side points to model coordinates before comparing them with the
            // pick point.
            leftPoint = transformInfo.OfPoint(leftPoint);
            rightPoint = transformInfo.OfPoint(rightPoint);

            // A tie goes to the right side.
            var isLeft = leftPoint.DistanceTo(singleSelectionViewController.SelectedPoint) < rightPoint.DistanceTo(singleSelectionViewController.SelectedPoint);
            var attachPoint = isLeft ? leftPoint : rightPoint;
            var clampCalculationInfo = BeamsLogicManager.GetInstance()
                .GetClampCalculationInfo(doc, attachPoint, singleSelectionViewController.SelectedElement, beamDetectionSettings.TopOfBeam, transformInfo, true, pipeLine, singleSelectionViewController.SelectedPoint);

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(settings.LeftUpperAttachmentSettings.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder != null)
            {
                // Starts from the negated builder width shift. Inside the IsClose branch the
                // nested test reduces to isLeft, so only a close left-side attachment subtracts
                // the gauge thickness as well.
                var xyShift = -attachmentBuilder.GetWidthShift();
                if (clampCalculationInfo.IsClose)
                    if (isLeft || !clampCalculationInfo.IsClose)
                        xyShift -= settings.MetalGaugeThickness;
                // An along move overrides any earlier shift with -0.0625, as in the round strap
                // case.
                if (clampCalculationInfo.IsAlongMove)
                    xyShift = -0.125 / 2;

                UpdateManulAttachFunctionalityParameter(globalSettings, true);
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, clampCalculationInfo.IsAlongMove ? hanger : pipe, clampCalculationInfo, attachPoint, xyShift);
                settings.RodAttachmentSettings.ResetToNearestStructure();
                UpdateHanger(doc, settings, hanger);
                UpdateManulAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Attaches the trapeze rod nearest the beam with a clamp. In the normal case the rod's
        /// length, clamp offset, angle and strut (or shift for a middle rod) are rewritten. For an
        /// along move the hanger is moved instead. Settings are then reset to nearest structure and
        /// written back while the manual-attach flag is on.
        /// </summary>
        private static void AttachTrapezeHangerToBeam(Document doc, DirectShape hanger, TrapezeHangerSettings trapezeInfo, Line pipeLine, SingleSelectionViewController singleSelectionViewController)
        {
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var targetElement = singleSelectionViewController.SelectedElement;
            var targetRodIndex = -1;
            var basePoint = XYZ.Zero;

            if (targetElement is null)
                return;

            // The rod index is in south-east oriented order. basePoint is that rod point lowered
            // by its length, or the rod point itself when the beam has only a bounding box.
            targetRodIndex = GetTargetRodIndexAttachTrapezeHangerToBeam(doc, hanger, trapezeInfo, targetElement, out basePoint);

            // Aborted if invalid targetRod
            if (targetRodIndex == -1)
                return;

            var beamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var transform = HangerUtils.ExtractHangerTransform(hanger);
            var mep = GetFirstHangerMep(doc, trapezeInfo);
            if (mep is null)
                return;

            // The false flag differs from the other hanger types, which pass true here.
            var clampCalculationInfo = BeamsLogicManager.GetInstance()
                .GetClampCalculationInfo(doc, basePoint, targetElement, beamDetectionSettings.TopOfBeam, transform, false, pipeLine, singleSelectionViewController.SelectedPoint);

            if (!clampCalculationInfo.IsValid)
                return;

            var currentRod = trapezeInfo.Rods[targetRodIndex];

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(currentRod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            // Without a builder the tolerance falls back to 0.
            var minTolerance = attachmentBuilder != null ? attachmentBuilder.GetMinTolerance(currentRod.Diameter) : 0;

            // Decides whether the clamp point lies inward toward the opposite rod. This steers the
            // sign of the additional strut.
            var sameDirection = AreDirectionsAligned(hanger, targetRodIndex, clampCalculationInfo.ClampAttachmentPoint, HangerUtils.ExtractHangerTransform(hanger).IsInSouthEastDirection());

            if (clampCalculationInfo.BeamType == BeamType.None)
                return;

            // Stored on the clamp info so SetNewHangerParameters can read it below.
            clampCalculationInfo.AdditionalStrut = BeamsLogicManager.GetInstance().GetAdditionalStrut(clampCalculationInfo, minTolerance, sameDirection);

            // Aborted if trying to attach clamp to plank structure
            if (currentRod.RodTopHardware == RodTopHardware.Clamp && clampCalculationInfo.ClampAttachmentPoint.ProjectOntoXYPlane().DistanceTo(basePoint.ProjectOntoXYPlane()) < attachmentBuilder?.GetMaxTolerance(currentRod.Diameter))
                return;

            // The middle rod of a three-rod hanger takes its adjustment through Shift instead of
            // Strut.
            var isShiftModificationConstraint = trapezeInfo.Rods.Count == 3 && targetRodIndex == 1;

            UpdateManulAttachFunctionalityParameter(globalSettings, true);
            if (!clampCalculationInfo.IsAlongMove)
            {
                // Example: clamp point Z 12, adjusted distance 0.5, rod extension 0.1 and base Z 8
                // give a rod length of 12-0.5+0.1-8 = 3.6 and a clamp Z offset of 0.5-0.1 = 0.4.
                SetNewHangerParameters(trapezeInfo, targetRodIndex, clampCalculationInfo.ClampAttachmentPoint.Z -
                                        clampCalculationInfo.AdjustedDistance + beamDetectionSettings.BeamClampRodExtension, basePoint.Z,
                                        clampCalculationInfo.AdjustedDistance - beamDetectionSettings.BeamClampRodExtension,
                                        clampCalculationInfo.AdditionalStrut, clampCalculationInfo.ClampAngle, beamDetectionSettings.TopOfBeam, clampCalculationInfo.CloseClampAttachment, isShiftModificationConstraint);
            }
            else
            {
                // For an along move the rod settings stay as they are and the hanger is moved,
                // using minTolerance as the plan shift.
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, hanger, clampCalculationInfo, basePoint, minTolerance);
            }

            // SetNewHangerParameters has already reset to nearest structure. This call also covers
            // the along-move path.
            trapezeInfo.RodAttachmentSettings.ResetToNearestStructure();
            UpdateHanger(doc, trapezeInfo, hanger);
            UpdateManulAttachFunctionalityParameter(globalSettings, false);
        }

        /// <summary>
        /// Attaches a mono hanger to the picked beam from its rod point lowered by the rod length.
        /// It moves the hanger for an along move and the pipe otherwise, with the builder's minimum
        /// tolerance for the rod diameter as a positive plan shift.
        /// </summary>
        private static void AttachSingleRodHangerToBeam(Document doc, DirectShape hanger, MonoHangerSettings hangerSettings, Line pipeLine, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var beamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var transform = HangerUtils.ExtractHangerTransform(hanger);

            // XYZ.Zero here means the hanger has no rod points, and the method stops.
            var hangerRodsPoint = GetMonoHangerPoint(hanger, hangerSettings.Rod.Length);

            if (hangerRodsPoint.IsAlmostEqualTo(XYZ.Zero))
                return;

            var clampCalculationInfo = BeamsLogicManager.GetInstance()
                .GetClampCalculationInfo(doc, hangerRodsPoint, singleSelectionViewController.SelectedElement, beamDetectionSettings.TopOfBeam, transform, true, pipeLine, singleSelectionViewController.SelectedPoint);

            if (!clampCalculationInfo.IsValid)
                return;

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(hangerSettings.Rod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder != null)
            {
                // Positive, unlike the negated width shifts of the strap hangers.
                var xyShift = attachmentBuilder.GetMinTolerance(hangerSettings.Rod.Diameter);

                UpdateManulAttachFunctionalityParameter(globalSettings, true);
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, clampCalculationInfo.IsAlongMove ? hanger : pipe, clampCalculationInfo, hangerRodsPoint, xyShift);
                hangerSettings.RodAttachmentSettings.ResetToNearestStructure();
                UpdateHanger(doc, hangerSettings, hanger);
                UpdateManulAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Attaches a two-rod single-pipe hanger to the picked beam. It uses the rod nearer the
        /// beam, taken as the raw rod point without lowering it by a length, and moves the hanger
        /// or pipe like the mono case.
        /// </summary>
        private static void AttachTwoRodsMonoPipeHangerToBeam(Document doc, DirectShape hanger, TwoRodsSinglePipeHangerSettings hangerSettings, Line pipeLine, SingleSelectionViewController singleSelectionViewController, Element pipe)
        {
            var basePoint = XYZ.Zero;
            var globalSettingStoringUtils = new GlobalHangerSettingStoringUtils();
            var globalSettings = globalSettingStoringUtils.GetSettings();
            var beamDetectionSettings = globalSettings.AutomatedBeamDetectionSettings;
            var targetElement = singleSelectionViewController.SelectedElement;

            if (targetElement is null)
                return;

            // Works only with exactly two rod points; otherwise it returns -1 and the method
            // stops.
            var targetPointIndex = GetTargetRodIndex(doc, hanger, targetElement, out basePoint);

            // Abort if invalid index
            if (targetPointIndex == -1)
                return;

            // Unlike the mono and trapeze routines, IsValid is not checked here before the move.
            var clampCalculationInfo = BeamsLogicManager.GetInstance()
                .GetClampCalculationInfo(doc, basePoint, targetElement, beamDetectionSettings.TopOfBeam, HangerUtils.ExtractHangerTransform(hanger), true, pipeLine, singleSelectionViewController.SelectedPoint);

            var attachmentBuilder = BeamAttachmentBuilderManager.GetInstance().GetHangerClampGeometryByName(hangerSettings.Rod.SideBeamAttachment.GetDescription()) as IHangerClampBuilder;

            if (attachmentBuilder != null)
            {
                var xyShift = attachmentBuilder.GetMinTolerance(hangerSettings.Rod.Diameter);

                UpdateManulAttachFunctionalityParameter(globalSettings, true);
                TopClampUtils.MoveElementByAttachToBeamFunctionality(doc, clampCalculationInfo.IsAlongMove ? hanger : pipe, clampCalculationInfo, basePoint, xyShift);
                hangerSettings.RodAttachmentSettings.ResetToNearestStructure();
                UpdateHanger(doc, hangerSettings, hanger);
                UpdateManulAttachFunctionalityParameter(globalSettings, false);
            }
        }

        /// <summary>
        /// Writes one hanger's settings and applies the settings cache inside one transaction, so
        /// both are undone together.
        /// </summary>
        private static void UpdateHanger(Document doc, HangerSettings trapezeInfo, DirectShape hanger)
        {
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                HangerParametersUtils.SetHangerProperties(hanger, trapezeInfo);
                HangerSettingsCache.Instance(doc).ApplyCache();
            }, Transactions.UpdateHangerProperties);
        }

        /// <summary>
        /// Batch variant: all hangers are written and the cache is applied once, in one
        /// transaction.
        /// </summary>
        private static void UpdateHanger(Document doc, Dictionary<DirectShape, TrapezeHangerSettings> pairs)
        {
            TransactionUtils.WrapInTransaction(doc, () =>
            {
                foreach (var pair in pairs)
                    HangerParametersUtils.SetHangerProperties(pair.Key, pair.Value);
                HangerSettingsCache.Instance(doc).ApplyCache();
            }, Transactions.UpdateHangerProperties);
        }

        /// <summary>
        /// Picks which of exactly two rods lies nearer the beam in plan and returns its index with
        /// the raw rod point. A beam without a location line falls back to its bounding-box
        /// diagonal midpoint, which uses the south-east-aware index order. On a tie the second rod
        /// wins.
        /// </summary>
        private static int GetTargetRodIndex(Document doc, DirectShape hanger, Element beam, out XYZ basePoint)
        {
            basePoint = XYZ.Zero;

            var targetRodIndex = -1;
            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(hanger);

            if (!hangerRodsPoints.Any() || hangerRodsPoints.Count != 2)
                return targetRodIndex;

            // The beam line is in the document's transformed coordinates, so a beam in a linked
            // model is compared in host coordinates.
            var curve = doc.GetTransformedLocationLine(beam);

            if (curve is null)
            {
                var bbDiagonal = doc.GetBBoxDiagonal(beam);

                if (bbDiagonal != null)
                {
                    // Midpoint of the bounding-box diagonal, used as the beam's reference point.
                    var middlePoint = (bbDiagonal.GetEndPoint(0) + bbDiagonal.GetEndPoint(1)) * 0.5;
                    return FindClosestPointIndexToPoint(hangerRodsPoints, middlePoint, HangerUtils.ExtractHangerTransform(hanger).IsInSouthEastDirection(), out basePoint);
                }
                else
                    return targetRodIndex;
            }

            var firstHangerRodPoint = hangerRodsPoints.First().Point.AsXYZ();
            var secondHangerRodPoint = hangerRodsPoints.Last().Point.AsXYZ();

            var firstPointProj = firstHangerRodPoint.ProjectOntoXYPlane();
            var secondPointProj = secondHangerRodPoint.ProjectOntoXYPlane();
            // Project clamps to the bounded beam line, so a rod beyond the beam's end is measured
            // to that end point.
            var firstPointCurveProj = curve.Project(firstPointProj).XYZPoint.ProjectOntoXYPlane();
            var secondPointCurveProj = curve.Project(secondPointProj).XYZPoint.ProjectOntoXYPlane();
            var dist1 = firstPointProj.DistanceTo(firstPointCurveProj);
            var dist2 = secondPointProj.DistanceTo(secondPointCurveProj);

            if (dist1 < dist2)
            {
                basePoint = firstHangerRodPoint;
                targetRodIndex = 0;
            }
            else
            {
                basePoint = secondHangerRodPoint;
                targetRodIndex = 1;
            }

            return targetRodIndex;
        }

        /// <summary>
        /// Finds the trapeze rod to clamp to a beam. With a beam line it uses signed distances and
        /// strut validity from FindClosestPointIndexToLine, and rejects a rod whose point projects
        /// onto a beam end, that is, one lying beyond the beam. With only a bounding box it takes
        /// the rod nearest the box midpoint, without the strut check.
        /// </summary>
        private static int GetTargetRodIndexAttachTrapezeHangerToBeam(Document doc, DirectShape hanger, TrapezeHangerSettings trapezeInfo, Element beam, out XYZ basePoint)
        {
            var targetRodIndex = -1;
            basePoint = XYZ.Zero;

            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(hanger);

            if (!hangerRodsPoints.Any())
                return targetRodIndex;

            var curve = doc.GetTransformedLocationLine(beam);

            if (curve is null)
            {
                var bbDiagonal = doc.GetBBoxDiagonal(beam);

                if (bbDiagonal != null)
                {
                    var middlePoint = (bbDiagonal.GetEndPoint(0) + bbDiagonal.GetEndPoint(1)) * 0.5;
                    targetRodIndex = FindClosestPointIndexToPoint(hangerRodsPoints, middlePoint, HangerUtils.ExtractHangerTransform(hanger).IsInSouthEastDirection(), out basePoint);
                }
                else
                    targetRodIndex = -1;
            }
            else
            {
                targetRodIndex = FindClosestPointIndexToLine(trapezeInfo.Rods, curve, hangerRodsPoints, HangerUtils.ExtractHangerTransform(hanger).IsInSouthEastDirection(), out basePoint);

                if (targetRodIndex == -1)
                    return targetRodIndex;

                // A projection that clamps to either end point means the rod lies past the beam's
                // extent, so -1 is returned.
                var p1 = curve.Project(basePoint);

                if (curve.GetEndPoint(0).IsAlmostEqualTo(p1.XYZPoint) ||
                    curve.GetEndPoint(1).IsAlmostEqualTo(p1.XYZPoint))
                {
                    targetRodIndex = -1;
                }
            }

            return targetRodIndex;
        }

        /// <summary>
        /// Same rod choice as the beam version, but against the given line, and with no
        /// bounding-box fallback. When ignoreLineEdges is true, rods that project onto a line end
        /// are still accepted.
        /// </summary>
        private static int GetTargetRodIndexAttachTrapezeHangerToHanger(DirectShape hanger, TrapezeHangerSettings trapezeInfo, Line beamCurve, out XYZ basePoint, bool ignoreLineEdges = false)
        {
            var targetRodIndex = -1;
            basePoint = XYZ.Zero;

            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(hanger);

            if (!hangerRodsPoints.Any())
                return -1;

            targetRodIndex = FindClosestPointIndexToLine(trapezeInfo.Rods, beamCurve, hangerRodsPoints, HangerUtils.ExtractHangerTransform(hanger).IsInSouthEastDirection(), out basePoint);

            if (targetRodIndex == -1)
                return targetRodIndex;

            var p1 = beamCurve.Project(basePoint);

            if (!ignoreLineEdges)
            {
                if (beamCurve.GetEndPoint(0).IsAlmostEqualTo(p1.XYZPoint) || beamCurve.GetEndPoint(1).IsAlmostEqualTo(p1.XYZPoint))
                    targetRodIndex = -1;
            }

            return targetRodIndex;
        }

        /// <summary>
        /// Chooses which trapeze rod should reach the target point after the hanger has been slid
        /// by translation. It returns the nearest rod's slid plan position, with Z 0.
        /// isSameDirection is true when the target lies beyond that rod, away from a reference rod.
        /// Example: rods at x=0 and x=2 and target x=3 give rod 1 and unit vectors (1,0) and (1,0),
        /// so true. Target x=1.5 gives (-1,0) against (1,0), so false.
        /// </summary>
        private static int GetTargetRodIndexConnectTrapezeHangerToRod(DirectShape dh, XYZ targetPoint, XYZ translation, out XYZ basePoint, out bool isSameDirection)
        {
            var targetRodIndex = -1;
            basePoint = XYZ.Zero;
            isSameDirection = false;

            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(dh);

            if (!hangerRodsPoints.Any())
                return targetRodIndex;

            targetPoint = targetPoint.ProjectOntoXYPlane();

            // All rods are shifted by the same slide and flattened to plan, so the comparison
            // reflects their positions after the move.
            var rodsPointsWithTranslation = hangerRodsPoints.Select(a => (a.Point.AsXYZ() + translation).ProjectOntoXYPlane()).ToList();

            var closestIndex = -1;
            var closestDistance = double.MaxValue;

            for (int i = 0; i < rodsPointsWithTranslation.Count; i++)
            {
                var currentRodPoint = rodsPointsWithTranslation[i];
                var dist = targetPoint.DistanceTo(currentRodPoint);

                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    basePoint = currentRodPoint;
                    closestIndex = i;
                }
            }

            // The reference rod is the other one for two rods. For three rods it is rod 2 when rod
            // 0 is nearest, and rod 0 otherwise, including when the middle rod is nearest.
            var automaticIndex = 0;

            if (hangerRodsPoints.Count == 2)
                automaticIndex = Math.Abs(1 - closestIndex);
            else
                automaticIndex = closestIndex == 0 ? 2 : 0;

            var closestVector = (targetPoint - rodsPointsWithTranslation[closestIndex]).Normalize();
            var automaticVector = (targetPoint - rodsPointsWithTranslation[automaticIndex]).Normalize();

            // The dot product of two unit vectors is 1 only when they point the same way. A 1e-6
            // tolerance accepts the collinear case.
            isSameDirection = Math.Abs(closestVector.DotProduct(automaticVector) - 1) < 0.000001;
            targetRodIndex = closestIndex;

            // Invert rod given the rotation
            if (HangerUtils.ExtractHangerTransform(dh).IsInSouthEastDirection())
            {
                if (hangerRodsPoints.Count == 2)
                {
                    targetRodIndex = 1 - targetRodIndex;
                }
                else if (hangerRodsPoints.Count == 3)
                {
                    targetRodIndex = targetRodIndex == 1 ? 1 : 2 - targetRodIndex;
                }
            }

            return targetRodIndex;
        }

        /// <summary>
        /// Lowers each trapeze rod point by the Length of the rod at the same position in Rods,
        /// then returns the one nearest the target in 3D. This relies on the rod point order
        /// matching the Rods order. XYZ.Zero is returned when there are no rod points.
        /// </summary>
        private static XYZ GetNearestTrapezeRodPoint(DirectShape trapezeHanger, TrapezeHangerSettings trapezeSettings, XYZ targetPoint)
        {
            var trapezeHangerRodPoints = new List<XYZ>();
            var result = XYZ.Zero;

            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(trapezeHanger);

            if (!hangerRodsPoints.Any())
                return XYZ.Zero;

            trapezeHangerRodPoints = hangerRodsPoints.Select(a => a.Point.AsXYZ()).ToList();

            var closestDistance = double.MaxValue;

            for (int i = 0; i < trapezeHangerRodPoints.Count; i++)
            {
                var rodPoint = trapezeHangerRodPoints[i] - new XYZ(0, 0, trapezeSettings.Rods[i].Length);
                var dist = rodPoint.DistanceTo(targetPoint);

                if (dist < closestDistance)
                {
                    closestDistance = dist;
                    result = rodPoint;
                }
            }

            return result;
        }

        /// <summary>
        /// Lowers the first rod point by Rod.Length and the last by SecondRod.Length, then returns
        /// whichever is nearer the target. A tie returns the second.
        /// </summary>
        private static XYZ GetNearestRodPoint(DirectShape trapezeHanger, TwoRodsSinglePipeHangerSettings hangerSettings, XYZ targetPoint)
        {
            var trapezeHangerRodPoints = new List<XYZ>();

            var hangerRodsPoints = HangerParametersUtils.GetRodsPointData(trapezeHanger);

            if (!hangerRodsPoints.Any())
                return XYZ.Zero;

            trapezeHangerRodPoints = hangerRodsPoints.Select(a => a.Point.AsXYZ()).ToList();

            var firstRodPoint = trapezeHangerRodPoints.First() - new XYZ(0, 0, hangerSettings.Rod.Length);
            var secondRodPoint = trapezeHangerRodPoints.Last() - new XYZ(0, 0, hangerSettings.SecondRod.Length);

            var firstRodDist = targetPoint.DistanceTo(firstRodPoint);
            var secondRodDist = targetPoint.DistanceTo(secondRodPoint);

            return firstRodDist < secondRodDist ? firstRodPoint : secondRodPoint;
        }

        /// <summary>
        /// Gets the index of the rod closest to the beam origin.
        /// </summary>
        private static int FindClosestPointIndexToPoint(List<PointData> pointsData, XYZ beamOrigin, bool isInSouthEastDirection, out XYZ basePoint)
        {
            // Rods are looked up by PointData.Id, with first and last swapped for south-east
            // hangers, so the returned index follows that oriented order. For two rods the middle
            // point stays XYZ.Zero and its distance is MaxValue, so it never wins.
            var firstRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            var middleRodPoint = pointsData.Count == 3 ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var lasttRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();

            var beam = beamOrigin.ProjectOntoXYPlane();
            var firstRod = firstRodPoint.ProjectOntoXYPlane();
            var middleRod = middleRodPoint.ProjectOntoXYPlane();
            var lastRod = lasttRodPoint.ProjectOntoXYPlane();

            var dist1 = firstRod.DistanceTo(beam);
            var dist2 = middleRod.IsAlmostEqualTo(XYZ.Zero) ? double.MaxValue : middleRod.DistanceTo(beam);
            var dist3 = lastRod.DistanceTo(beam);

            var isMiddlePointValid = !middleRodPoint.IsAlmostEqualTo(XYZ.Zero);

            // First picks the nearer end rod, then lets the middle rod replace it if it is nearer
            // still. Example: distances 2, 1, 4 choose the first side and then the middle,
            // returning 1. Equal end distances take the last side.
            if (dist1 < dist3)
            {
                if (isMiddlePointValid)
                {
                    basePoint = dist1 < dist2 ? firstRodPoint : middleRodPoint;
                    // The index is derived from which point was kept, not from the distance test
                    // itself.
                    return !basePoint.IsAlmostEqualTo(firstRodPoint) ? 1 : 0;
                }
                else
                {
                    basePoint = firstRodPoint;
                    return 0;
                }
            }
            else
            {
                if (isMiddlePointValid)
                {
                    basePoint = dist3 < dist2 ? lasttRodPoint : middleRodPoint;
                    return basePoint.IsAlmostEqualTo(lasttRodPoint) ? pointsData.Count - 1 : 1;
                }
                else
                {
                    basePoint = lasttRodPoint;
                    return pointsData.Count - 1;
                }
            }


        }

        /// <summary>
        /// Chooses the rod whose strut (or shift, for the middle of three rods) can absorb the
        /// signed plan distance to the curve and still stay positive. Among such rods it takes the
        /// nearest one by unsigned distance, and returns -1 when none qualifies. Rods are ordered
        /// as in FindClosestPointIndexToPoint. basePoint is the chosen rod point lowered by its rod
        /// length.
        /// </summary>
        private static int FindClosestPointIndexToLine(List<TrapezeRodModel> rods, Curve curve, List<PointData> pointsData, bool isInSouthEastDirection, out XYZ basePoint)
        {
            int result = -1;
            basePoint = XYZ.Zero;

            var lastIndex = pointsData.Count - 1;
            var isThreeRods = pointsData.Count == 3;

            var firstHangerRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            var middleHangerRodPoint = isThreeRods ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var lastHangerRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();

            // Each tuple holds the rod's plan point, its plan projection on the curve, their
            // distance, and the vector from the projection to the rod.
            var (firstRod, firstRodProj, firstRodDist, firstRodDir) = createPointData(firstHangerRodPoint);
            var (lastRod, lastRodProj, lastRodDist, lastRodDir) = createPointData(lastHangerRodPoint);
            var (_, middleRodProj, middleRodDist, middleRodDir) =
                !isThreeRods ?
                    (XYZ.Zero, XYZ.Zero, double.MaxValue, XYZ.Zero)
                    : createPointData(middleHangerRodPoint);

            // The distance is negated when the rod-to-curve vector points toward the opposite rod,
            // that is, when the curve lies inside the span. Example: strut 0.5 with the curve 0.3
            // inward gives 0.2, which is valid; 0.7 inward gives -0.2, which is not.
            double signDistCurrentP1 = (firstRod - lastRod).Normalize().IsAlmostEqualTo(firstRodDir.Normalize()) ? -firstRodDist : firstRodDist;
            // For the middle rod the reference direction runs from the first rod to the middle
            // rod's projection on the curve.
            double signDistCurrentP2 = isThreeRods ? ((middleRodProj - firstRod).Normalize().IsAlmostEqualTo(middleRodDir.Normalize()) ? -middleRodDist : middleRodDist) : double.MaxValue;
            double signDistCurrentP3 = (lastRod - firstRod).Normalize().IsAlmostEqualTo(lastRodDir.Normalize()) ? -lastRodDist : lastRodDist;

            var isFirstRodValid = rodIsValid(0, signDistCurrentP1);
            var isLastRodValid = rodIsValid(lastIndex, signDistCurrentP3);
            var isMiddleRodValid = isThreeRods && rodIsValid(1, signDistCurrentP2);

            if (!isFirstRodValid)
            {
                if (!isLastRodValid && !isMiddleRodValid)
                    return result;

                // When the first rod cannot be used, the middle rod is chosen if it is valid and
                // either nearer than the last rod or the last rod is invalid.
                result = isMiddleRodValid && (middleRodDist < lastRodDist || !isLastRodValid) ? 1 : lastIndex;
            }
            else if (!isLastRodValid)
            {
                result = isMiddleRodValid && middleRodDist < firstRodDist ? 1 : 0;
            }
            else if (!isMiddleRodValid)
            {
                result = firstRodDist < lastRodDist ? 0 : lastIndex;
            }
            else
            {
                // With all three valid, the smallest distance wins. Ties fall to the later rod in
                // each comparison.
                result = firstRodDist < middleRodDist
                    ? (firstRodDist < lastRodDist ? 0 : lastIndex)
                    : (middleRodDist < lastRodDist ? 1 : lastIndex);
            }

            switch (result)
            {
                case 0: basePoint = firstHangerRodPoint; break;
                // With two rods lastIndex is 1, so result 1 then means the last rod.
                case 1: basePoint = isThreeRods ? middleHangerRodPoint : lastHangerRodPoint; break;
                default: basePoint = lastHangerRodPoint; break;
            }

            // Lowered by the chosen rod's Length from the settings list.
            basePoint = new XYZ(basePoint.X, basePoint.Y, basePoint.Z - rods[result].Length);

            return result;

            // The middle rod of a three-rod hanger is tested against its Shift; every other rod is
            // tested against its Strut.
            bool rodIsValid(int i, double shift) => (rods.Count == 3 && i == 1) ? rods[i].Shift + shift > 0 : rods[i].Strut + shift > 0;

            (XYZ, XYZ, double, XYZ) createPointData(XYZ rodPoint)
            {
                var point = rodPoint.ProjectOntoXYPlane();
                var projection = curve.Project(point).XYZPoint.ProjectOntoXYPlane();
                // Flattening both points first means the curve's elevation plays no part in the
                // distance.
                return (point, projection, point.DistanceTo(projection), point - projection);
            }
        }

        /// <summary>
        /// Tells whether a beam point lies toward the opposite rod from the chosen rod. For the
        /// middle rod the first rod is taken as the opposite. Example: opposite rod x=0, chosen rod
        /// x=2, beam point x=1.5 give unit vectors (1,0) and (1,0), so true. A beam point at x=3
        /// gives (-1,0), so false.
        /// </summary>
        private static bool AreDirectionsAligned(DirectShape hanger, int index, XYZ pointOnBeam, bool isInSouthEastDirection)
        {
            var pointsData = HangerParametersUtils.GetRodsPointData(hanger);

            var firstRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? pointsData.Count - 1 : 0)).Point.AsXYZ();
            var middleRodPoint = pointsData.Count == 3 ? pointsData.FirstOrDefault(pd => pd.Id == 1).Point.AsXYZ() : XYZ.Zero;
            var lasttRodPoint = pointsData.FirstOrDefault(pd => pd.Id == (isInSouthEastDirection ? 0 : pointsData.Count - 1)).Point.AsXYZ();

            var hangerPoint = (index == 0 ? firstRodPoint : index == 1 && pointsData.Count == 3 ? middleRodPoint : lasttRodPoint).ProjectOntoXYPlane();
            var oppositeHangerPoint = (index == 0 ? lasttRodPoint : firstRodPoint).ProjectOntoXYPlane();
            var vectorHanger = hangerPoint - oppositeHangerPoint;
            var vectorBeamRodPoint = hangerPoint - pointOnBeam.ProjectOntoXYPlane();

            // Compares unit vectors with a 0.001 tolerance.
            return vectorHanger.Normalize().IsAlmostEqualTo(vectorBeamRodPoint.Normalize(), 0.001);
        }

        /// <summary>
        /// Turns the rod's top hardware into a clamp, sets its length as attachElevation minus
        /// elevation, and sets the clamp offset, angle, top-of-beam flag and close attachment. The
        /// extra strut goes into Shift for a centre rod. For any other rod it goes into Strut, and
        /// RightRod.Shift follows by the same change.
        /// </summary>
        private static void SetNewHangerParameters(TrapezeHangerSettings settings, int rodIndex, double attachElevation, double elevation, double clampZOffset, double additionalStrut, double clampAngle, bool topOfBeam, SideTopClampAttachment closeClampAttachment, bool isCenterRod)
        {
            settings.Rods[rodIndex].RodTopHardware = RodTopHardware.Clamp;
            settings.Rods[rodIndex].Length = attachElevation - elevation;
            settings.Rods[rodIndex].ClampZOffset = clampZOffset;
            settings.Rods[rodIndex].ClampAngle = clampAngle;

            if (isCenterRod)
            {
                settings.Rods[rodIndex].Shift += additionalStrut;
            }
            else
            {
                // The old strut is kept so only the change is carried into RightRod.Shift.
                var strut = settings.Rods[rodIndex].Strut;
                settings.Rods[rodIndex].Strut += additionalStrut;
                settings.RightRod.Shift += (settings.Rods[rodIndex].Strut - strut);
            }

            settings.Rods[rodIndex].ClampTopOfBeam = topOfBeam;
            settings.Rods[rodIndex].CloseClampAttachment = closeClampAttachment;
            settings.RodAttachmentSettings.ResetToNearestStructure();
        }

        /// <summary>
        /// Changes the flag on the given settings object and saves the whole object right away.
        /// </summary>
        private static void UpdateManulAttachFunctionalityParameter(GlobalHangerSettings globalSettings, bool value)
        {
            var utils = new GlobalHangerSettingStoringUtils();
            globalSettings.AutomatedBeamDetectionSettings.ManualAttachFunctionality = value;
            utils.SaveSettings(globalSettings);
        }

        /// <summary>
        /// Resolves the hanger's first MEP unique id in the hanger's MEP document, which may be a
        /// linked model rather than document. Returns null when the id list is empty, the first id
        /// is empty, or no element matches.
        /// </summary>
        private static Element GetFirstHangerMep(Document document, HangerSettings settings)
        {
            var mepIds = settings.MepIds;
            var documentInfo = HangerUtils.GetDocumentInfo(document, settings);

            if (mepIds.IsNullOrEmpty())
                return null;

            var mepUniqueId = mepIds.FirstOrDefault();
            if (string.IsNullOrEmpty(mepUniqueId))
                return null;

            var mep = documentInfo.MepDocument.GetElement(mepUniqueId);
            if (mep is null)
                return null;

            return mep;
        }

        /// <summary>
        /// Returns the pipe's location line in link-transformed coordinates. When the pipe belongs
        /// to a traversed run of at least two elements, it instead returns a line from the run's
        /// rearmost to its foremost end point along the first segment's direction. Example:
        /// segments (0,0)-(5,0) and (5,0)-(9,0) project to 0, 5, 5, 9, giving a line from (0,0) to
        /// (9,0).
        /// </summary>
        private static Line GetPipeLine(Element pipe, HangerDocumentInfo documentInfo)
        {
            var transform = documentInfo.GetRevitLinkTransform();
            var baseLine = pipe.GetTransformedLocationCurveLine(transform);
            var joinedElem = HangerAlignUtils.GetTraverseByMep(pipe)?.ToList();
            if (joinedElem == null || joinedElem.Count < 2)
                return baseLine;

            var pipePoints = new List<XYZ>(joinedElem.Count * 2);
            XYZ pipeDir = null;
            // Elements without a straight location line are skipped. The direction comes from the
            // first usable segment.
            foreach (var el in joinedElem)
            {
                var elCurve = el.GetTransformedLocationCurveLine(transform);
                if (elCurve is null)
                    continue;

                if (pipeDir is null)
                    pipeDir = (elCurve.GetEndPoint(1) - elCurve.GetEndPoint(0)).Normalize();
                var p0 = elCurve.GetEndPoint(0);
                var p1 = elCurve.GetEndPoint(1);
                pipePoints.Add(p0);
                pipePoints.Add(p1);
            }

            if (pipePoints.Count < 2 || pipeDir is null)
                return baseLine;

            var baseP2D = pipePoints[0];
            var minShift = double.MaxValue;
            var maxShift = double.MinValue;
            XYZ minPoint = null;
            XYZ maxPoint = null;

            for (int i = 0; i < pipePoints.Count; ++i)
            {
                // Signed position along the run measured from the first collected point. Using a
                // dot product means reversed segments still place their end points correctly.
                var shift = (pipePoints[i] - baseP2D).DotProduct(pipeDir);
                if (shift < minShift)
                {
                    minShift = shift;
                    minPoint = pipePoints[i];
                }

                if (shift > maxShift)
                {
                    maxShift = shift;
                    maxPoint = pipePoints[i];
                }
            }

            // Falls back to the single pipe line when the extremes collapse to one point, since
            // Line.CreateBound needs two distinct points.
            if (minPoint is null || maxPoint is null || minPoint.IsAlmostEqualTo(maxPoint))
                return baseLine;

            return Line.CreateBound(minPoint, maxPoint);
        }
    }
}
