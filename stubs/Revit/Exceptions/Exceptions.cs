// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;

namespace Autodesk.Revit.Exceptions
{
    public class InternalException : Exception
    {
    }

    /// <summary>What a pick ends with when the user cancels it.</summary>
    public class OperationCanceledException : Exception
    {
        public OperationCanceledException(string message) : base(message)
        {
        }
    }

    /// <summary>What the host throws for arguments it can't use, such as a line whose ends meet.</summary>
    public class ArgumentException : System.ArgumentException
    {
        public ArgumentException(string message) : base(message)
        {
        }
    }
}
