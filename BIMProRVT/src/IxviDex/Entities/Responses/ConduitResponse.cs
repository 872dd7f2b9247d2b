/*
 * Maps a conduit API reply. The server's created, updated and not-modified lists sit beside the
 * sent data list and an error string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace IxviDex.Entities.Responses
{
    public class ConduitResponse
    {
        [JsonProperty(PropertyName = "ignore_revisions")]
        public int? IgnoreRevisions { get; set; }

        /// <summary>
        /// Joins the created, updated and not-modified lists in that order and leaves out Data.
        /// Every one of these lists must be non-null, so a JSON null in any of them makes this
        /// throw.
        /// </summary>
        [JsonIgnore]
        public List<ConduitDataMessage> ResultData => Created.Concat(Updated).Concat(NotModified).ToList();

        [JsonProperty(PropertyName = "data")]
        public ICollection<ConduitDataMessage> Data { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "created")]
        public ICollection<ConduitDataMessage> Created { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "not_modified")]
        public ICollection<ConduitDataMessage> NotModified { get; set; }= new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "updated")]
        public ICollection<ConduitDataMessage> Updated { get; set; } = new List<ConduitDataMessage>();

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }
    }
}
