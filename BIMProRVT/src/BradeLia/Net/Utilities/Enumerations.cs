/*
 * Enumerations for file export: the delimiter between values, and the file type. Each file type
 * carries a display label, a default extension with a leading dot, and a file dialog filter
 * string.
 */
using System.ComponentModel;

namespace BradeLia.Net.Utilities
{
    public enum FileExportDelimiter
    {
        [Description("None")]
        None,

        [Description("Comma")]
        Comma,

        [Description("Tab")]
        Tab,

        [Description("Space")]
        Space,

        [Description("Semicolon")]
        Semicolon
    }

    public enum FileExtension
    {
        /// <summary>
        /// None has an empty default extension and a filter that matches all files.
        /// </summary>
        [Description("None")]
        [Common.Attributes.DefaultExtension("")]
        [Common.Attributes.FileDialogFilter("All Files (*.*) | *.*")]
        None,

        [Description("CSV")]
        [Common.Attributes.DefaultExtension(".csv")]
        [Common.Attributes.FileDialogFilter("CSV Files (*.csv) | *.csv")]
        CSV,

        [Description("DAT")]
        [Common.Attributes.DefaultExtension(".dat")]
        [Common.Attributes.FileDialogFilter("DAT Files (*.dat) | *.dat")]
        DAT,

        [Description("TXT")]
        [Common.Attributes.DefaultExtension(".txt")]
        [Common.Attributes.FileDialogFilter("TXT Files (*.txt) | *.txt")]
        TXT
    }
}
