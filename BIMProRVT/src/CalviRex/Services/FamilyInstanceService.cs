/*
 * Binds FileMessageService to FamilyInstanceDataMessage; all behaviour is inherited.
 */
using IxviDex.Entities;
using CalviRex.Services.BaseClasses;

namespace CalviRex.Services
{
    public class FamilyInstanceService : FileMessageService<FamilyInstanceDataMessage>
    {
    }
}
