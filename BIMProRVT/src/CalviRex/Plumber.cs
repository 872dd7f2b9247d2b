/*
 * Listens without end on the shared "MainPipe" server and turns each initial message into a run of
 * the matching message service. A background loop reads one message per pass. On a broken pipe or
 * an unreadable message it disconnects and carries on, and it hands every message it reads to
 * ProcessMessage, which raises ShowMainWindow and runs the service on the thread pool. The service
 * is found by reflection from the message's DataType, and its events are re-raised through this
 * class with the original sender.
 */
using BradeLia.Logging;
using IxviDex;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using IxviDex.Entities.Messages.InitialMessages;
using CalviRex.Helpers;
using CalviRex.Services;
using CalviRex.Services.Abstractions;
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace CalviRex
{
    public class Plumber
    {
        private Task tasak;
        /// <summary>
        /// Static, so all instances of this class share the one "MainPipe" server.
        /// </summary>
        private static PipeServer<BatchInitialMessage> mainPipeServer = new PipeServer<BatchInitialMessage>("MainPipe");

        #region Events

        public event EventHandler<EventArgs> ShowMainWindow;
        public event EventHandler<EventArgs> ServiceProcessingStarted;
        public event EventHandler<EventArgs> ServiceProcessingProgress;
        public event EventHandler<EventArgs> ServiceProcessingFinished;
        public event EventHandler<EventArgs> ServicePackageProcessingFinished;
        public event EventHandler<EventArgs> ServiceProcessingInitialized;
        public event EventHandler<EventArgs> DataRetrievingFailed;

        #endregion

        public void Start()
        {
            StartMainPipe();
        }

        #region Initial Pipe Logic

        private void StartMainPipe()
        {
            tasak = RunLoopInTask(() =>
            {
                try
                {
                    // Checked on every pass, so whenever the pipe is not connected, Start runs
                    // before the next read.
                    if(!mainPipeServer.IsConnected)
                    {
                        mainPipeServer.Start();
                    }
                    var initialMessage = mainPipeServer.Deserialize();
                    ProcessMessage(initialMessage);
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // An unreadable message drops the connection instead of ending the loop.
                    mainPipeServer.Disconnect();
                }
                catch (System.IO.IOException ex)
                {
                    // Only an IOException with exactly this message text counts as a dropped
                    // client; any other IOException is rethrown, which exits the endless loop and
                    // faults the task held in tasak.
                    if (ex.Message == "Pipe is broken.")
                    {
                        mainPipeServer.Disconnect();
                    }
                    else
                    {
                        throw;
                    }
                }
            });
        }

        private async Task RunLoopInTask(Action action)
        {
            // Started on the default scheduler with no cancellation token, so nothing outside can
            // stop the while(true) loop; the returned task completes only when action throws.
            await Task.Factory.StartNew(
                () =>
                {
                    while (true)
                    {
                        action();
                    }
                },
                CancellationToken.None,
                TaskCreationOptions.AttachedToParent,
                TaskScheduler.Default);
        }

        #endregion

        #region Process Message

        public void ProcessMessage(InitialMessage initialMessage)
        {
            initialMessage.PipeName.ToString();
            ShowMainWindow?.Invoke(this, new EventArgs());
            // Handing off to the thread pool lets the listener read the next message at once;
            // errors such as a missing service stay in this task, which nothing awaits.
            Task.Run(() =>
            {
                ProcessPipe(initialMessage);
            });
        }

        private void ProcessPipe(InitialMessage initialMessage)
        {
            var pipeName = initialMessage.PipeName.ToString();

            IMessageService messageService = GetMessageService(initialMessage);

            // Every message gets a new service instance, and its handlers must be attached before
            // Process because processing raises these events.
            messageService.ServiceProcessingInitialized += OnServiceProcessingInitialized;
            messageService.ServiceProcessingStarted += OnServiceProcessingStarted;
            messageService.ServiceProcessingProgress += OnServiceProcessingProgress;
            messageService.ServiceProcessingFinished += OnServiceProcessingFinished;

            messageService.DataRetrievingFailed += OnDataRetrievingFailed;

            // ServicePackageProcessingFinished exists only on BatchService, so it is wired only
            // when the created service is one.
            if (messageService is BatchService bs)
            {
                bs.ServicePackageProcessingFinished += OnServicePackageProcessingFinished;
            }
            messageService.Process(initialMessage);
        }

        #region Service Helpers

        private IMessageService GetMessageService(InitialMessage initialMessage)
        {
            // Closes MessageService<> over the type mapped from DataType and takes the first
            // loadable type in this assembly assignable to it. For example, BatchDataMessage gives
            // MessageService<BatchDataMessage>, which BatchService derives from; if several types
            // match, assembly order decides.
            var instanceType = ElementHelper.GetElementType(initialMessage.DataType);
            var genericService = typeof(MessageService<>).MakeGenericType(instanceType);

            var serviceType = Assembly.GetExecutingAssembly().GetLoadableTypes()
                .FirstOrDefault(type => genericService.IsAssignableFrom(type));

            if (serviceType == null)
            {
                throw new InvalidOperationException("No service for specified data type.");
            }

            return (IMessageService)Activator.CreateInstance(serviceType);
        }

        #endregion

        #region Event Handlers

        private void OnServiceProcessingInitialized(object sender, EventArgs e)
        {
            ServiceProcessingInitialized?.Invoke(sender, e);
        }

        private void OnServiceProcessingStarted(object sender, EventArgs e)
        {
            ServiceProcessingStarted?.Invoke(sender, e);
        }

        private void OnServiceProcessingProgress(object sender, EventArgs e)
        {
            ServiceProcessingProgress?.Invoke(sender, e);
        }

        private void OnServiceProcessingFinished(object sender, EventArgs e)
        {
            ServiceProcessingFinished?.Invoke(sender, e);
        }

        private void OnServicePackageProcessingFinished(object sender, EventArgs e)
        {
            ServicePackageProcessingFinished?.Invoke(sender, e);
        }        

        private void OnDataRetrievingFailed(object sender, EventArgs e)
        {
            DataRetrievingFailed?.Invoke(sender, e);
        }

        #endregion

        #endregion

        public void Cancel(string pipeName)
        {
        }
    }
}
