/*
 * Records the status of one result set. The generic form also holds the package id and that
 * package's result list.
 */
using IxviDex.Entities.Messages.DataMessages.Responses;
using System;
using System.Collections.Generic;

namespace IxviDex.Entities.Messages.ResponseMessages
{
    [Serializable]
    public class ResponseData
    {
        public ResponseStatus Status { get; set; }

        public ResponseData()
        {

        }

        public ResponseData(ResponseStatus responseStatus)
        {
            Status = responseStatus;
        }

        /// <summary>
        /// These checks compare Status against a single value each, so a Warning status makes all
        /// three return false.
        /// </summary>
        public bool IsSuccessed()
        {
            return Status == ResponseStatus.Successed;
        }
        public bool IsFailed()
        {
            return Status == ResponseStatus.Failed;
        }
        public bool IsCanceled()
        {
            return Status == ResponseStatus.Canceled;
        }
    }

    [Serializable]
    public class ResponseData<T> : ResponseData
    {
        public List<T> Results { get; set; }
        public int PackageId { get; set; }

        public ResponseData()
        {

        }

        /// <summary>
        /// Stores the given list reference itself, not a copy.
        /// </summary>
        public ResponseData(ResponseStatus responseStatus, int packageId, List<T> result) : base(responseStatus)
        {
            Results = result;
            PackageId = packageId;
        }
    }
}
