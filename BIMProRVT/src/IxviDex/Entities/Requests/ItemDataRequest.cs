/*
 * Query body for item data. Each id filter is either a comma-separated string or omitted from the
 * JSON. The assigned, archived and grouped flags are always written, and app_type defaults to
 * "fab".
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace IxviDex.Entities.Requests
{
    public class ItemDataRequest
    {
        [JsonProperty(PropertyName = "job_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string Job_ids { get; set; }
        [JsonProperty(PropertyName = "package_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string Package_ids { get; set; }
        [JsonProperty(PropertyName = "drawing_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string Drawing_ids { get; set; }
        [JsonProperty(PropertyName = "is_assigned")]
        public bool Is_assigned { get; set; }
        [JsonProperty(PropertyName = "include_archived")]
        public bool Include_archived { get; set; }
        [JsonProperty(PropertyName = "grouped")]
        public int Grouped { get; set; }
        [JsonProperty(PropertyName = "app_type")]
        public string App_type { get; set; } = "fab";

        /// <summary>
        /// Sets only the three id filters. Is_assigned and Include_archived stay false and Grouped
        /// stays 0 unless the caller sets them.
        /// </summary>
        public ItemDataRequest(int? jobId, int? packageId, IEnumerable<int?> drawingIds)
        {
            // A job id of 12 gives "12". A null job id gives null, which NullValueHandling.Ignore
            // leaves out of the JSON.
            Job_ids = jobId.HasValue && jobId.HasValue  ? jobId.ToString() : null;
            Package_ids = packageId.HasValue && packageId.HasValue ? packageId.ToString() : null;
            // For ids {3, null, 7}, string.Join writes the null as an empty item and gives "3,,7".
            // A null or empty sequence gives null, so the key is omitted.
            Drawing_ids = drawingIds != null && drawingIds.Any() ? string.Join(",", drawingIds) : null;
        }
    }
}
