/*
 * Base for pipe responses, with success and failure counts and the time spent. Counts not passed
 * to a constructor stay 0.
 */
using System;

namespace IxviDex.Entities
{
    [Serializable]
    public class ResponseMessage
    {
        public ResponseMessage() { }

        public ResponseMessage(long timeSpent)
        {
            TimeSpent = timeSpent;
        }
        
        public ResponseMessage(int successedMessages, int failedMessages, long timeSpent)
        {
            SuccessedMessages = successedMessages;
            FailedMessages = failedMessages;
            TimeSpent = timeSpent;
        }

        public int SuccessedMessages { get; set; }
        public int FailedMessages { get; set; }
        public long TimeSpent { get; set; }
    }
}
