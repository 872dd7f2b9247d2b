/*
 * Places the encrypted log file on the clipboard as a file-drop list, so pasting inserts the file
 * itself rather than its text.
 */
using System.Collections.Specialized;
using System.Windows;
using BradeLia.Logging;

namespace ZalraVel.Utilities
{
    internal static class LogExtensions
    {
        internal static void CopyEncryptedFileToClipboard(this Log log)
        {
            var stringCollection = new StringCollection { Log.GetEncryptedFile() };
            Clipboard.SetFileDropList(stringCollection);
        }
    }
}
