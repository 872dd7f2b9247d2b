/*
 * Request body for FabPro objects, written by Json.NET as "ignore_revisions" and a "data" list
 * that starts empty.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace IxviDex.Entities.Requests
{
    public class FabProRequestInfo
    {
        [JsonProperty(PropertyName = "ignore_revisions")]
        public int? IgnoreRevisions { get; set; }

        [JsonProperty(PropertyName = "data")]
        public ICollection<FabProDataMessage> Data { get; set; } = new List<FabProDataMessage>();
    }
}
