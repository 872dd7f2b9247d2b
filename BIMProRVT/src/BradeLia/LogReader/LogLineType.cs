/*
 * Classifies lines of a log, each with a display label; ExtraLine and two Info subtypes for
 * document and selection changes sit beside the usual levels.
 */
using System.ComponentModel;

namespace BradeLia.LogReader
{
    public enum LogLineType
    {
        [Description("<None>")]
        None,

        [Description("Extra Line")]
        ExtraLine,

        [Description("Debug")]
        Debug,

        [Description("Info")]
        Info,

        [Description("Document Changed")]
        InfoDocumentChanged,

        [Description("Selection Changed")]
        InfoSelectionChanged,

        [Description("Error")]
        Error
    }
}
