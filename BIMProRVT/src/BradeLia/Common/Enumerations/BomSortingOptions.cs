/*
 * Sorting choices for a bill of materials; values start at 1, so a default of 0 matches no member.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum BomSortingOptions
    {
        [Description("Alphabetically")]
        Alphabetically = 1,
        [Description("By Size")]
        BySize = 2,
        [Description("By Tag")]
        ByTag = 3
    }
}
