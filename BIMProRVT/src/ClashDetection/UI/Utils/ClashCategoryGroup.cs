using System.ComponentModel;

namespace ClashDetection.UI.Utils
{
    /// <summary>
    /// BrateRioMep and Mep are pinned to 0 and 1; the later members take the following numbers in
    /// order, so inserting a member shifts them.
    /// </summary>
    public enum ClashCategoryGroup
    {
        [Description("BRATERIO MEP")]
        BrateRioMep = 0,

        [Description("MEP")]
        Mep = 1,

        [Description("Electrical")]
        Electrical,

        [Description("Structural")]
        Structural,

        [Description("Architectural")]
        Architectural,

        [Description("Fabrication")]
        Fabrication,

        [Description("Other")]
        Other
    }
}
