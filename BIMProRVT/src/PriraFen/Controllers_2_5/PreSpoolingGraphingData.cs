/*
 * Request that sends a model's pre-spooling graph to /api/pre-spooling/graphing-data/, carrying
 * the job, the model name and grouped edges with one source and its targets per entry. PostOne
 * awaits ClientHelper.PostOneAsync_Multi, typed so the reply is a list of
 * PreSpoolingGraphingDataEdge_NonSf32 records, one per edge.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingGraphingData
    {
        [JsonProperty(PropertyName = "model_name")]
        public String ModelName { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int JobId { get; set; }

        [JsonProperty(PropertyName = "graph_edges")]
        public List<PreSpoolingGraphingDataEdge_Simple> GraphEdges { get; set; } = new List<PreSpoolingGraphingDataEdge_Simple>();

        /// <summary>
        /// Passes null for both dictionary arguments and returns the awaited list unchanged.
        /// </summary>
        public async static Task<List<PreSpoolingGraphingDataEdge_NonSf32>> PostOne(PreSpoolingGraphingData preSpoolingGraphingData)
        {
            var data =
                await ClientHelper.PostOneAsync_Multi<PreSpoolingGraphingData, PreSpoolingGraphingDataEdge_NonSf32>("/api/pre-spooling/graphing-data/", preSpoolingGraphingData, null, null, BradeLiaFabRestClient.Instance.Client);

            return data;
        }
    }
}
