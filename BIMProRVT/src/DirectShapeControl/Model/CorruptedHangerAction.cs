/*
 * Pairs a hanger issue with its action text and the issues it requires, read once from the issue's
 * GetAction and GetRequired at construction and not refreshed afterwards.
 */
using DirectShapeControl.Model.Enums;
using System.Collections.Generic;

namespace DirectShapeControl.Model
{
    public class CorruptedHangerAction
    {
        public HangerIssue Issue { get; }

        public string Action { get; }

        public IEnumerable<HangerIssue> DependentIssues { get; }

        public CorruptedHangerAction( HangerIssue issue )
        {
            Issue = issue;
            Action = issue.GetAction();
            DependentIssues = issue.GetRequired();
        }

    }
}
