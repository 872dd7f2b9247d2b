/*
 * Reads a FileExtension member's default file extension or file dialog filter from the attribute
 * attached to that enum member, using GetAttribute with a selector for the wanted property.
 */
using BradeLia.Net.Extensions.Primitives;

using BradeLia.Common.Attributes;

namespace BradeLia.Net.Utilities
{
    internal static class FileFormatExtensions
    {
        #region Extension methods
        internal static string GetDefaultExtension(this FileExtension format)
        {
            return format.GetAttribute<DefaultExtensionAttribute, string>(
                x => x.DefaultExtension
                );
        }

        internal static string GetFileDialogFilter(this FileExtension format)
        {
            return format.GetAttribute<FileDialogFilterAttribute, string>(
                x => x.Filter
                );
        }
        #endregion
    }
}
