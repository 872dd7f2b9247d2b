/*
 * One edge of the pre-spooling graph, keyed by globally unique ids and unique ids, read from and
 * written to /api/pre-spooling/graphing-data/ through ClientHelper and the shared client. The same
 * path and the same job_id and model_name parameters also serve
 * PreSpoolingGraphingDataEdge_NonSf32, which maps the JSON key from to a different property.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingGraphingDataEdge
    {
        /// <summary>
        /// Nullable and converted by IgnoreOnPostConverter; the other fields use the default
        /// conversion.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "from")]
        public String FromGloballyUniqueId { get; set; }

        [JsonProperty(PropertyName = "from_unique_id")]
        public String FromUniqueId { get; set; }

        [JsonProperty(PropertyName = "to")]
        public String ToGloballyUniqueId { get; set; }

        [JsonProperty(PropertyName = "to_unique_id")]
        public String ToUniqueId { get; set; }

        /// <summary>
        /// jobId goes as decimal text and modelName goes as given, under the keys job_id and
        /// model_name.
        /// </summary>
        public static
            System.Collections.Generic.List<PreSpoolingGraphingDataEdge> GetMany(Int32 jobId, String modelName)
        {
            var objs =
                ClientHelper.GetMany<PreSpoolingGraphingDataEdge>("/api/pre-spooling/graphing-data/",
                null,
                new Dictionary<String, String>() {
                        { "job_id", jobId.ToString() },
                        { "model_name", modelName }
                },
                null,
                BradeLiaFabRestClient.Instance.Client);

            return objs;
        }

        /// <summary>
        /// Delegates to PreSpoolingGraphingDataEdge_Postable.PostOne with the same three arguments
        /// and returns its result unchanged.
        /// </summary>
        public static
            List<PreSpoolingGraphingDataEdge> PostMany(
                Int32 jobId,
                String modelName,
                List<PreSpoolingGraphingDataEdge> preSpoolingEdges)
        {
            return
                PreSpoolingGraphingDataEdge_Postable.PostOne(jobId, modelName, preSpoolingEdges);
        }
    }
}
