/*
 * Gathers a batch's results per package for drawings, FabPro objects and conduit bend data,
 * together with one merged status, the time spent and an error message. AsResponseMessage turns it
 * into the pipe form, which keeps only the drawings, FabPro objects and status.
 */
using IxviDex.Entities.Messages.ResponseMessages;
using System.Collections.Generic;

namespace IxviDex.Entities.Responses
{
    public class BatchResponse
    {
        public List<ResponseData<DrawingDataMessage>> Drawings { get; set; } = new List<ResponseData<DrawingDataMessage>>();
        public List<ResponseData<FabProDataMessage>> FabProObjects { get; set; } = new List<ResponseData<FabProDataMessage>>();
        public List<ResponseData<ConduitDataMessage>> ConduitBendInfos { get; set; } = new List<ResponseData<ConduitDataMessage>>();

        private object lockObject = new object();
        private ResponseStatus status;
        private bool isStatusSet = false;

        /// <summary>
        /// Same merge rule as in the pipe form. The first write is stored, and any later different
        /// value sets Warning. For example, Failed then Canceled gives Warning.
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

        public long TimeSpent { get; set; }
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Builds a new BatchResponseMessage from the current lists. The conduit list, TimeSpent
        /// and ErrorMessage are not passed on.
        /// </summary>
        public BatchResponseMessage AsResponseMessage()
        {
            return new BatchResponseMessage(this);
        }
    }
}
