/*
 * Handles a run update in Prompt mode by choosing the real mode and delegating to that mode's
 * updater through a new HangerRunUpdateManager. Outside creation mode it tests whether any
 * existing hanger has left the new insertion points; if so, the user picks a mode in a modal
 * window. A stored non-Prompt answer is reused for later runs without asking, until CleanCache
 * resets it to Prompt.
 */
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.UI.ViewModel.GlobalSettings;
using DirectShapeControl.UI.Views.GlobalSettings;
using DirectShapeControl.Utils.Updaters.Managers;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Extensions;
using BradeLia.Revit.VectorMath;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Utils.HangerRunUpdate.Updaters
{
    [Export(typeof(IHangerRunUpdate))]
    class PromptHangerRunUpdater : HangerRunUpdater
    {
        internal static bool IsPromptEnabled = true;

        private ManuallyMovedHangersSettings settings =
            new ManuallyMovedHangersSettings();

        private PlacementMode promptedPlacementMode =
            PlacementMode.Prompt;

        public override PlacementMode PlacementMode { get { return PlacementMode.Prompt; } }

        public override HangerManager HangerManager { get; set; }

        public override void CleanCache()
        {
            base.CleanCache();
            promptedPlacementMode = PlacementMode.Prompt;
        }

        public override HangerUpdateResult UpdateHangerRun(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            List<int> hangersRunUpdated,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions)
        {
            // Recalculate applies when no hanger was moved or hangers are being created.
            PlacementMode placementMode = PlacementMode.Recalculate;
            ExceptionsExtensions.RunUnsafe(() =>
            {
                if (!HangerRunUpdateManager.IsInCreationMode &&
                    AreHangersMoved(hangersRun, insertionPoints, galrinix, oldHangersPositions))
                {
                    PromptUser();
                    placementMode = promptedPlacementMode;
                }
            }, "Prompt to run update: prompt was failed.");

            HangerRunUpdateManager updateManager =
                new HangerRunUpdateManager(
                    HangerManager,
                    placementMode);

            return updateManager.UpdateHangerRun(
                hangersRun,
                insertionPoints,
                galrinix,
                hangersRunUpdated,
                oldHangersPositions);
        }

        private bool AreHangersMoved(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions)
        {
            // A different count counts as a move, e.g. three hangers against four insertion
            // points.
            if (hangersRun.Count() != insertionPoints.Count)
                return true;

            // Distances are taken against the location line of the first element accepted as MEP;
            // without such a line the run is treated as moved.
            var firstMep = galrinix
                .FirstOrDefault(mep => Galrinix.Revit.Filters.MepFilter.GetInstance(Galrinix.MepSystemShape.ANY).AllowElement(mep));
            var runCurve = firstMep == null ? null : ElementLocation.GetLocationCurveLine(firstMep);
            if (runCurve == null)
                return true;

            // Copies the list so the removals below leave the caller's list intact; that list
            // still goes to the chosen updater.
            insertionPoints = insertionPoints.ToList();

            bool areMoved = false;
            ExceptionsExtensions.RunSafe(() =>
            {
                foreach (var hanger in hangersRun)
                {
                    var hangerPosition = oldHangersPositions[hanger.Id.GetValue_Integer()];
                    var nearestPoint = GeometryUtils.GetNearestPoint(hangerPosition, insertionPoints);
                    // 0.0026041666 equals 1/384 foot, which is 1/32 inch in Revit's internal feet;
                    // one hanger farther than that from its nearest point sets areMoved and ends
                    // the loop.
                    if (hangerPosition.DistanceTo(nearestPoint, runCurve) > 0.0026041666666666665)
                    {
                        areMoved = true;
                        return;
                    }

                    // Consumes the matched point so two hangers cannot share it; e.g. hangers at 0
                    // and 0.001 with points 0 and 5 leave the second hanger matched to 5, so the
                    // run counts as moved.
                    insertionPoints.Remove(nearestPoint);
                }
            }, $"Prompt to run update: check whether hagers were moved failed for hanger's run {string.Join(", ", hangersRun.Select(h => h?.Id.GetValue_Integer().ToString() ?? "null"))}.");

            return areMoved;
        }

        private void PromptUser()
        {
            if (promptedPlacementMode == PlacementMode.Prompt)
            {
                ManuallyMovedHangersPrompt settingsWindow =
                    new ManuallyMovedHangersPrompt();

                ManuallyMovedHangersSettings_ViewModel manuallyMovedHangersSettings_VM =
                    new ManuallyMovedHangersSettings_ViewModel(settings);
                settingsWindow.DataContext = manuallyMovedHangersSettings_VM;

                // Closing from the view model closes the window so ShowDialog returns and the
                // chosen mode can be read.
                manuallyMovedHangersSettings_VM.Closed += (obj, args) =>
                {
                    settingsWindow.Close();
                };
                settingsWindow.ShowDialog();

                promptedPlacementMode = manuallyMovedHangersSettings_VM.PlacementMode;
            }
        }
    }
}
