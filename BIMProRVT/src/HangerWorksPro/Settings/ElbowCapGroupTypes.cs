/*
 * Inner or outer grouping; with implicit values, INNER is 0 and so the default.
 */
using System.ComponentModel;

namespace HangerWorksPro.Settings
{
    public enum ElbowCapGroupTypes
    {
        [Description("By Inner")]
        INNER,
        [Description("By Outer")]
        OUTER
    }
}
