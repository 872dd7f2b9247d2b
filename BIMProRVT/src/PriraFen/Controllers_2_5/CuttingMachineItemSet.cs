/*
 * Fetches one set of cutting-machine items, with its company, file, job and units details, from
 * the "/api/items/workable-cutting-machine" route. It calls ClientHelper.GetOne on the shared
 * BradeLiaFabRestClient instance, passing the method's arguments as query parameters, and the JSON
 * names below map the reply onto the properties.
 */
using PriraFen.Data;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class CuttingMachineItemSet
    {
        [JsonProperty(PropertyName = "company")]
        public string Company { get; set; }

        [JsonProperty(PropertyName = "file_id")]
        public int? FileId { get; set; }

        [JsonProperty(PropertyName = "file_name")]
        public string FileName { get; set; }

        [JsonProperty(PropertyName = "items")]
        public List<CuttingMachineItem> Items { get; set; } = new List<CuttingMachineItem>();

        [JsonProperty(PropertyName = "job_name")]
        public string JobName { get; set; }

        [JsonProperty(PropertyName = "units")]
        public string Units { get; set; }

        public static CuttingMachineItemSet GetOne(List<int> packageIds, int stageId, string units = null)
        {
            var route = "/api/items/workable-cutting-machine";
            // Null values are filtered out before sending, so a null or empty packageIds list
            // leaves out "package_ids" and a null units leaves out "unit". Ids are deduplicated in
            // first-seen order but not sorted, e.g. [3, 1, 3] becomes "3,1".
            var query = new Dictionary<string, string>()
            {
                { "package_ids", packageIds == null || packageIds.Count == 0 ? null : string.Join(",", packageIds.Distinct()) },
                { "stage_id", stageId.ToString()},
                { "unit", units }
            }.Where(p => p.Value != null && p.Value != null).ToDictionary(p => p.Key, p => p.Value);

            return ClientHelper.GetOne<CuttingMachineItemSet>(route, parameters: query, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
