/*
 * Collects up to Max FabPro records from a pipe named after the initial message, then posts them
 * together and returns each result's GloballyUniqueId and Id over a fixed response pipe. Reading,
 * cancellation and events follow the same pattern as the other pipe services. The post has its own
 * try, so a failed request still produces a reply.
 */
using BradeLia.Logging;
using IxviDex.Entities;
using IxviDex.Entities.Messages;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using IxviDex.Entities.Responses;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.BaseClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;

namespace CalviRex.Services
{
    public class FabProInfoService : GroupedMessageService<FabProDataMessage>
    {
        private PipeServer<FabProDataMessage> _pipeServer;

        public override event EventHandler<EventArgs> ServiceProcessingInitialized;
        public override event EventHandler<EventArgs> ServiceProcessingStarted;
        public override event EventHandler<EventArgs> ServiceProcessingProgress;
        public override event EventHandler<EventArgs> ServiceProcessingFinished;

        protected override void ContinueProcessing(GroupedInitialMessage initialMessage, CancellationToken cancelationToken)
        {
            var processingStarted = false;

            var pipeName = initialMessage.PipeName.ToString();

            var recievedCount = 0;
            var notRecievedCount = 0;

            _pipeServer = new PipeServer<FabProDataMessage>(pipeName);
            _pipeServer.Start();

            var timer = Stopwatch.StartNew();
            var fabData = new List<FabProDataMessage>();

            // One read per iteration; a null message and a thrown exception are both counted as
            // not received.
            for (var i = 0; i < initialMessage.Max; i++)
            {
                try
                {
                    var message = _pipeServer.Deserialize();
                    if (!processingStarted)
                    {
                        ServiceProcessingStarted.Invoke(this, new OnServiceGroupProcessingStartedEventArgs(initialMessage));
                        processingStarted = true;
                    }
                    if (message != null)
                    {
                        fabData.Add(message);
                        Interlocked.Increment(ref recievedCount);
                    }
                    else
                    {
                        Interlocked.Increment(ref notRecievedCount);
                    }
                }
                catch (Exception ex)
                {
                    Interlocked.Increment(ref notRecievedCount);
                    Log.Instance.Error(ex);
                }

                // Cancelling stops the data pipe and throws before the post, so nothing is sent to
                // the API or the response pipe.
                if (cancelationToken.IsCancellationRequested)
                {
                    _pipeServer.Stop();

                    cancelationToken.ThrowIfCancellationRequested();
                }

                ServiceProcessingProgress?.Invoke(this, new OnServiceProcessingProgressEventArgs(pipeName, recievedCount, notRecievedCount));
            }

            FabProResponse fabProResponseMessage = null;
            try
            {
                // With no records the post is skipped and the response stays null; IgnoreRevisions
                // is taken only from a FabProInitialMessage.
                fabProResponseMessage = (fabData.Any())
                    ? RestRequests.PostFabProObjects(initialMessage.ApiUrl, fabData, (initialMessage as FabProInitialMessage)?.IgnoreRevisions ?? false).Result.Data
                    : null;
            }
            catch (Exception ex)
            {
                // A failed post is only logged; the reply below is still sent, with the read
                // counts and an empty result list.
                Log.Instance.Error(ex);
            }

            timer.Stop();

            _pipeServer.Stop();

            if (processingStarted)
            {
                // Maps each API result to its GloballyUniqueId and Id. If the post returned
                // nothing the list is empty, not null: four records read and a failed request give
                // counts 4 and 0 and no results.
                var result = fabProResponseMessage?.ResultData?.Select(r => new FabProResultInfo(r.GloballyUniqueId, r.Id)).ToList() ?? new List<FabProResultInfo>();

                // Opened, written once and stopped; this local shadows the field, which still
                // refers to the data pipe.
                var _pipeServer = new PipeServer<FabProDataMessage>("FabProInfoResponsePipe");
                _pipeServer.Start();
                _pipeServer.Serialize(new FabProResponseMessage(result, recievedCount, notRecievedCount, timer.ElapsedMilliseconds));
                _pipeServer.Stop();
            }

            ServiceProcessingFinished?.Invoke(this, new OnServiceProcessingFinishedEventArgs(pipeName, recievedCount, notRecievedCount, timer.ElapsedMilliseconds));
        }
    }
}
