using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// Extensions for the <see cref="FieldPointExportCadFormat"/> enum.
    /// </summary>
    public static class CadFormatExtensions
    {
        /// <summary>
        /// Gets the default extension for the specified CAD format.
        /// </summary>
        /// <param name="e">The CAD format.</param>
        /// <returns>The default extension for the specified <paramref name="e"/>.</returns>
        public static string GetDefaultExtension(this FieldPointExportCadFormat e)
        {
            // The value comes from the DefaultExtensionAttribute on the enum member.
            return e.GetAttribute<DefaultExtensionAttribute, string>(x => x.DefaultExtension);
        }
    }
}
