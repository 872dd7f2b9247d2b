using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Hangers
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
        NonInsulated
    }
}
