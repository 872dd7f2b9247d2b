using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;

namespace FieldPoints.PointManager
{
    /// <summary>
    /// Extensions for the <see cref="FieldPointExportFileFormat"/> enum.
    /// </summary>
    public static class FileFormatExtensions
    {
        /// <summary>
        /// Gets the extension for the specified file format.
        /// </summary>
        ///
        /// <param name="e">The file format.</param>
        ///
        /// <returns>The extension for the specified <paramref name="e"/>.</returns>
        public static string GetDefaultExtension(this FieldPointExportFileFormat e)
        {
            // The value comes from the DefaultExtensionAttribute on this file format's member.
            return e.GetAttribute<DefaultExtensionAttribute, string>(x => x.DefaultExtension);
        }

        /// <summary>
        /// Gets the file dialog filter for the specified file format.
        /// </summary>
        ///
        /// <param name="e">The file format.</param>
        ///
        /// <returns>The file dialog filter for the specified <paramref name="e"/>.</returns>
        public static string GetFileDialogFilter(this FieldPointExportFileFormat e)
        {
            // The value comes from the FileDialogFilterAttribute on the member, for use as a file
            // dialog filter.
            return e.GetAttribute<FileDialogFilterAttribute, string>(x => x.Filter);
        }
    }
}
