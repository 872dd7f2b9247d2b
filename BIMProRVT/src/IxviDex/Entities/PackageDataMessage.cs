/*
 * Gathers one package's drawings, fabrication parts and conduit bends for the pipe. Each list
 * starts empty, and the three-argument constructor sets only the job id, package id and name,
 * leaving the lists empty and IsConduitPushRequired false.
 */
using IxviDex.Abstractions;
using System;
using System.Collections.Generic;

namespace IxviDex.Entities
{
    [Serializable]
    public class PackageDataMessage : PipeDataMessage
    {
        public int? JobId { get; set; }
        public int? PackageId { get; set; }
        public string PackageName { get; set; }


        public List<DrawingDataMessage> Drawings { get; set; } = new List<DrawingDataMessage>();
        public List<FabProDataMessage> FabProObjects { get; set; } = new List<FabProDataMessage>();
        public List<ConduitDataMessage> ConduitBends { get; set; } = new List<ConduitDataMessage>();
        public bool IsConduitPushRequired { get; set; } = false;

        public PackageDataMessage() { }
        public PackageDataMessage(int? jobId, int? packageId, string packageName)
        {
            JobId = jobId;
            PackageId = packageId;
            PackageName = packageName;
        }
    }
}
