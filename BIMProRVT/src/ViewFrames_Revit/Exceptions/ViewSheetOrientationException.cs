/*
 * An InvalidOperationException subtype for sheet orientation failures, built only with a message
 * and an inner exception.
 */
using System;

namespace ViewFrames_Revit.Exceptions
{
   internal class ViewSheetOrientationException : InvalidOperationException
    {
        public ViewSheetOrientationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
