/*
 * Carries the model name, job name, batch id and time for the batch-initialized event; the setters
 * are private, so a handler cannot change the values it receives.
 */
using System;

namespace CalviRex.Helpers.EventArguments
{
    public class BatchProcessingInitializedEventArgs : EventArgs
    {
        public string ModelName { get; private set; }

        public string JobName { get; private set; }

        public DateTime Time { get; private set; }

        public Guid BatchGuid { get; private set; }

        public BatchProcessingInitializedEventArgs(string modelName, string jobName, Guid batchGuid, DateTime time)
        {
            ModelName = modelName;
            JobName = jobName;
            BatchGuid = batchGuid;
            Time = time;
        }
    }
}
