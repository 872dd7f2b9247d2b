/*
 * Chooses and runs the fix for one hanger issue and logs the outcome. All exported FixHangerAction
 * instances are loaded once into a static list. Each manager takes the first action whose Issues
 * contains its issue and sets that action's TriggerIssue, which also sets the action's Name.
 * Because the instances are shared, two managers using the same action see the TriggerIssue set
 * most recently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;

namespace DirectShapeControl.CorruptionManagement
{
    public class CorruptionManager
    {
        private readonly FixHangerAction fixHangerAction;
        /// <summary>
        /// Shared by every manager, so the same action objects, with their TriggerIssue, are reused
        /// each time.
        /// </summary>
        private static readonly IEnumerable<FixHangerAction> _fixHangerActions;

        static CorruptionManager()
        {
            // Runs once, before the first manager is created; ToList fixes the set of loaded
            // actions.
            _fixHangerActions = Composition.CompositionContainer.GetExportedValues<FixHangerAction>().ToList();
        }

        public CorruptionManager(HangerIssue hangerIssue)
        {
            // If more than one action lists the issue, the first loaded one wins.
            fixHangerAction = _fixHangerActions.FirstOrDefault(action => action.Issues.Contains(hangerIssue));
            if (fixHangerAction == null) throw new NotImplementedException("Action does not exists");
            // This setter throws for an issue the action does not list; the match above ensures
            // that does not happen here.
            fixHangerAction.TriggerIssue = hangerIssue;
        }

        public FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var result = fixHangerAction.FixHangers(document, hangers);
            // Logging runs after the fix and reports the counts of the result being returned.
            LogResults(document, result);
            return result;
        }

        private void LogResults(Document document, FixHangersInfo fixHangersInfo)
        {
            // Any failure in logging is caught, so it cannot change the fix result or reach the
            // caller.
            ExceptionsExtensions.RunSafe(() =>
            {
                using (new ResultTracker(new LogFixHangersEventHandler("Fix hangers", document.Title,
                           document.Application.VersionNumber, BradeLiaProducts.ApplicationProduct, fixHangersInfo,
                           fixHangerAction.Name)))
                {
                    // Logged inside the tracker's using block, so the tracker is disposed after
                    // the message.
                    Log.Instance.Info(
                        $"{fixHangerAction.Name} results: {fixHangersInfo.Success} success, {fixHangersInfo.Error} errors.");
                }
            });
        }
    }
}
