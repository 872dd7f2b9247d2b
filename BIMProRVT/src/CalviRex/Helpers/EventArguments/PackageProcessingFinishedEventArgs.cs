/*
 * Carries the batch id and the id of the package that finished processing; both values are fixed
 * at construction.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class PackageProcessingFinishedEventArgs : EventArgs
    {
        public Guid BatchGuid { get; private set; }

        public int PackageId { get; private set; }

        public PackageProcessingFinishedEventArgs(Guid batchGuid, int packageId)
        {
            BatchGuid = batchGuid;
            PackageId = packageId;
        }
    }
}
