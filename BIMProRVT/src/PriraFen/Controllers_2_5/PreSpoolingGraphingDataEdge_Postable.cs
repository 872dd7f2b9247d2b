/*
 * Sends the pre-spooling graph edges for one job and model in a single POST and returns the list
 * of edges from the reply. The internal wrapper class serves as the request body and shapes it as
 * job_id, model_name and graph_edges.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    class PreSpoolingGraphingDataEdge_Postable
    {
        [JsonProperty(PropertyName = "job_id")]
        public Int32? JobId { get; set; }
        [JsonProperty(PropertyName = "model_name")]
        public String ModelName { get; set; }
        [JsonProperty(PropertyName = "graph_edges")]
        public List<PreSpoolingGraphingDataEdge> GraphEdges { get; set; }
        
        /// <summary>
        /// Bundles the three arguments into one wrapper, posts it to
        /// /api/pre-spooling/graphing-data/ and deserializes the reply as a list of edges. The list
        /// passed in goes into the body unchanged.
        /// </summary>
        public static List<PreSpoolingGraphingDataEdge> PostOne(int jobId, String modelName, List<PreSpoolingGraphingDataEdge> preSpoolingEdges)
        {
            PreSpoolingGraphingDataEdge_Postable preSpoolingEdgesPostable = new PreSpoolingGraphingDataEdge_Postable
            {
                JobId = jobId,
                ModelName = modelName,
                GraphEdges = preSpoolingEdges
            };
            return ClientHelper.PostOne<
                PreSpoolingGraphingDataEdge_Postable,
                List<PreSpoolingGraphingDataEdge>
                >(
                    "/api/pre-spooling/graphing-data/",
                    preSpoolingEdgesPostable,
                    null,
                    null,
                    BradeLiaFabRestClient.Instance.Client
                );
        }
    }

    /// <summary>
    /// Pairs an edge target's name with its unique id under the "to" and "to_unique_id" keys.
    /// </summary>
    public class PreSpoolingGraphingDataEdge_Simple_To
    {
        [JsonProperty(PropertyName = "to")]
        public String To { get; set; }
        [JsonProperty(PropertyName = "to_unique_id")]
        public String ToUniqueId { get; set; }
    }
}
