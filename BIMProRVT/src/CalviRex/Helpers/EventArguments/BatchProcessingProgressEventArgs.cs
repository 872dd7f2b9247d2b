/*
 * Carries the batch, job and package ids, the kind of data, the operation status and an optional
 * message for one progress step, as raised by ColumnMapperUploader for its Uploading, Success and
 * Failed states.
 */
using System;
using CalviRex.Helpers.Enums;

namespace CalviRex.Helpers.EventArguments
{
    public class BatchProcessingProgressEventArgs : EventArgs
    {
        public Guid BatchGuid { get; private set; }

        public int? JobId { get; private set; }

        public int? PackageId { get; private set; }

        public OperationDataType DataType { get; private set; }

        public OperationStatus Status { get; private set; }

        public string StatusMessage { get; private set; }

        /// <summary>
        /// statusMessage defaults to null, so only callers with something to report pass text, as
        /// the failed item fetch does.
        /// </summary>
        public BatchProcessingProgressEventArgs(Guid batchGuid, int? jobId, int? packageId, OperationDataType dataType, OperationStatus status, string statusMessage = null)
        {
            BatchGuid = batchGuid;
            JobId = jobId;
            PackageId = packageId;
            DataType = dataType;
            Status = status;
            StatusMessage = statusMessage;
        }
    }
}
