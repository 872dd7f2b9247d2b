/*
 * Base class for the fixes for hanger issues: each fix lists the issues it handles and fixes a
 * batch of hangers. TriggerIssue records which listed issue caused the run, and Name is derived
 * from it.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model.Enums;

namespace DirectShapeControl.CorruptionManagement
{
    public abstract class FixHangerAction
    {
        private HangerIssue triggerIssue;

        public abstract List<HangerIssue> Issues { get; }

        public abstract FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers);

        public HangerIssue TriggerIssue
        {
            get => triggerIssue;
            set
            {
                // Only an issue from Issues can be set, so Name always comes from an issue that
                // this action handles.
                if (!Issues.Contains(value))
                {
                    throw new System.InvalidOperationException("This kind of issue can not be set for the current action.");
                }

                triggerIssue = value;
            }
        }
        /// <summary>
        /// Until TriggerIssue is set, this uses the enum's default value.
        /// </summary>
        public string Name => triggerIssue.GetAction();
    }
}
