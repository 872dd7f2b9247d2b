/*
 * Serves as the base for services that process pipe data messages: Process passes the initial
 * message and cancellation token straight to the ContinueProcessing override, and subclasses must
 * declare the four abstract processing events.
 */
using System;
using System.Threading;
using IxviDex.Abstractions;
using IxviDex.Entities;
using CalviRex.Helpers.EventArguments;

namespace CalviRex.Services.Abstractions
{
    public abstract class MessageService<T> : IMessageService<T> where T : PipeDataMessage
    {
        public abstract event EventHandler<EventArgs> ServiceProcessingInitialized;

        public abstract event EventHandler<EventArgs> ServiceProcessingStarted;

        public abstract event EventHandler<EventArgs> ServiceProcessingProgress;

        public abstract event EventHandler<EventArgs> ServiceProcessingFinished;

        /// <summary>
        /// This event is virtual rather than abstract, so subclasses need not override it.
        /// </summary>
        public virtual event EventHandler<EventArgs> DataRetrievingFailed;

        public void Process(InitialMessage initialMessage, CancellationToken cancelationToken)
        {
            ContinueProcessing(initialMessage, cancelationToken);
        }

        protected abstract void ContinueProcessing(InitialMessage initialMessage, CancellationToken cancelationToken);
    }
}
