using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CalviRex;
using CalviRex.Services;
using IxviDex.Entities;
using CalviRex.Helpers.EventArguments;
using IxviDex.Entities.Data;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using PipeHelper = ValleDex.PipeHelper;
using RestSharp;
using Xunit;
using ResponseStatus = IxviDex.Entities.Messages.ResponseMessages.ResponseStatus;

namespace BIMPro.Tests.BradeLia
{
    // The desktop upload service's side of the spool upload, as SpoolManagerUploader_Revit writes to it with the
    // plug-in's PipeHelper: the batch's first message on "MainPipe", the batch on the pipe that message names, and
    // the answer read back from the service.
    [Collection("RestRequests.Send")]
    public class PlumberTests
    {
        [Fact]
        public void ABatchMessageOnTheMainPipeReachesAStartedPlumber()
        {
            var initialized = new TaskCompletionSource<BatchProcessingInitializedEventArgs>();
            var plumber = new Plumber();
            plumber.ServiceProcessingInitialized += (sender, e) => initialized.TrySetResult(e as BatchProcessingInitializedEventArgs);
            plumber.Start();

            var initialMessage = new BatchInitialMessage("Model", "Job", false, "http://localhost:50001/");
            PipeHelper.Serialize(initialMessage, "MainPipe");

            Assert.True(initialized.Task.Wait(TimeSpan.FromSeconds(30)));
            Assert.Equal(initialMessage.PipeName, initialized.Task.Result.BatchGuid);
            Assert.Equal("Job", initialized.Task.Result.JobName);

            // A batch with no packages uploads nothing, and the service answers that it failed.
            PipeHelper.Serialize(new BatchDataMessage(initialMessage.PipeName), initialMessage.PipeName.ToString());
            Assert.Equal(ResponseStatus.Failed, PipeHelper.Deserialize<BatchResponseMessage>().Status);
        }

        // The service is done with a batch, its packages uploaded and its answer written, when Process returns.
        [Fact]
        public void TheBatchServiceReturnsOnlyOnceTheBatchIsUploaded()
        {
            var originalSend = RestRequests.Send;
            RestRequests.Send = (url, request, token) =>
            {
                Thread.Sleep(200);
                return Task.FromResult<IRestResponse>(new RestResponse { StatusCode = HttpStatusCode.NotFound, ResponseStatus = RestSharp.ResponseStatus.Completed });
            };
            try
            {
                var service = new BatchService();
                var finished = false;
                service.ServiceProcessingInitialized += (sender, e) => { };
                service.ServiceProcessingFinished += (sender, e) => finished |= e is BatchProcessingFinishedEventArgs;
                var initialMessage = new BatchInitialMessage("Model", "Job", false, "http://localhost:50001/");
                var batch = new BatchDataMessage(initialMessage.PipeName) { MappingSettings = new MappingSettings() };
                batch.Packages.Add(new PackageDataMessage(7, 42, "Package 42"));
                batch.Packages[0].Drawings.Add(new DrawingDataMessage { DrawingName = "D1", JobId = 7, PackageId = 42 });
                PipeHelper.Serialize(batch, initialMessage.PipeName.ToString());
                var answer = Task.Run(() => PipeHelper.Deserialize<BatchResponseMessage>());

                service.Process(initialMessage, CancellationToken.None);

                Assert.True(finished);
                Assert.Equal(ResponseStatus.Failed, answer.Result.Status);
            }
            finally
            {
                RestRequests.Send = originalSend;
            }
        }
    }
}
