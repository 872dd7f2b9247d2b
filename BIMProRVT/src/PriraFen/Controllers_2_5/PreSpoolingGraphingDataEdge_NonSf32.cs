/*
 * Edge shape that carries element ids beside the from and to values, and is the type
 * PreSpoolingGraphingData.PostOne's reply is typed to. Here Id is a plain int, unlike the nullable
 * Id of PreSpoolingGraphingDataEdge.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingGraphingDataEdge_NonSf32
    {
        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "from_element_id")]
        public String FromElementId { get; set; }

        /// <summary>
        /// The JSON key from lands in FromUniqueId here, while PreSpoolingGraphingDataEdge maps
        /// that same key to FromGloballyUniqueId.
        /// </summary>
        [JsonProperty(PropertyName = "from")]
        public String FromUniqueId { get; set; }

        [JsonProperty(PropertyName = "to_element_id")]
        public String ToElementId { get; set; }

        [JsonProperty(PropertyName = "to")]
        public String ToUniqueId { get; set; }

        /// <summary>
        /// Makes the same request as PreSpoolingGraphingDataEdge.GetMany, with the same path,
        /// job_id and model_name; only the type each result is deserialized into differs.
        /// </summary>
        public static
            List<PreSpoolingGraphingDataEdge_NonSf32> GetMany(Int32 jobId, String modelName)
        {
            var objs =
                ClientHelper.GetMany<PreSpoolingGraphingDataEdge_NonSf32>("/api/pre-spooling/graphing-data/",
                null,
                new Dictionary<String, String>() {
                        { "job_id", jobId.ToString() },
                        { "model_name", modelName }
                },
                null,
                BradeLiaFabRestClient.Instance.Client);

            return objs;
        }
    }
}
