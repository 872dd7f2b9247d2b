/*
 * Carries a batch's id and its elapsed time when batch processing finishes; the private setters
 * fix both values at construction.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class BatchProcessingFinishedEventArgs : EventArgs
    {
        public Guid BatchGuid { get; private set; }

        public long ElapsedTime { get; private set; }

        public BatchProcessingFinishedEventArgs(Guid batchGuid, long elapsedTime)
        {
            BatchGuid = batchGuid;
            ElapsedTime = elapsedTime;
        }
    }
}
