/*
 * How parallel runs are split into groups; None at 0 is the default.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum ParallelRunGrouping_SplitType
    {
        [Description("None")]
        None = 0,
        [Description("Even Group Sizes")]
        EvenGroupSize = 1,
        [Description("Max Group Sizes")]
        MaxGroupSize = 2
    }
}
