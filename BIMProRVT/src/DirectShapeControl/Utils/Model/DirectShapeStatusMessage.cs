/*
 * Pairs a DirectShapeStatus value with a message text, both set by the constructor; the setters
 * are private, so only this class can change them afterwards.
 */
using Autodesk.Revit.DB;
using DirectShapeControl.Utils.Enums;

namespace DirectShapeControl.Utils.Model
{
    internal class DirectShapeStatusMessage
    {
        internal string Message { get; private set; }

        internal DirectShapeStatus Status { get; private set; }

        internal DirectShapeStatusMessage(DirectShapeStatus status, string message)
        {
            Message = message;

            Status = status;
        }
    }
}
