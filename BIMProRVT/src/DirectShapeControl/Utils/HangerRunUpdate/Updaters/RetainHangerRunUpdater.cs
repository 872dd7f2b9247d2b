/*
 * Retain mode leaves each hanger at its recorded old position and uses that position only to claim
 * the nearest insertion point; leftover points get new hangers. Settings for all hangers are read
 * up front and indexed in step with the run, because each hanger's settings type decides which
 * elements it is realigned against.
 */
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Model.Utils;
using DirectShapeControl.Utils.Updaters.Managers;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Utils.HangerRunUpdate.Updaters
{
    /// <summary>
    /// Keeps existing hangers at their previous positions, realigns them to the GalriNix, and adds
    /// hangers only for unmatched insertion points.
    /// </summary>
    [Export(typeof(IHangerRunUpdate))]
    internal class RetainHangerRunUpdater : HangerRunUpdater
    {
        public override PlacementMode PlacementMode { get { return PlacementMode.Retain; } }

        public override HangerManager HangerManager { get; set; }

        public override HangerUpdateResult UpdateHangerRun(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            List<int> hangersRunUpdated,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions)
        {
            // With no hangers there is no document, so nothing is realigned or created even if
            // insertion points exist.
            var runDocument = hangersRun.FirstOrDefault()?.Document;
            if (runDocument == null)
                return new HangerUpdateResult();

            string hangersInRun = string.Join(", ", hangersRun.Select(h => h?.Id.GetValue_Integer().ToString() ?? "null"));
            var hangersRunSettings = new List<HangerSettings>();

            ExceptionsExtensions.RunUnsafe(() =>
            {
                foreach (var hanger in hangersRun)
                {
                    var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                    hangersRunSettings.Add(hangerSettings);
                }
            }, $"Retain run: retrieving of hanger settings was failed for run {hangersInRun}.");

            // index assumes a settings entry was read for every hanger, in run order.
            int index = 0;
            foreach (var hanger in hangersRun)
            {
                var hangerSettings = hangersRunSettings[index];

                // The old position is both the alignment point and the anchor for claiming an
                // insertion point; an id absent from the dictionary throws KeyNotFoundException.
                var nearestPoint = oldHangersPositions[hanger.Id.GetValue_Integer()];
                // Already listed hangers, for example ones handled by an earlier call, skip
                // realignment but still claim their nearest point below.
                if (!hangersRunUpdated.Contains(hanger.Id.GetValue_Integer()))
                {
                    hangersRunUpdated.Add(hanger.Id.GetValue_Integer());

                    IEnumerable<Autodesk.Revit.DB.Element> galrinixToAlign;
                    // Single hangers align only to their own GalriNix; multi hangers align to every
                    // MEP of the run.
                    if (!(hangerSettings is IMultiHangerSettings))
                    {
                        // Resolves the hanger's own stored MEP ids in the run's document.
                        var runGalrinix = hangerSettings.MepIds
                            .Select(mId => runDocument.GetElement(mId))
                            .ToList();
                        galrinixToAlign = runGalrinix;
                    }
                    else
                    {
                        galrinixToAlign = galrinix;
                    }

                    ExceptionsExtensions.RunSafe(() =>
                    {
                        HangerManager.UpdateHangerAlignmentByGalrinix(hanger, nearestPoint, galrinixToAlign, null);
                    }, $"Retain run: update hagner alignment was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} in the run {hangersInRun}.");
                }

                // A hanger that no longer exists, so IsValidObject is false, claims no point,
                // leaving it free for a new hanger.
                if (insertionPoints.Any() && hanger.IsValidObject)
                {
                    var pointToRemove = GeometryUtils.GetNearestPoint(nearestPoint, insertionPoints);
                    if (pointToRemove != null)
                        insertionPoints.Remove(pointToRemove);
                }

                index++;
            }

            ExceptionsExtensions.RunSafe(() =>
            {
                createHangerRun(runDocument, hangersRunSettings, insertionPoints, galrinix);
            }, $"Retain run: adding new hangers to run {hangersInRun} was failed.");

            // Updated is the size of the shared hangersRunUpdated list, which also holds ids from
            // earlier calls; Created and Removed stay 0.
            return new HangerUpdateResult
            {
                Updated = hangersRunUpdated.Count
            };
        }
    }
}
