using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.Spools
{
    /// <summary>
    /// Source options for spool name generation.
    /// </summary>
    public enum SpoolNameGenerationOption
    {
        /// <summary>
        /// No option set yet.
        /// </summary>
        [Description("<None>")]
        None,

        /// <summary>
        /// Use Revit default naming.
        /// </summary>
        [Description("Revit Default (fastest)")]
        RevitDefault,

        /// <summary>
        /// Use site prefix.
        /// </summary>
        [Description("Prefix (faster)")]
        ByPrefix,

        /// <summary>
        /// Use site prefix and run service abbreviation.
        /// </summary>
        [Description("Service Abbreviation (fast)")]
        ByServiceAbbreviation,

        /// <summary>
        /// Calculate names by comparing to existing spools in the current Revit session
        /// </summary>
        [Description("Calculate From Existing Spools")]
        ByExistingSpools,

        /// <summary>
        /// Use naming parameter defined by the user
        /// </summary>
        [Description("User Defined Naming")]
        UserDefinedNaming
    }

}
