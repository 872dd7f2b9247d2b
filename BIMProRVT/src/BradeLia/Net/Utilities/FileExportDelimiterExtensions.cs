/*
 * Maps a FileExportDelimiter to the text placed between exported fields: a tab, a space or a
 * semicolon, with a comma for None.
 */
using BradeLia.Net.Utilities;

namespace BradeLia.Net.Utilities
{
    internal static class FileExportDelimiterExtensions
    {
        #region Extension methods
        internal static string GetStringLiteral(this FileExportDelimiter delimiter)
        {
            string result = string.Empty;

            switch (delimiter)
            {
                case FileExportDelimiter.Tab:
                    result = "\t";
                    break;
                case FileExportDelimiter.Space:
                    result = " ";
                    break;
                case FileExportDelimiter.Semicolon:
                    result = ";";
                    break;
                // None, and any value not listed above (including an undefined cast), falls
                // through to a comma.
                case FileExportDelimiter.None:
                default:
                    result = ",";
                    break;
            }

            return result;
        }
        #endregion
    }
}
