/*
 * Narrows MessageService to grouped messages: the base ContinueProcessing override casts the
 * initial message to GroupedInitialMessage and forwards it to an abstract overload that subclasses
 * implement.
 */
using System;
using System.Linq;
using System.Threading;
using IxviDex.Abstractions;
using IxviDex.Entities;
using IxviDex.Entities.Messages;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.Abstractions;

namespace CalviRex.Services.BaseClasses
{
    public abstract class GroupedMessageService<T> : MessageService<T> where T : PipeDataMessage
    {
        protected abstract void ContinueProcessing(GroupedInitialMessage initialMessage, CancellationToken cancelationToken);

        protected override void ContinueProcessing(InitialMessage initialMessage, CancellationToken cancelationToken)
        {
            // Any other InitialMessage type throws InvalidOperationException before a subclass
            // ever sees it.
            if (initialMessage is not GroupedInitialMessage groupedInitialMessage)
            {
                throw new InvalidOperationException("This service must be called only by GroupedInitialMessages or messages derived from it.");
            }
            ContinueProcessing(groupedInitialMessage, cancelationToken);
        }
    }
}
