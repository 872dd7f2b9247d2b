/*
 * Carries FabPro results back over the pipe. The success count, failure count and time spent come
 * from the ResponseMessage base, and each FabProResultInfo pairs an element's globally unique id
 * with an optional numeric id.
 */
using System;
using System.Collections.Generic;
using System.Reflection.Emit;

namespace IxviDex.Entities
{
    [Serializable]
    public class FabProResponseMessage : ResponseMessage
    {
        /// <summary>
        /// The parameterless constructor leaves this null until a reader fills it.
        /// </summary>
        public List<FabProResultInfo> FabProResults { get; set; }

        /// <summary>
        /// For reading the message back from the pipe.
        /// </summary>
        public FabProResponseMessage() { }
        
        public FabProResponseMessage(List<FabProResultInfo> fabProResults, int successedMessages, int failedMessages, long timeSpent) : base(successedMessages, failedMessages, timeSpent)
        {
            FabProResults = fabProResults;
        }
    }

    [Serializable]
    public class FabProResultInfo
    {
        public string GloballyUniqueId { get; set; }
        public int? Id { get; set; }

        public FabProResultInfo() { }

        public FabProResultInfo(string globallyUniqueId, int? id)
        {
            GloballyUniqueId = globallyUniqueId;
            Id = id;
        }
    }
}
