using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Hangers.OldSettings._3_5_1
{
    /// <summary>
    /// Possible hanger insulate options.
    /// </summary>
    public enum InsulationOptions
    {
        /// <summary>
        /// Option not selected.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Insulated service.
        /// </summary>
        [Description("Insulated")]
        Insulated,

        /// <summary>
        /// Non-Insulated service.
        /// </summary>
        [Description("Non-Insulated")]
        NonInsulated,

        /// <summary>
        /// Both insulated and non-insulated services.
        /// </summary>
        [Description("Both")]
        Both
    }
}
