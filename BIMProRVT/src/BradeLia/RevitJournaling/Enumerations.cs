/*
 * Enumerations for journal lines: the command kind, the error kind including three debug levels,
 * and whether a line is blank, a command or a comment.
 */
namespace BradeLia.RevitJournaling
{
    public enum CommandType
    {
        None,
        Close,
        Command,
        Data,
        Directive
    }

    public enum ErrorType
    {
        None,
        DBG_INFO,
        DBG_WARN,
        DBG_ERROR,
        Exception,
        QueueMinderStopped
    }

    public enum LineType
    {
        Default,
        Blank,
        Command,
        Comment
    }
}
