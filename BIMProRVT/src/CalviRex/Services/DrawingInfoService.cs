/*
 * Receives up to Max drawing messages and posts each one to the API as it arrives. It then sends
 * the drawings the API returned, with counts and time, back as XML over a client connection to a
 * fixed pipe. Started is raised on the first successful read, Progress after each item, and
 * Finished at the end.
 */
using BradeLia.Logging;
using IxviDex.Entities;
using IxviDex.Entities.Messages;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.BaseClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Pipes;
using System.Xml.Serialization;
using System.Threading;

namespace CalviRex.Services
{
    public class DrawingInfoService : GroupedMessageService<DrawingDataMessage>
    {
        private PipeServer<DrawingDataMessage> _pipeServer;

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

            _pipeServer = new PipeServer<DrawingDataMessage>(pipeName);
            _pipeServer.Start();

            var timer = Stopwatch.StartNew();
            var drawings = new List<DrawingDataMessage>();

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

                    // Each drawing is posted while the loop blocks on Result, so the timer
                    // includes every request; a null Data from the API counts as not received.
                    var drawing = RestRequests.PostDrawing(initialMessage.ApiUrl, message).Result.Data;

                    if (drawing != null)
                    {
                        drawings.Add(drawing.AsDrawingInfo());
                        Interlocked.Increment(ref recievedCount);
                    }
                    else
                    {
                        Interlocked.Increment(ref notRecievedCount);
                    }
                }
                catch (Exception ex)
                {
                    // A failed read and a failed request are both logged and counted the same way.
                    Interlocked.Increment(ref notRecievedCount);
                    Log.Instance.Error(ex);
                }

                // Checked after each item; throwing here skips the XML reply and the Finished
                // event.
                if (cancelationToken.IsCancellationRequested)
                {
                    _pipeServer.Stop();

                    cancelationToken.ThrowIfCancellationRequested();
                }

                ServiceProcessingProgress?.Invoke(this, new OnServiceProcessingProgressEventArgs(pipeName, recievedCount, notRecievedCount));
            }

            timer.Stop();

            _pipeServer.Stop();

            if (processingStarted)
            {
                // The reply is XML, the format of the other pipe messages.
                var xmlSerializer = new XmlSerializer(typeof(DrawingResponseMessage));

                // Here this side is the client: a constructor given only a pipe name targets the
                // local machine, and Connect without a timeout waits until the response pipe's
                // server is available.
                var drawingInfoClient = new NamedPipeClientStream("DrawingInfoResponsePipe");
                drawingInfoClient.Connect();

                // Drawings holds the AsDrawingInfo results of successful posts, in the order they
                // were received.
                xmlSerializer.Serialize(
                    drawingInfoClient,
                    new DrawingResponseMessage(recievedCount, notRecievedCount, timer.ElapsedMilliseconds)
                    {
                        Drawings = drawings
                    });

                drawingInfoClient.Close();
            }

            ServiceProcessingFinished?.Invoke(this, new OnServiceProcessingFinishedEventArgs(pipeName, recievedCount, notRecievedCount, timer.ElapsedMilliseconds));
        }
    }
}
