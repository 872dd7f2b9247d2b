/*
 * Recalculate mode pairs each existing hanger with the nearest remaining insertion point and
 * realigns it there, deletes hangers once no points are left, and gives leftover points new
 * hangers. All hangers' settings are read first: the first MultiHangerSettings found is passed
 * into every realignment, and the list seeds the new hangers' settings.
 */
using DirectShapeControl.Extensions;
using DirectShapeControl.Geometry.Utils;
using DirectShapeControl.Model;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Hangers;
using DirectShapeControl.Utils.Updaters.Managers;
using BradeLia.Revit.Extensions;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace DirectShapeControl.Utils.HangerRunUpdate.Updaters
{
    [Export(typeof(IHangerRunUpdate))]
    internal class RecalculateHangerRunUpdater : HangerRunUpdater
    {
        public override PlacementMode PlacementMode { get { return PlacementMode.Recalculate; } }

        public override HangerManager HangerManager { get; set; }

        public override HangerUpdateResult UpdateHangerRun(
            IEnumerable<Autodesk.Revit.DB.DirectShape> hangersRun,
            List<Autodesk.Revit.DB.XYZ> insertionPoints,
            IEnumerable<Autodesk.Revit.DB.Element> galrinix,
            List<int> hangersRunUpdated,
            Dictionary<int, Autodesk.Revit.DB.XYZ> oldHangersPositions)
        {
            HangerUpdateResult result = new HangerUpdateResult();
            // Stays null when no hanger in the run has multi-hanger settings; it is then passed as
            // null to every realignment.
            MultiHangerSettings multiHangerSettings = null;

            var hangersRunSettings = new List<HangerSettings>();
            string hangersInRun = string.Join(", ", hangersRun.Select(h => h?.Id.GetValue_Integer().ToString() ?? "null"));

            ExceptionsExtensions.RunUnsafe(() =>
            {
                foreach (var hanger in hangersRun)
                {
                    var hangerSettings = HangerParametersUtils.GetHangerProperties(hanger);
                    hangersRunSettings.Add(hangerSettings);

                    if (multiHangerSettings == null && hangerSettings is MultiHangerSettings)
                        multiHangerSettings = (MultiHangerSettings)hangerSettings;
                }
            }, $"Recalculate run: retrieving of hanger settings was failed for run {hangersInRun}.");

            foreach (var hanger in hangersRun)
            {
                // Hangers are taken in sequence order, so with five hangers and three points the
                // first three are realigned and the last two deleted.
                if (insertionPoints.Any())
                {
                    // Matching starts from the hanger's position before the change, taken from
                    // oldHangersPositions by element id.
                    var nearestPoint = oldHangersPositions[hanger.Id.GetValue_Integer()];
                    var matchInsertionPoint = GeometryUtils.GetNearestPoint(nearestPoint, insertionPoints);
                    // Removing the matched point from the caller's list keeps it from being reused
                    // or given a new hanger.
                    insertionPoints.Remove(matchInsertionPoint);
                    // hangersRunUpdated persists across calls; an already listed hanger still
                    // consumes its point but is neither realigned again nor counted.
                    if (!hangersRunUpdated.Contains(hanger.Id.GetValue_Integer()))
                    {
                        hangersRunUpdated.Add(hanger.Id.GetValue_Integer());

                        ExceptionsExtensions.RunSafe(() =>
                        {
                            HangerManager.UpdateHangerAlignmentByGalrinix(hanger, matchInsertionPoint, galrinix, multiHangerSettings);
                        }, $"Recalculate run: update hagner alignment was failed for hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} in the run {hangersInRun}.");

                        result.Updated++;
                    }
                }
                else
                {
                    ExceptionsExtensions.RunUnsafe(() =>
                    {
                        hanger.Document.Delete(new List<Autodesk.Revit.DB.ElementId>() { hanger.Id });
                    }, $"Recalculate run: removing of hanger {hanger?.Id.GetValue_Integer().ToString() ?? "null"} was failed.");

                    result.Removed++;
                }
            }

            ExceptionsExtensions.RunSafe(() =>
            {
                createHangerRun(
                    hangersRun.FirstOrDefault().Document,
                    hangersRunSettings,
                    insertionPoints,
                    galrinix);

                // Created is set only after createHangerRun returns, so a failed creation leaves
                // it at 0; it equals the number of leftover points.
                result.Created = insertionPoints.Count;
            }, $"Recalculate run: adding new hangers to run {hangersInRun} was failed.");

            return result;
        }
    }
}
