using System.ComponentModel;
using BradeLia.Common.Attributes;

namespace FieldPoints
{
    /// <summary>
    /// Point report header options.
    /// </summary>
    public enum PointReportHeaderText
    {
        /// <summary>
        /// None.
        /// </summary>
        [Description("None")]
        None = 0,

        /// <summary>
        /// XYZ.
        /// </summary>
        [Description("XYZ")]
        XYZ = 1,

        /// <summary>
        /// ENH.
        /// </summary>
        [Description("ENH")]
        ENH = 2
    }
}
