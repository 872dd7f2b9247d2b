using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Spools
{
    /// <summary>
    /// Provides a list of visibility options that can be applied to the spoolmap views.
    /// </summary>
    public enum SpoolMapVisibilityOptions
    {
        /// <summary>
        /// None provided.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Hide out of spool elements.
        /// </summary>
        [Description("Hide")]
        Hide,

        /// <summary>
        /// Halftone out of spool elements.
        /// </summary>
        [Description("Halftone")]
        Halftone,

        /// <summary>
        /// Set out of spool elements to Black.
        /// </summary>
        [Description("Black")]
        Black
    }
}
