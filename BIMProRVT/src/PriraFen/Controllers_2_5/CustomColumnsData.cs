/*
 * Holds one custom column value for one parent item, and reads or writes those values under that
 * parent's /api/items/{id}/columns route through the shared BradeLiaFabRestClient client.
 */
namespace PriraFen.Controllers_2_5
{
    using BradeLia.Fab.Authentication;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public class CustomColumnsData
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "parent_id")]
        public int? ParentId { get; set; }

        [JsonProperty(PropertyName = "custom_columns_id")]
        public int? CustomColumnsId { get; set; }

        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }

        /// <summary>
        /// Id is left null; the pair of parent id and column id is what PutOne uses to build its
        /// address.
        /// </summary>
        public CustomColumnsData(int parentId, int customColumndsId, string data)
        {
            this.ParentId = parentId;
            this.CustomColumnsId = customColumndsId;
            this.Data = data;
        }

        public static List<CustomColumnsData> GetMany(int parentId)
        {
            // For example, parentId 42 gives /api/items/42/columns, sent with format=array in the
            // query string.
            String route = "/api/items/" + parentId.ToString() + "/columns";
            Dictionary<String, String> queryParams = new Dictionary<String, String>();
            queryParams["format"] = "array";
            return ClientHelper.GetMany<CustomColumnsData>(
                route,
                null,
                queryParams,
                null,
                BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// The route is built from ParentId and CustomColumnsId, so 42 and 7 give
        /// /api/items/42/columns/7. Both must hold values, because a null nullable int turns into
        /// an empty path segment.
        /// </summary>
        public static CustomColumnsData PutOne(CustomColumnsData columnData)
        {
            return CustomColumnsData_Puttable.PutOne("/api/items/" + columnData.ParentId.ToString() + "/columns/" + columnData.CustomColumnsId.ToString(), columnData);
        }
    }
}
