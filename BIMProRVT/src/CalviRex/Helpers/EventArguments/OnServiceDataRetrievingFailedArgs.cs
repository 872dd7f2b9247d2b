/*
 * Carries only the id of the batch whose service data could not be retrieved.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class OnServiceDataRetrievingFailedArgs : EventArgs
    {
        public Guid BatchGuid { get; private set; }

        public OnServiceDataRetrievingFailedArgs(Guid batchGuid)
        {
            BatchGuid = batchGuid;
        }
    }
}
