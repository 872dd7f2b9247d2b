using System.ComponentModel;

namespace ViewFrames.Sheets
{
    /// <summary>
    /// How the elements of a spool view are coloured.
    /// </summary>
    public enum ViewColorOptions
    {
        [Description("None")]
        None,
        [Description("No Color")]
        NoColor,
        [Description("By Service")]
        ByService,
        [Description("By Spool")]
        BySpool
    }
}
