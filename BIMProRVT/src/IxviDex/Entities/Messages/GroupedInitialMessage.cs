/*
 * Adds a job id and a package id to the initial message. Both are get-only, so they are fixed once
 * the constructor has run.
 */
using IxviDex.Entities.Requests;
using System;

namespace IxviDex.Entities.Messages
{
    [Serializable]
    public class GroupedInitialMessage : InitialMessage
    {
        /// <summary>
        /// Forwards apiUrl, dataType and max to the three-argument base constructor, so Max is set
        /// here.
        /// </summary>
        public GroupedInitialMessage(string jobId, string packageId, string apiUrl, int max, string dataType) : base(apiUrl, dataType, max)
        {
            this.JobId = jobId;
            this.PackageId = packageId;
        }

        public string JobId { get; }
        public string PackageId { get; }
    }
}
