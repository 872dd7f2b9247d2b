/*
 * Grouped edge form sent in PreSpoolingGraphingData.GraphEdges, with one source named by from and
 * from_unique_id and all its targets in tos.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;

namespace PriraFen.Controllers_2_5
{
    public class PreSpoolingGraphingDataEdge_Simple
    {
        [JsonProperty(PropertyName = "from")]
        public String From { get; set; }

        [JsonProperty(PropertyName = "from_unique_id")]
        public String FromUniqueId { get; set; }

        /// <summary>
        /// Starts empty so targets can be appended directly.
        /// </summary>
        [JsonProperty(PropertyName = "tos")]
        public List<PreSpoolingGraphingDataEdge_Simple_To> Tos { get; set; } = new List<PreSpoolingGraphingDataEdge_Simple_To>();
    }
}
