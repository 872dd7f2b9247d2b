/*
 * Picks the fix action that handles a given hanger issue, runs it over a set of DirectShape
 * hangers and logs the outcome. Candidate actions are gathered once, through composition, into a
 * static list. Each manager selects the first action whose Issues contain its issue and stamps
 * that issue on the action. FixHangers then forwards the hangers to that action and records its
 * success and error counts through a result tracker.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Extensions;
using DirectShapeControl.Model.Composition;
using DirectShapeControl.Model.Enums;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;

namespace DirectShapeControl.CorruptionManagement
{
    public class CorruptionManager
    {
        #region Fields

        /// <summary>
        /// Filled once by the static constructor with every exported FixHangerAction. The list
        /// holds the action objects themselves, so every manager that picks the same action shares
        /// one instance.
        /// </summary>
        private static readonly IEnumerable<FixHangerAction> _fixHangerActions;

        #endregion

        #region Private Fields

        private FixHangerAction fixHangerAction;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Initialize static fields of the class.
        /// </summary>
        static CorruptionManager()
        {
            _fixHangerActions = Composition.CompositionContainer.GetExportedValues<FixHangerAction>().ToList();
        }

        #endregion

        #region Main Constructor
                
        /// <summary>
        /// Initialize main constructor of the class with some kind of the issue.
        /// Define a target action to perform based on the received issue.
        /// </summary>
        /// <param name="hangerIssue">the main trigger of the corruption management</param>
        public CorruptionManager(HangerIssue hangerIssue)
        {
            // When several actions list the same issue, the first in export order wins; if none
            // lists it, the constructor throws.
            this.fixHangerAction = _fixHangerActions.FirstOrDefault(action => action.Issues.Contains(hangerIssue));

            if (this.fixHangerAction == null)
            {
                throw new NotImplementedException("Action does not exists");
            }

            // Because this is the shared instance from the static list, the trigger stays set on
            // it until another manager picks the same action. The setter's membership check always
            // passes here, since the match above required it.
            this.fixHangerAction.TriggerIssue = hangerIssue;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Passes hangers to the defined action to execute them
        /// </summary>
        public FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers)
        {
            var fixHangersInfo = fixHangerAction.FixHangers(document, hangers);

            this.LogResults(document, fixHangersInfo);

            return fixHangersInfo;
        }

        #endregion

        #region Private Methods

        private void LogResults(Document document, FixHangersInfo fixHangersInfo)
        {
            ExceptionsExtensions.RunSafe(() =>
            {
                // The tracker receives the action's Name, which is derived from its trigger issue,
                // together with the document title, the Revit version number and the returned
                // counts.
                using (ResultTracker rt = new ResultTracker(new LogFixHangersEventHandler("Fix hangers", document.Title, document.Application.VersionNumber, BradeLia.Common.Products.BradeLiaProducts.ApplicationProduct, fixHangersInfo, this.fixHangerAction.Name)))
                {
                    Log.Instance.Info($"{this.fixHangerAction.Name} results: {fixHangersInfo.Success} success, {fixHangersInfo.Error} errors.");
                }
            });
        }

        #endregion
    }
}
