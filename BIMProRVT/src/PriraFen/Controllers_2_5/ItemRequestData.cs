/*
 * Builds the request body for the item fetch endpoint, posts it and returns the matching Item
 * records. The constructor turns the optional job, package and drawing filters into strings.
 * NullValueHandling.Ignore drops any filter left null from the JSON, so the server sees only the
 * filters that were given.
 */
namespace PriraFen.Controllers_2_5
{
    using System.Collections.Generic;
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System.Linq;
    using System;

    [Serializable]
    public class ItemRequestData
    {
        [JsonProperty(PropertyName = "job_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string job_ids { get; set; }
        [JsonProperty(PropertyName = "package_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string package_ids { get; set; }
        [JsonProperty(PropertyName = "drawing_ids", NullValueHandling = NullValueHandling.Ignore)]
        public string drawing_ids { get; set; }
        [JsonProperty(PropertyName = "is_assigned")]
        public bool is_assigned { get; set; }
        [JsonProperty(PropertyName = "include_archived")]
        public bool include_archived { get; set; }
        [JsonProperty(PropertyName = "grouped")]
        public int grouped { get; set; }
        [JsonProperty(PropertyName = "app_type")]
        public string app_type { get; set; } = "fab";
        /// <summary>
        /// A null job id or package id stays null and is omitted from the JSON. Drawing ids are
        /// joined with commas, so [3, 7] gives "3,7", while a null or empty list becomes null and
        /// is omitted. The flags is_assigned, include_archived and grouped keep their defaults of
        /// false, false and 0 unless set afterwards, and they are always sent.
        /// </summary>
        public ItemRequestData(Int32? JobId, Int32? PackageId, List<Int32> DrawingIds)
        {
            this.job_ids = JobId.HasValue && JobId.HasValue ? JobId.ToString() : null;
            this.package_ids = PackageId.HasValue && PackageId.HasValue ? PackageId.ToString() : null;
            this.drawing_ids = DrawingIds != null && DrawingIds.Any() ? String.Join(",", DrawingIds) : null;
        }

        /// <summary>
        /// Posts the body to /api/items/fetch and returns the deserialized list unchanged; GetItems
        /// wraps this call with a null guard.
        /// </summary>
        public static List<Item> PostMany(ItemRequestData data)
        {
            return ClientHelper.PostOne<ItemRequestData, List<Item>>(
                "/api/items/fetch",
                data,
                null,
                null,
                BradeLiaFabRestClient.Instance.Client
                );
        }

        /// <summary>
        /// Wraps PostMany so callers always get a list, turning a null result into an empty one.
        /// </summary>
        public static List<Item> GetItems(ItemRequestData data)
        {
            var items = PostMany(data);
            return items != null ? items : new List<Item>();
        }
    }
}
