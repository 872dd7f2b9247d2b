/*
 * Opens a drawing exchange grouped by job and package.
 */
using IxviDex.Entities.Requests;
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace IxviDex.Entities.Messages
{
    [Serializable]
    public class DrawingInitialMessage : GroupedInitialMessage
    {
        /// <summary>
        /// Unless a caller passes another value, dataType is the type name string
        /// "DrawingDataMessage".
        /// </summary>
        public DrawingInitialMessage(string jobId, string packageId, string apiUrl, int max, string dataType = nameof(DrawingDataMessage)) : base(jobId, packageId, apiUrl, max, dataType)
        {

        }
    }
}
