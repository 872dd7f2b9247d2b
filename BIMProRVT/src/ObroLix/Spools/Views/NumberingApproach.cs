using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// Spool numbering approaches.
    /// </summary>
    public enum NumberingApproach
    {
        /// <summary>
        /// Do not set.
        /// </summary>
        [Description("Do Not Set")]
        DoNotSet,

        /// <summary>
        /// Set empty values only.
        /// </summary>
        [Description("Set empty values only")]
        SetEmptyValuesOnly,

        /// <summary>
        /// Set all items once.
        /// </summary>
        [Description("Overwrite new items only")]
        SetAllOnce,

        /// <summary>
        /// Set all values.
        /// </summary>
        [Description("Overwrite all values always")]
        SetAllAlways
    }
}
