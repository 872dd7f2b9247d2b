using System;
using System.Threading;
using IxviDex.Abstractions;
using IxviDex.Entities;

namespace CalviRex.Services.Abstractions
{
    /// <summary>
    /// A service that takes over the pipe named in an initial message and processes the data that
    /// arrives on it, reporting through its events.
    /// </summary>
    public interface IMessageService
    {
        event EventHandler<EventArgs> ServiceProcessingInitialized;

        event EventHandler<EventArgs> ServiceProcessingStarted;

        event EventHandler<EventArgs> ServiceProcessingProgress;

        event EventHandler<EventArgs> ServiceProcessingFinished;

        event EventHandler<EventArgs> DataRetrievingFailed;

        void Process(InitialMessage initialMessage, CancellationToken cancelationToken = default);
    }

    /// <summary>
    /// A message service for the data messages of type <typeparamref name="T"/>; the plumber picks
    /// the service whose T matches the initial message's data type.
    /// </summary>
    public interface IMessageService<T> : IMessageService where T : PipeDataMessage
    {
    }
}
