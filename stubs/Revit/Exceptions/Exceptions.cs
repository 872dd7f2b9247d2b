// Stand-in for the CAD host's API (not the host itself): written from the plug-in's callers.
using System;

namespace Autodesk.Revit.Exceptions
{
    public class ApplicationException : Exception
    {
        public ApplicationException()
        {
        }

        public ApplicationException(string message) : base(message)
        {
        }
    }

    public class InternalException : ApplicationException
    {
        public InternalException()
        {
        }

        public InternalException(string message) : base(message)
        {
        }
    }

    public class OperationCanceledException : ApplicationException
    {
        public OperationCanceledException()
        {
        }

        public OperationCanceledException(string message) : base(message)
        {
        }
    }
}
