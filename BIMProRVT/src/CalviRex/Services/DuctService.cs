/*
 * Binds FileMessageService to DuctDataMessage and adds nothing, so all behaviour is inherited.
 */
using IxviDex.Entities;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Responses;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.BaseClasses;

namespace CalviRex.Services
{
    public class DuctService : FileMessageService<DuctDataMessage>
    {
    }
}
