/*
 * Serves as both the request and the response of a bulk item post. The caller's items go out in
 * data with an ignore_revisions flag, and the result comes back in the same type with error,
 * created, not_modified and updated. PostOne blocks on the call, PostOneAsync returns a Task, and
 * both use the shared singleton client.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PriraFen.Controllers_2_5
{
    public class RevitItem_Postable
    {
        /// <summary>
        /// Sent as an int, because Convert.ToInt32 turns true into 1 and false into 0.
        /// </summary>
        [JsonProperty(PropertyName = "ignore_revisions")]
        public int? IgnoreRevisions { get; set; }

        [JsonProperty(PropertyName = "data")]
        public List<RevitItem> Data { get; set; } = new List<RevitItem>();

        [JsonProperty(PropertyName = "error")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public string Error { get; set; }

        /// <summary>
        /// The result lists start out empty, so a response that leaves one of them out still gives
        /// an empty list instead of null.
        /// </summary>
        [JsonProperty(PropertyName = "created")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public List<RevitItem> Created { get; set; } = new List<RevitItem>();

        [JsonProperty(PropertyName = "not_modified")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public List<RevitItem> NotModified { get; set; } = new List<RevitItem>();

        [JsonProperty(PropertyName = "updated")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public List<RevitItem> Updated { get; set; } = new List<RevitItem>();

        public static RevitItem_Postable PostOne(string route, List<RevitItem> revitItems, bool ignoreRevisions) => ClientHelper.PostOne<RevitItem_Postable>(route, new RevitItem_Postable
        {
            Data = revitItems,
            IgnoreRevisions = Convert.ToInt32(ignoreRevisions)
        }, client: BradeLiaFabRestClient.Instance.Client);

        public static Task<RevitItem_Postable> PostOneAsync(string route, List<RevitItem> revitItems, bool ignoreRevisions) => ClientHelper.PostOneAsync<RevitItem_Postable>(route, new RevitItem_Postable
        {
            Data = revitItems,
            IgnoreRevisions = Convert.ToInt32(ignoreRevisions)
        }, client: BradeLiaFabRestClient.Instance.Client);
    }
}
