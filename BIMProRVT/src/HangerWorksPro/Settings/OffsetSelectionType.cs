/*
 * Where offsets are taken from; values are implicit, None 0 through Custom 3, so inserting a
 * member renumbers the ones after it.
 */
using System.ComponentModel;

namespace HangerWorksPro.Settings
{
    public enum OffsetSelectionType
    {
        [Description("No Offsets")]
        None,
        [Description("From Start/End of Run")]
        StartEndOfRun,
        [Description("From Joints")]
        Joints,
        [Description("Custom")]
        Custom
    } 
}
