using System;
using System.Threading.Tasks;
using CalviRex;
using CalviRex.Helpers.EventArguments;
using IxviDex.Entities.Data;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using PipeHelper = ValleDex.PipeHelper;
using Xunit;

namespace BIMPro.Tests.BradeLia
{
    // The desktop upload service's side of the spool upload, as SpoolManagerUploader_Revit writes to it with the
    // plug-in's PipeHelper: the batch's first message on "MainPipe", the batch on the pipe that message names, and
    // the answer read back from the service.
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
    }
}
