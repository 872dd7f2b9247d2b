// Stand-in for Microsoft.WindowsAPICodePack.Dialogs (not served here): a folder picker with no UI on this machine, so ShowDialog answers Cancel.
using System;

namespace Microsoft.WindowsAPICodePack.Dialogs
{
    public enum CommonFileDialogResult
    {
        Ok = 1,
        Cancel = 2
    }

    public class CommonOpenFileDialog : IDisposable
    {
        public string Title { get; set; }

        public bool IsFolderPicker { get; set; }

        /// <summary>The picked file or folder; none is ever picked here.</summary>
        public string FileName { get; private set; }

        public CommonFileDialogResult ShowDialog() => CommonFileDialogResult.Cancel;

        public void Dispose()
        {
        }
    }
}
