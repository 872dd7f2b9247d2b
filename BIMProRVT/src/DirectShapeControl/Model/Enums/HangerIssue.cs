/*
 * Hanger health states, each labelled through Description. Valid is zero and the next members
 * count up, while Unknown is pinned to int.MaxValue, so it compares greater than any other member.
 */
using System.ComponentModel;

namespace DirectShapeControl.Model.Enums
{
    public enum HangerIssue
    {
        [Description("<None>")]
        Valid,
        [Description("Outdated")]
        OutOfDate,
        [Description("Corrupted")]
        BrokenSnapping,
        [Description("Broken positioning")]
        MissedTransform,
        [Description("Unknown")]
        Unknown = int.MaxValue,
    }
}
