/*
 * Base type for a hanger fix: each subclass lists the issues it handles and fixes a set of
 * hangers. The trigger issue assigned to it drives its display name and must be one of the listed
 * issues.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using DirectShapeControl.DirectDockablePane.Logs;
using DirectShapeControl.Model.Enums;
using DirectShapeControl.Model.Strategies.Options;

namespace DirectShapeControl.CorruptionManagement
{
    public abstract class FixHangerAction
    {
        #region Fields

        private HangerIssue triggerIssue;

        #endregion

        #region Abstract Properties

        /// <summary>
        /// Used by the manager to choose an action and checked on every TriggerIssue assignment; an
        /// action whose list is empty is never chosen.
        /// </summary>
        public abstract List<HangerIssue> Issues { get; }

        #endregion
        #region Public Methods

        public abstract FixHangersInfo FixHangers(Document document, IEnumerable<DirectShape> hangers);

        #endregion

        #region Public Properties

        public string Name
        {
            get { return HangerIssueUtils.GetAction(this.TriggerIssue); }
        }

        public HangerIssue TriggerIssue
        {
            get { return this.triggerIssue; }
            set
            {
                // Assigning an issue the action does not list throws, so Name is only ever derived
                // from an issue the action handles.
                if (!Issues.Contains(value))
                {
                    throw new InvalidOperationException("This kind of issue can not be set for the current action.");
                }

                this.triggerIssue = value;
            }
        }

        #endregion
    }    
}
