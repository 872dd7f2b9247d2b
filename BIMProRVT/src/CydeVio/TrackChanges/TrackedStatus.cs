/*
 * Lists tracking states for a record, and each member's Description attribute text matches its own
 * name.
 */
using System.ComponentModel;

namespace CydeVio.TrackChanges
{
    public enum TrackedStatus
    {
        [Description("None")]
        None,

        [Description("New")]
        New,

        [Description("Modified")]
        Modified,

        [Description("Unmodified")]
        Unmodified,

        [Description("Unsyncable")]
        Unsyncable,
    }
}
