using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace ObroLix.HELPERS.Parameters
{
    /// <summary>
    /// Parameter mapping sources.
    /// </summary>
    public enum ParameterMapSources
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None,

        /// <summary>
        /// Assembly.
        /// </summary>
        [Description("Assembly")]
        Assembly,

        /// <summary>
        /// FabPro.
        /// </summary>
        [Description("FabPro")]
        FabPro,

        /// <summary>
        /// Project Info.
        /// </summary>
        [Description("Project Info")]
        ProjectInfo
    }
}
