/*
 * Holds the outcome of a bulk connect as a Revit transaction status plus element ids; the
 * parameterless constructor leaves the status at its default and starts an empty id list.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace ProductivityTools_Revit.BulkConnect
{
    internal class BulkConnectResult
    {
        public TransactionStatus Status { get; set; }
        public List<ElementId> ElementIds { get; set; }

        public BulkConnectResult()
        {
            ElementIds = new List<ElementId>();
        }

        public BulkConnectResult(TransactionStatus status, List<ElementId> elementIds)
        {
            Status = status;
            ElementIds = elementIds;
        }
    }
}
