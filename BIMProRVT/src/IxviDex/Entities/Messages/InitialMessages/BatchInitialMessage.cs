/*
 * Opens a batch exchange by adding a model name, a job name and an ignore-revisions flag to the
 * initial message.
 */
using IxviDex.Entities.Messages;
using System;

namespace IxviDex.Entities.Messages.InitialMessages
{
    [Serializable]
    public class BatchInitialMessage : InitialMessage
    {
        public BatchInitialMessage()
        {
        }

        /// <summary>
        /// Fixes DataType to the type name "BatchDataMessage". Max stays 0 because the two-argument
        /// base constructor does not set it.
        /// </summary>
        public BatchInitialMessage(string modelName, string jobName, bool ignoreRevisions, string apiUrl) : base(apiUrl, nameof(IxviDex.Entities.Data.BatchDataMessage))
        {
            ModelName = modelName;
            JobName = jobName;
            IgnoreRevisions = ignoreRevisions;
        }

        public string ModelName { get; set; }
        public string JobName { get; set; }
        public bool IgnoreRevisions { get; set; }
    }
}
