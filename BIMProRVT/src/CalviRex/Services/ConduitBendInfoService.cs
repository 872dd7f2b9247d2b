/*
 * Receives up to Max conduit records from a pipe named after the initial message, posts everything
 * received in one request, and reports counts and elapsed time on a fixed response pipe. Started
 * is raised on the first successful read and Progress after every item; Finished is raised at the
 * end unless cancellation throws first.
 */
using IxviDex.Entities;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.Abstractions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace CalviRex.Services
{
    public class ConduitBendInfoService : MessageService<ConduitDataMessage>
    {
        private PipeServer<ConduitDataMessage> _pipeServer;

        public override event EventHandler<EventArgs> ServiceProcessingInitialized;
        public override event EventHandler<EventArgs> ServiceProcessingStarted;
        public override event EventHandler<EventArgs> ServiceProcessingProgress;
        public override event EventHandler<EventArgs> ServiceProcessingFinished;

        protected override void ContinueProcessing(IxviDex.Entities.InitialMessage initialMessage, CancellationToken cancelationToken)
        {
            var processingStarted = false;
            var pipeName = initialMessage.PipeName.ToString();
            var recievedCount = 0;
            var notRecievedCount = 0;

            _pipeServer = new PipeServer<ConduitDataMessage>(pipeName);
            _pipeServer.Start();

            var timer = Stopwatch.StartNew();
            var conduitData = new List<ConduitDataMessage>();

            // Exactly Max reads are attempted; with Max = 5, three records, one null and one
            // failed read give received 3 and not received 2.
            for (var i = 0; i < initialMessage.Max; i++)
            {
                try
                {
                    var message = _pipeServer.Deserialize();
                    if (!processingStarted)
                    {
                        ServiceProcessingStarted.Invoke(this, new OnServiceProcessingStartedEventArgs(pipeName, initialMessage.DataType, initialMessage.Max));
                        processingStarted = true;
                    }
                    if (message != null)
                    {
                        conduitData.Add(message);
                        Interlocked.Increment(ref recievedCount);
                    }
                    else
                    {
                        Interlocked.Increment(ref notRecievedCount);
                    }
                }
                catch
                {
                    // Any exception from the read is counted as not received, and the loop moves
                    // on.
                    Interlocked.Increment(ref notRecievedCount);
                }

                // Cancellation is checked only between items; it stops the pipe and throws, so no
                // post, response or Finished event follows.
                if (cancelationToken.IsCancellationRequested)
                {
                    _pipeServer.Stop();

                    cancelationToken.ThrowIfCancellationRequested();
                }

                ServiceProcessingProgress?.Invoke(this, new OnServiceProcessingProgressEventArgs(pipeName, recievedCount, notRecievedCount));
            }

            if (conduitData.Any())
            {
                // IgnoreRevisions is read only from a FabProInitialMessage; other message types
                // post with false.
                var result = RestRequests.PostConduitBends(initialMessage.ApiUrl, conduitData, (initialMessage as FabProInitialMessage)?.IgnoreRevisions ?? false);
            }

            timer.Stop();

            _pipeServer.Stop();

            // If no read ever succeeded, no response is sent.
            if (processingStarted)
            {
                // This local shadows the field and opens the fixed response pipe, separate from
                // the data pipe stopped above.
                var _pipeServer = new PipeServer<ConduitDataMessage>("ConduitBendInfoResponsePipe");
                _pipeServer.Start();
                _pipeServer.Serialize(new ResponseMessage(recievedCount, notRecievedCount, timer.ElapsedMilliseconds));
            }

            ServiceProcessingFinished?.Invoke(this, new OnServiceProcessingFinishedEventArgs(pipeName, recievedCount, notRecievedCount, timer.ElapsedMilliseconds));
        }
    }
}
