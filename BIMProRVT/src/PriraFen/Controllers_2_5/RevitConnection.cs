/*
 * Models a connector record that holds its own vertices and the vertices it is connected to, and
 * fetches such records from /api/revit-items/connectors filtered by unique ids, package id and
 * urn.
 */
using Elements;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class RevitConnection
    {
        /// <summary>
        /// Both vertex lists start out empty, so they are not null after construction or when the
        /// JSON leaves them out.
        /// </summary>
        [JsonProperty(PropertyName = "connected_vertices")]
        public List<RevitVertex> ConnectedVertices { get; set; } = new List<RevitVertex>();

        [JsonProperty(PropertyName = "drawing_id")]
        public int? DrawingId { get; set; }

        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "item_vertices")]
        public List<RevitVertex> ItemVertices { get; set; } = new List<RevitVertex>();

        [JsonProperty(PropertyName = "unique_id")]
        public string UniqueId { get; set; }

        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        public static List<RevitConnection> GetMany(int? package_id, string urn, List<string> uniqueIds = null)
        {
            var route = $"/api/revit-items/connectors";

            // An unused filter is set to null, and the Where step drops null entries, so only the
            // given filters go into the query. For example, uniqueIds ["a","a","b"] with no
            // package_id and a null urn give only unique_ids=a,b.
            var getParams = new Dictionary<string, string>
            {
                { "unique_ids", uniqueIds == null || uniqueIds.Count == 0 ? null : string.Join(",", uniqueIds.Distinct()) },
                { "package_id", package_id.HasValue ? package_id.GetValueOrDefault().ToString() : null },
                { "urn", urn },
            }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

            return ClientHelper.GetMany<RevitConnection>(route, parameters: getParams, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
