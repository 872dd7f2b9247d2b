/*
 * One type serves as both request and reply for bulk conduit-bend posts. The outgoing body carries
 * Data and IgnoreRevisions, and the reply is read back into the same shape, which fills Error and
 * the Created, NotModified and Updated lists. PostOne and PostOneAsync build identical bodies and
 * differ only in that PostOne blocks while PostOneAsync returns a Task.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    public class RevitConduitBend_Postable
    {
        /// <summary>
        /// Sent as an integer rather than a boolean, because Convert.ToInt32 maps true to 1 and
        /// false to 0.
        /// </summary>
        [JsonProperty(PropertyName = "ignore_revisions")]
        public Int32? IgnoreRevisions { get; set; }

        /// <summary>
        /// Error and the three result lists go through IgnoreOnPostConverter, which sets them apart
        /// from Data and IgnoreRevisions, the fields the caller fills in.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "error")]
        public String Error { get; set; }

        [JsonProperty(PropertyName = "data")]
        public List<RevitConduitBend> Data { get; set; } = new List<RevitConduitBend>();

        /// <summary>
        /// Each result list starts empty, so a reply that lacks one of these keys still leaves a
        /// list that can be concatenated or iterated.
        /// </summary>
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "created")]
        public List<RevitConduitBend> Created { get; set; } = new List<RevitConduitBend>();

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "not_modified")]
        public List<RevitConduitBend> NotModified { get; set; } = new List<RevitConduitBend>();

        [JsonConverter(typeof(IgnoreOnPostConverter))]
        [JsonProperty(PropertyName = "updated")]
        public List<RevitConduitBend> Updated { get; set; } = new List<RevitConduitBend>();

        public static RevitConduitBend_Postable PostOne(String route, List<RevitConduitBend> revitConduitBends, Boolean ignoreRevisions)
        {
            return ClientHelper.PostOne<RevitConduitBend_Postable>(
                route,
                new RevitConduitBend_Postable
                {
                    Data = revitConduitBends,
                    IgnoreRevisions = Convert.ToInt32(ignoreRevisions)
                },
                null,
                null,
                BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Hands back ClientHelper's Task directly without awaiting it: the body is built at call
        /// time, and the caller awaits the reply.
        /// </summary>
        public static Task<RevitConduitBend_Postable> PostOneAsync(String route, List<RevitConduitBend> revitConduitBends, Boolean ignoreRevisions)
        {
            return ClientHelper.PostOneAsync<RevitConduitBend_Postable>(
                route,
                new RevitConduitBend_Postable
                {
                    Data = revitConduitBends,
                    IgnoreRevisions = Convert.ToInt32(ignoreRevisions)
                },
                null,
                null,
                BradeLiaFabRestClient.Instance.Client);
        }
    }
}
