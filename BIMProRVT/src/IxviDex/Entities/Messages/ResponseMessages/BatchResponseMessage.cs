/*
 * Turns a batch result into its pipe form. Drawing and FabPro results per package become lists of
 * ResponseData that hold the response-side data messages, and one overall status is kept under a
 * merge rule. Only the drawings, FabPro objects and status are carried over from a BatchResponse.
 * ErrorMessage and the counters are left for the caller to set.
 */
using IxviDex.Entities.Messages.DataMessages.Responses;
using IxviDex.Entities.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxviDex.Entities.Messages.ResponseMessages
{
    [Serializable]
    public class BatchResponseMessage : ResponseMessage
    {
        /// <summary>
        /// Both lists are created by field initializers, which run before any constructor body, so
        /// the converting constructor can call Add straight away.
        /// </summary>
        public List<ResponseData<DrawingResponseDataMessage>> Drawings { get; set; } = new List<ResponseData<DrawingResponseDataMessage>>();
        public List<ResponseData<FabProResponseDataMessage>> FabProObjects { get; set; } = new List<ResponseData<FabProResponseDataMessage>>();

        private object lockObject = new object();
        private ResponseStatus status;
        private bool isStatusSet = false;

        /// <summary>
        /// Setting a value for the first time stores it. After that, setting the same value keeps
        /// it, and any different value turns the status into Warning for good. For example,
        /// Successed then Failed gives Warning, and a later Successed stays Warning. Reading is not
        /// locked, but all writes are serialized by the lock.
        /// </summary>
        public ResponseStatus Status
        {
            get => status;
            set
            {
                lock (lockObject)
                {
                    if (status != value && isStatusSet)
                    {
                        status = ResponseStatus.Warning;
                    }
                    else
                    {
                        status = value;
                        isStatusSet = true;
                    }
                }
            }
        }

        public string ErrorMessage { get; set; }

        public BatchResponseMessage()
        {

        }

        public BatchResponseMessage(BatchResponse batchResponse) : this(batchResponse.Drawings, batchResponse.FabProObjects, batchResponse.Status)
        {

        }

        /// <summary>
        /// Converts each package entry one for one and keeps its status and package id. Neither
        /// list may be null, and neither may any entry's Results list, or Select throws. Status is
        /// assigned last, so as the first write it is taken exactly as given.
        /// </summary>
        public BatchResponseMessage(List<ResponseData<DrawingDataMessage>> drawings, List<ResponseData<FabProDataMessage>> fabProObjects, ResponseStatus status)
        {
            foreach (var drawing in drawings)
            {
                Drawings.Add(new ResponseData<DrawingResponseDataMessage>(drawing.Status, drawing.PackageId, drawing.Results.Select(x => new DrawingResponseDataMessage(x)).ToList()));
            }
            foreach (var fabProObject in fabProObjects)
            {
                FabProObjects.Add(new ResponseData<FabProResponseDataMessage>(fabProObject.Status, fabProObject.PackageId, fabProObject.Results.Select(x => new FabProResponseDataMessage(x)).ToList()));
            }
            Status = status;
        }
    }
}
