/*
 * Copies the parent id, custom column id and data of a CustomColumnsData into a body with just
 * those three JSON fields. PutOne then sends it with a PUT to the given route and returns the
 * CustomColumnsData that ClientHelper builds from the reply.
 */
using System.ComponentModel.DataAnnotations;

using BradeLia.Fab.Authentication;

using RestSharp;

using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    public class CustomColumnsData_Puttable
    {
        [JsonProperty(PropertyName = "parent_id")]
        public int? ParentId { get; set; }
        [JsonProperty(PropertyName = "custom_columns_id")]
        public int? CustomColumnsId { get; set; }
        [JsonProperty(PropertyName = "data")]
        public string Data { get; set; }

        public static CustomColumnsData PutOne(string route, CustomColumnsData columnsData)
        {
            // The client comes from BradeLiaFabRestClient.Instance rather than from a parameter,
            // so every call through here uses that one shared client.
            return ClientHelper.PutOne<CustomColumnsData_Puttable, CustomColumnsData>(route, new CustomColumnsData_Puttable() {
                ParentId = columnsData.ParentId,
                CustomColumnsId = columnsData.CustomColumnsId,
                Data = columnsData.Data }, null, null, BradeLiaFabRestClient.Instance.Client);
        }

    }
}
