/*
 * These extension methods turn a HangerIssue into display text and prerequisites by looking it up
 * in three static dictionaries: a status label, an action label and the issues that must be
 * handled first. Missing keys fall back to defaults instead of throwing.
 */
using System.Collections.Generic;
using System.Linq;

namespace DirectShapeControl.Model.Enums
{
    public static class HangerIssueUtils
    {
        public static string GetAction(this HangerIssue issue)
        {
            // Unknown has no entry in Actions, so it gets an empty action.
            var action = string.Empty;
            if (Actions.ContainsKey(issue))
                return Actions[issue];
            return action;
        }

        public static string GetStatus(this HangerIssue issue)
        {
            string status = "Unknown";
            if (HangerStatuses.ContainsKey(issue))
                return HangerStatuses[issue];
            return status;
        }

        public static IEnumerable<HangerIssue> GetRequired(this HangerIssue issue)
        {
            // ToList copies the stored list so callers can't change the shared table. OutOfDate
            // and Unknown have no entry and get an empty list.
            if (IssuesRequrenments.ContainsKey(issue))
                return IssuesRequrenments[issue].ToList();
            return new List<HangerIssue>();
        }

        public static bool IsRequired(this HangerIssue issue, HangerIssue issueToCheck)
        {
            // FirstOrDefault returns issueToCheck if it is listed, or the enum default if not.
            // Example: MissedTransform with BrokenSnapping finds BrokenSnapping, which is not
            // Valid, so the result is true. For an unlisted value, the result depends on whether
            // default(HangerIssue) equals Valid.
            return GetRequired(issue).FirstOrDefault(i => issueToCheck == i) != HangerIssue.Valid;
        }

        private static readonly Dictionary<HangerIssue, string> HangerStatuses = new Dictionary<HangerIssue, string>
        {
            {HangerIssue.Valid, "Valid"},
            {HangerIssue.OutOfDate, "Needs version upgrade"},
            {HangerIssue.BrokenSnapping, "Needs resnapping"},
            {HangerIssue.MissedTransform, "Needs repositioning"},
            {HangerIssue.Unknown, "Needs deleting (and/or contact support)" }
        };

        private static readonly Dictionary<HangerIssue, string> Actions = new Dictionary<HangerIssue, string>
        {
            {HangerIssue.Valid, "Refresh"},
            {HangerIssue.OutOfDate, "Update version"},
            {HangerIssue.BrokenSnapping, "Fix snapping"},
            {HangerIssue.MissedTransform, "Fix positioning"}

        };

        private static readonly Dictionary<HangerIssue, IEnumerable<HangerIssue>> IssuesRequrenments = new Dictionary<HangerIssue, IEnumerable<HangerIssue>>
        {
            {HangerIssue.BrokenSnapping, new List<HangerIssue> { HangerIssue.OutOfDate }},
            {HangerIssue.MissedTransform, new List<HangerIssue> { HangerIssue.OutOfDate, HangerIssue.BrokenSnapping }},
            {HangerIssue.Valid, new List<HangerIssue> { HangerIssue.OutOfDate, HangerIssue.BrokenSnapping }}
        };


    }
}
