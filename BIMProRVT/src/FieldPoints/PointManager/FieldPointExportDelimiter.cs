using System.ComponentModel;
using BradeLia.Common.Attributes;
namespace FieldPoints.PointManager
{
    /// <summary>
    /// FieldPointExportDelimiter.
    /// </summary>
    public enum FieldPointExportDelimiter
    {
        /// <summary>
        /// Comma.
        /// </summary>
        [Description("Comma")]
        [Delimiter(",")]
        Comma = 0,

        /// <summary>
        /// Tab.
        /// </summary>
        [Description("Tab")]
        [Delimiter("\t")]
        Tab = 1,

        /// <summary>
        /// Space.
        /// </summary>
        [Description("Space")]
        [Delimiter(" ")]
        Space = 2,

        /// <summary>
        /// Semicolon.
        /// </summary>
        [Description("Semicolon")]
        [Delimiter(";")]
        Semicolon = 3
    }
}
