/*
 * Handles a batch request: it reads the batch's package data from a pipe, uploads every package,
 * and writes a response back through the pipe. ContinueProcessing stores the revision flag and API
 * URL in fields that GetPackageData later reads, so it must run before any package is built. Each
 * package gets its own PackageData, is started as a task through PipesCache, and all tasks are
 * awaited together before the batch is timed. Events raised by each PackageData are re-raised by
 * this service, so subscribers only need to listen here.
 */
using BradeLia.Logging;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using IxviDex.Entities.Messages.InitialMessages;
using IxviDex.Entities.Messages.ResponseMessages;
using IxviDex.Entities.Responses;
using CalviRex.Helpers;
using CalviRex.Helpers.EventArguments;
using CalviRex.Services.Abstractions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CalviRex.Services
{
    internal class BatchService : MessageService<BatchDataMessage>
    {
        private bool ignoreRevisions;
        private string apiUrl;

        public override event EventHandler<EventArgs> ServiceProcessingInitialized;
        public override event EventHandler<EventArgs> ServiceProcessingStarted;
        public override event EventHandler<EventArgs> ServiceProcessingProgress;
        public override event EventHandler<EventArgs> ServiceProcessingFinished;
        public event EventHandler<EventArgs> ServicePackageProcessingFinished;
        public override event EventHandler<EventArgs> DataRetrievingFailed;

        protected override void ContinueProcessing(InitialMessage initialMessage, CancellationToken cancelationToken)
        {
            // Needs a BatchInitialMessage, because the `as` cast gives null for any other type and
            // the next line then dereferences it.
            var message = initialMessage as BatchInitialMessage;

            ignoreRevisions = message.IgnoreRevisions;
            apiUrl = message.ApiUrl;

            // Raised without a null check, so a subscriber must be attached before processing
            // starts.
            ServiceProcessingInitialized.Invoke(this, new BatchProcessingInitializedEventArgs(message.ModelName, message.JobName, message.PipeName, DateTime.Now));

            var batch = PipeHelper.Deserialize<BatchDataMessage>(message.PipeName.ToString());

            // Blocks the calling thread until every package upload has finished.
            var batchResponseMessage = processBatchMessage(batch).GetAwaiter().GetResult();

            PipeHelper.Serialize<BatchResponseMessage>(batchResponseMessage.AsResponseMessage());

        }

        private async Task<BatchResponse> processBatchMessage(BatchDataMessage batch)
        {
            // A null batch, or one with a null or empty package list, reports a failure using the
            // batch id (or Guid.Empty when the batch is null) and returns Failed without uploading
            // anything.
            if (batch?.Packages == null || !batch.Packages.Any())
            {
                DataRetrievingFailed?.Invoke(this, new OnServiceDataRetrievingFailedArgs(batch?.Id ?? Guid.Empty));
                return new BatchResponse { Status = ResponseStatus.Failed };
            }
            ServiceProcessingStarted?.Invoke(this, new BatchProcessingStartedEventArgs(batch.Id, batch.Packages));

            // Measures only the upload phase, and the same milliseconds go both into the response
            // and into the finished event.
            var timer = System.Diagnostics.Stopwatch.StartNew();

            var response = await postAllPackages(batch);

            timer.Stop();

            response.TimeSpent = timer.ElapsedMilliseconds;

            ServiceProcessingFinished?.Invoke(this, new BatchProcessingFinishedEventArgs(batch.Id, timer.ElapsedMilliseconds));

            return response;
        }
        private async Task<BatchResponse> postAllPackages(BatchDataMessage batch)
        {
            // One response object is shared by every package upload, and each UploadData call
            // writes its results into it.
            var _response = new BatchResponse();

            await processAllPackages(batch, _response);

            return _response;
        }
        private async Task processAllPackages(BatchDataMessage batch, BatchResponse response)
        {
            var tasks = new List<Task>();

            var guid = batch.Id;

            foreach (var package in batch.Packages)
            {
                // `.Value` throws InvalidOperationException when the package has no PackageId.
                var id = package.PackageId.Value;
                var jobId = package.JobId.Value;

                var _packageData = GetPackageData(batch, package, ignoreRevisions);
                // The lambda waits synchronously on the asynchronous upload, so each task stays
                // busy for the whole upload.
                tasks.Add(PipesCache.StartTask(guid, id, _packageData, () => _packageData.UploadData(response).Wait()));
            }
            // Waits for all packages, and the result is faulted if any package task faults.
            await Task.WhenAll(tasks);
        }
        private PackageData GetPackageData(BatchDataMessage batch, PackageDataMessage package, bool ignoreRevisions)
        {
            // Batch-level mapping settings and the API URL are passed to every package.
            var pd = new PackageData(apiUrl, batch.Id, package, batch.MappingSettings, ignoreRevisions);

            pd.ServiceProcessingStarted += OnServiceProcessingStarted;
            pd.ServiceProcessingProgress += OnServiceProcessingProgress;
            pd.ServiceProcessingFinished += OnServiceProcessingFinished;
            pd.ServicePackageProcessingFinished += OnServicePackageProcessingFinished;

            return pd;
        }

        #region Event Handlers

        /// <summary>
        /// These handlers re-raise package events with this service as the sender, so the
        /// PackageData sender is lost. The started and finished events can therefore fire both per
        /// package and per batch.
        /// </summary>
        private void OnServiceProcessingStarted(object sender, EventArgs eventArgs)
        {
            ServiceProcessingStarted?.Invoke(this, eventArgs);
        }

        private void OnServiceProcessingProgress(object sender, EventArgs eventArgs)
        {
            ServiceProcessingProgress?.Invoke(this, eventArgs);
        }

        private void OnServiceProcessingFinished(object sender, EventArgs eventArgs)
        {
            ServiceProcessingFinished?.Invoke(this, eventArgs);
        }

        private void OnServicePackageProcessingFinished(object sender, EventArgs eventArgs)
        {
            ServicePackageProcessingFinished?.Invoke(this, eventArgs);
        }

        #endregion
    }
}
