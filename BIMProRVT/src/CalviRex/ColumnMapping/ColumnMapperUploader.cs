/*
 * Uploads custom column values for drawings and for work items to a REST API, sending one PUT
 * request per column value for each entry whose name matches one in the mapping settings. Both
 * UploadColumnMappings overloads collect the request tasks without awaiting them one at a time, so
 * the requests run concurrently. They then pass the list to EvaluateUploadingResults, which awaits
 * them together, reduces them to one success flag and raises a progress event with the final
 * status. The item overload first fetches the stored items for the drawings in the response, so
 * that each result object can be mapped to a stored item's Id. Every progress event carries the
 * batch, job and package ids given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxviDex.Entities;
using IxviDex.Entities.Data;
using IxviDex.Entities.Responses;
using CalviRex.Helpers.EventArguments;
using CalviRex.Helpers.Enums;

namespace CalviRex.ColumnMapping
{
    public class ColumnMapperUploader
    {
        public const string DrawingErrorMessage = "Column mapper uploading failed for drawing mapping.";

        public const string ItemsErrorMessage = "Column mapper uploading failed for items mapping.";

        private readonly string _apiUrl;

        private readonly Guid _batchGuid;

        private readonly int? _jobId;

        private readonly int? _packageId;

        private readonly MappingSettings _mappingSettings;

        public event EventHandler<EventArgs> ServiceProcessingProgress;

        public ColumnMapperUploader(string apiUrl, Guid batchGuid, int? jobId, int? packageId, MappingSettings mappingSettings)
        {
            _apiUrl = apiUrl;
            _batchGuid = batchGuid;
            _jobId = jobId;
            _packageId = packageId;
            _mappingSettings = mappingSettings;
        }

        /// <summary>
        /// Sends one PUT per custom column of each drawing whose OriginalName equals a ColumnName
        /// in DrawingColumns; drawings without a match add no requests. With an empty list or no
        /// matches the task list is empty, Task.WhenAll completes at once and the method returns
        /// true.
        /// </summary>
        public async Task<bool> UploadColumnMappings(List<DrawingResponse> drawingResponses)
        {
            List<Task<bool>> tasks = new List<Task<bool>>();

            foreach (var response in drawingResponses)
            {
                // FirstOrDefault takes only the first entry with a matching name, so later entries
                // with the same ColumnName are never uploaded; ?. yields null when nothing
                // matches.
                var customMappingsForParticularDrawing = _mappingSettings.DrawingColumns.FirstOrDefault(col => col.ColumnName == response.OriginalName)?.Columns;

                if (customMappingsForParticularDrawing != null)
                {
                    // Raised once per matched drawing, before that drawing's requests are queued.
                    ServiceProcessingProgress.Invoke(this, new BatchProcessingProgressEventArgs(_batchGuid, _jobId, _packageId, OperationDataType.DrawingCustomColumns, OperationStatus.Uploading));

                    foreach (var pair in customMappingsForParticularDrawing)
                    {
                        // The task is stored, not awaited, so requests for all drawings run
                        // together; a null response Id becomes ParentId "0" through
                        // GetValueOrDefault.
                        tasks.Add(RestRequests.PutDrawingsColumnMappings(_apiUrl, response.Id, new CustomColumnsData_Puttable
                        {
                            ParentId = response.Id.GetValueOrDefault().ToString(),
                            CustomColumnsId = pair.Id.GetValueOrDefault().ToString(),
                            Data = pair.Value
                        }));
                    }
                }
            }

            return await EvaluateUploadingResults(tasks);
        }

        /// <summary>
        /// Resolves each result object to a stored item, then sends one PUT per custom column for
        /// objects whose ElementId matches a ColumnName in WorkItemsColumns.
        /// </summary>
        public async Task<bool> UploadColumnMappings(FabProResponse fabProResponse, int? jobId, int packageId)
        {
            List<Task<bool>> tasks = new List<Task<bool>>();

            // Distinct non-null drawing ids: objects on drawings 5, 5 and 8 give 5 and 8, which
            // become the query for GetWorkingItems.
            var drawingIds = fabProResponse.ResultData
                .Where(d => d.DrawingId.HasValue)
                .GroupBy(d => d.DrawingId)
                .Select(g => g.Key);

            ServiceProcessingProgress.Invoke(this, new BatchProcessingProgressEventArgs(_batchGuid, _jobId, _packageId, OperationDataType.ItemsCustomColumns, OperationStatus.Uploading));

            // Must finish before the loop, because the loop resolves ids from these items; if the
            // fetch fails the sequence is empty and every object keeps a null id.
            IEnumerable<Item> workingItems = await GetWorkingItems(drawingIds);

            foreach (var fabProObject in fabProResponse.ResultData)
            {
                int? internalDatabaseId = null;

                // Matches on the stored item's RevitItemId; with no match internalDatabaseId stays
                // null and the request is still queued, with ParentId "0".
                var workingItem = workingItems.FirstOrDefault(d => d.RevitItemId == fabProObject.Id.Value);
                if (workingItem != null)
                {
                    internalDatabaseId = workingItem.Id;
                }

                var customMappingsForParticularItem = _mappingSettings.WorkItemsColumns.FirstOrDefault(col => col.ColumnName == fabProObject.ElementId)?.Columns;

                if (customMappingsForParticularItem != null)
                {
                    foreach (var pair in customMappingsForParticularItem)
                    {
                        tasks.Add(RestRequests.PutItemsColumnMappings(_apiUrl, internalDatabaseId, new CustomColumnsData_Puttable
                        {
                            ParentId = internalDatabaseId.GetValueOrDefault().ToString(),
                            CustomColumnsId = pair.Id.GetValueOrDefault().ToString(),
                            Data = pair.Value
                        }));
                    }
                }
            }
            return await EvaluateUploadingResults(tasks);
        }

        /// <summary>
        /// Fetches the items for the given drawings. A null response or null Data raises a Failed
        /// event that lists the ids, e.g. "...for drawings: 5,8", and returns an empty sequence so
        /// the caller can carry on.
        /// </summary>
        private async Task<IEnumerable<Item>> GetWorkingItems(IEnumerable<int?> drawingIds)
        {
            var apiResponse = await RestRequests.GetItems(_apiUrl, _jobId, _packageId, drawingIds);

            if (apiResponse?.Data == null)
            {
                var drawingIdsString = string.Join(",", drawingIds);
                var errorMessage = "There are no working items received for drawings: " + drawingIdsString;
                ServiceProcessingProgress.Invoke(this, new BatchProcessingProgressEventArgs(_batchGuid, _jobId, _packageId, OperationDataType.ItemsCustomColumns, OperationStatus.Failed, errorMessage));
                return Enumerable.Empty<Item>();
            }

            return apiResponse.Data;
        }

        /// <summary>
        /// Awaits every request together; the pattern `result is true` counts only true results, so
        /// one false fails the whole upload. A faulted task makes the await rethrow its exception
        /// instead of producing false.
        /// </summary>
        private async Task<bool> EvaluateUploadingResults(List<Task<bool>> tasks)
        {
            bool success = (await Task.WhenAll(tasks)).All(result => result is true);

            var status = success ? OperationStatus.Success : OperationStatus.Failed;

            ServiceProcessingProgress.Invoke(this, new BatchProcessingProgressEventArgs(_batchGuid, _jobId, _packageId, OperationDataType.ItemsCustomColumns, status));

            return success;
        }
    }
}
