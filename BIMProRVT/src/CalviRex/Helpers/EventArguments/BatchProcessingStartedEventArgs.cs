/*
 * Carries the batch id and its package messages when a batch starts; BatchGuid has a public
 * setter, so handlers can change it, while the Packages reference cannot be replaced.
 */
using System;
using System.Collections.Generic;
using IxviDex.Entities;

namespace CalviRex.Helpers.EventArguments
{
    public class BatchProcessingStartedEventArgs : EventArgs
    {
        public Guid BatchGuid { get; set; }

        public ICollection<PackageDataMessage> Packages { get; private set; }

        public BatchProcessingStartedEventArgs(Guid batchGuid, ICollection<PackageDataMessage> packages)
        {
            BatchGuid = batchGuid;
            Packages = packages;
        }
    }
}
