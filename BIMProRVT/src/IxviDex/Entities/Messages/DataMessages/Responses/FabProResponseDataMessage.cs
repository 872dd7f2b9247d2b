/*
 * Pairs a FabPro element's globally unique id with its nullable numeric id for response messages.
 * The copying constructor takes both values from a FabProDataMessage, which must not be null.
 */
using IxviDex.Entities.Messages.ResponseMessages;
using System;

namespace IxviDex.Entities.Messages.DataMessages.Responses
{
    [Serializable]
    public class FabProResponseDataMessage
    {
        public int? Id { get; set; }
        public string GloballyUniqueId { get; set; }

        public FabProResponseDataMessage()
        {
        }

        public FabProResponseDataMessage(int? id, string globallyUniqueId)
        {
            Id = id;
            GloballyUniqueId = globallyUniqueId;
        }

        public FabProResponseDataMessage(FabProDataMessage dataMessage)
        {
            Id = dataMessage.Id;
            GloballyUniqueId = dataMessage.GloballyUniqueId;
        }
    }
}
