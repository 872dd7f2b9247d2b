using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.HELPERS.PCF
{
    /// <summary>
    /// Pipe element type as per PCF code.
    /// </summary>
    public enum PcfElementType
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None = 0,

        /// <summary>
        /// Preferred pipe component type.
        /// </summary>
        [Description("FABRICATION-ITEM")]
        FabricationItem
    }
}
