/*
 * Conflict state of an item: none, not existing, or in conflict, each with a label.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum ConflictType
    {
        [Description("None")]
        None = 0,
        [Description("Does Not Exist")]
        NoExist = 1,
        [Description("Conflict")]
        Conflict = 2
    }
}
