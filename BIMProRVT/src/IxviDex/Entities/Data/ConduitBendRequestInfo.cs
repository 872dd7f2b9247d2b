/*
 * Holds a conduit bend exchange in JSON. Data and IgnoreRevisions are plain properties, while
 * Created, Updated, NotModified and Error are written through IgnoreOnPostConverter. Every
 * collection starts as an empty list, so ResultData can concatenate them without null checks
 * unless a caller assigns null.
 */
using IxviDex.Helpers;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace IxviDex.Entities.Data
{
    public class ConduitBendRequestInfo
    {
        [JsonProperty(PropertyName = "created")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public ICollection<ConduitDataMessage> Created { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "updated")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public ICollection<ConduitDataMessage> Updated { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "not_modified")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public ICollection<ConduitDataMessage> NotModified { get; set; } = new List<ConduitDataMessage>();

        /// <summary>
        /// Rebuilt on each read and kept out of JSON. It takes created, then updated, then
        /// not-modified entries, so 2, 1 and 3 entries give a new 6-item list in that order.
        /// </summary>
        [JsonIgnore]
        public ICollection<ConduitDataMessage> ResultData
            => Created.Concat(Updated).Concat(NotModified).ToList();

        [JsonProperty(PropertyName = "data")]
        public ICollection<ConduitDataMessage> Data { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "error")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "ignore_revisions")]
        public int? IgnoreRevisions { get; set; }
    }
}
